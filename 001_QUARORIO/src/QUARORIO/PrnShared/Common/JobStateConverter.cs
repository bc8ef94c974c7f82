using QUARORIO.BasicTypes.States;

namespace QUARORIO.PrnShared.Common
{
    /// <summary>
    /// The print subsystem's job state of a job-table status.
    /// </summary>
    public static class JobStateConverter
    {
        public static EssentialJobInfo.States Convert(JobStatus status)
        {
            switch (status)
            {
                case JobStatus.New:
                    return EssentialJobInfo.States.JOB_NEW;
                case JobStatus.Ready:
                    return EssentialJobInfo.States.JOB_READY;
                case JobStatus.Printing:
                    return EssentialJobInfo.States.JOB_PRINTING;
                case JobStatus.Printed:
                    return EssentialJobInfo.States.JOB_PRINTED;
                case JobStatus.Error:
                    return EssentialJobInfo.States.JOB_ERROR;
                default:
                    return EssentialJobInfo.States.JOB_UNKNOWN;
            }
        }
    }
}
