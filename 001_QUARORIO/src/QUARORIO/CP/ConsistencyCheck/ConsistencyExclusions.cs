using System;
using System.Collections.Generic;

namespace QUARORIO.CP.ConsistencyCheck
{
    /// <summary>
    /// Entities the consistency check leaves out of some of its checks.
    /// </summary>
    public static class ConsistencyExclusions
    {
        /// <summary>
        /// The calibration-set details that have no gamut file and need none; none so far.
        /// </summary>
        public static IEnumerable<Guid> CalisetDetailsWithoutGamutFiles
        {
            get { return new Guid[0]; }
        }
    }
}
