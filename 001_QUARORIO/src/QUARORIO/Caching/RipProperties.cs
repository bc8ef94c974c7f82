using QUARORIO.BasicTypes.Types;
using QUARORIO.Caching.Interfaces;

namespace QUARORIO.Caching
{
    /// <summary>
    /// The settings of the PostScript/PDF RIP, as the system settings load them.
    /// </summary>
    public class RipProperties : IRipProperties
    {
        private readonly AdvancedRipProperties _advancedRipProperties = new AdvancedRipProperties();

        public AdvancedRipProperties AdvancedRipProperties
        {
            get { return _advancedRipProperties; }
        }

        public int Resolution { get; set; }

        public ResolutionUnit ResoulutionUnit { get; set; }

        public bool Antialiasing { get; set; }

        public int AntialiasingFilter { get; set; }

        public int AntialiasingQuality { get; set; }
    }
}
