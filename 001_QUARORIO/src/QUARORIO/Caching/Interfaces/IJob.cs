using System;
using System.Collections.Generic;
using QUARORIO.Types;

namespace QUARORIO.Caching.Interfaces
{
    /// <summary>
    /// A proof job.
    /// </summary>
    public interface IJob : IJobElement
    {
        Guid ID { get; }

        string Name { get; set; }

        JobType JobType { get; }

        PrintStatus State { get; }

        /// <summary>
        /// The nesting template that made the job; empty for a job of its own.
        /// </summary>
        Guid NestingTemplateID { get; }

        /// <summary>
        /// Whether the job's colour management is embedded in it (as sent to a remote site).
        /// </summary>
        bool IsEmbedded { get; set; }

        IList<IImage> Images { get; }

        /// <summary>
        /// The verification report of the printed proof (XML); empty before it is measured.
        /// </summary>
        string VerificationReport { get; }
    }
}
