using System.Collections.Generic;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Reads spot-colour database (.db3) files.
    /// </summary>
    public interface IDb3Connector
    {
        /// <summary>
        /// Whether the set is calibrated; false when the file or the set cannot be read.
        /// </summary>
        bool IsSpotSetCalibrated(string dbFile, string spotSet, out bool calibrated);

        /// <summary>
        /// Adds the colours of the set to the list; false when the file or the set cannot be read.
        /// </summary>
        bool ReadColorDefinitions(string dbFile, string spotSet, List<ColorDefinition.ColorDefinition> colorDefinitions);
    }
}
