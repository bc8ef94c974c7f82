/*
 * Read-only view of the RIP's resolution and antialiasing settings, with fonts and folders grouped
 * in AdvancedRipProperties.
 */
using QUARORIO.BasicTypes.Types;

namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// The settings of the PostScript/PDF RIP.
    /// </summary>
    public interface IRipProperties
    {
        AdvancedRipProperties AdvancedRipProperties { get; }

        int Resolution { get; }

        /// <summary>
        /// The unit Resolution is given in.
        /// </summary>
        ResolutionUnit ResoulutionUnit { get; }

        bool Antialiasing { get; }

        int AntialiasingFilter { get; }

        int AntialiasingQuality { get; }
    }
}
