using System;
using QUARORIO.CP.SpotColors;

namespace QUARORIO.Db
{
    public partial interface IDbCommon
    {
        /// <summary>
        /// All spot colours with their details, library and job-bound ones.
        /// </summary>
        SpotColor[] GetSpotColor();

        /// <summary>
        /// The library spot colours (not bound to a job) with a detail whose calibration set is
        /// bound to the printer type.
        /// </summary>
        SpotColor[] GetSpotColorsForOutputType(Guid outputType);
    }
}
