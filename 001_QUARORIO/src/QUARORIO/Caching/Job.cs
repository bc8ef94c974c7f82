/*
 * Settable proof job as the job table gives it; a new instance gets a random ID and an empty
 * Images list, which is filled in place.
 */
using System;
using System.Collections.Generic;
using QUARORIO.Caching.Interfaces;
using QUARORIO.Types;

namespace QUARORIO.Caching
{
    /// <summary>
    /// A proof job, as the job table gives it.
    /// </summary>
    public class Job : IJob
    {
        public Guid ID { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public JobType JobType { get; set; }

        public PrintStatus State { get; set; }

        /// <summary>
        /// Guid.Empty unless a nesting template made the job.
        /// </summary>
        public Guid NestingTemplateID { get; set; }

        public bool IsEmbedded { get; set; }

        public IList<IImage> Images { get; } = new List<IImage>();

        public string VerificationReport { get; set; }
    }
}
