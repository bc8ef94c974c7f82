using System;
using QUARORIO.BasicTypes.Types;

namespace QUARORIO.CPTypes.Image
{
    /// <summary>
    /// The RIP resolution and antialiasing a printer type uses by default, stored in the job
    /// defaults as one RipResParams element per printer type.
    /// </summary>
    public class RipResParams
    {
        public RipResParams()
        {
        }

        public RipResParams(Guid printerTypeID, int resolution, ResolutionUnit resolutionUnit, bool antialiasing, int antialiasingFilter, int antialiasingQuality)
        {
            PrinterType = printerTypeID;
            Resolution = resolution;
            ResolutionUnit = resolutionUnit;
            Antialiasing = antialiasing;
            AntialiasingFilter = antialiasingFilter;
            AntialiasingQuality = antialiasingQuality;
        }

        public Guid PrinterType { get; set; }

        public int Resolution { get; set; }

        public ResolutionUnit ResolutionUnit { get; set; }

        public bool Antialiasing { get; set; }

        public int AntialiasingFilter { get; set; }

        public int AntialiasingQuality { get; set; }
    }
}
