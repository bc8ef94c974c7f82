using System;
using System.Collections.Generic;

namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// A proof job.
    /// </summary>
    public interface IJob
    {
        Guid ID { get; }

        IList<IImage> Images { get; }

        /// <summary>
        /// The verification report of the printed proof (XML); empty before it is measured.
        /// </summary>
        string VerificationReport { get; }
    }
}
