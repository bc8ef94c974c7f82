using System;

namespace QUARORIO.CPTypes.JobTemplate
{
    /// <summary>
    /// The IDs of the job templates the program knows by name.
    /// </summary>
    public static class JobTemplateIDs
    {
        /// <summary>
        /// The default job template, which holds the user's job defaults.
        /// </summary>
        public static readonly Guid DefaultJobTID = new Guid("851F111B-B772-479a-8836-5BEC66779BB0");
    }
}
