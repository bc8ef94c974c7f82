/*
 * Maps a job-table PrintStatus to EssentialJobInfo.States, one to one for New, Ready, Printing,
 * Printed and Error.
 */
using QUARORIO.Types;

namespace QUARORIO.PrnShared.Common
{
    /// <summary>
    /// The print subsystem's job state of a job-table status.
    /// </summary>
    public static class JobStateConverter
    {
        public static EssentialJobInfo.States Convert(PrintStatus status)
        {
            switch (status)
            {
                case PrintStatus.New:
                    return EssentialJobInfo.States.JOB_NEW;
                case PrintStatus.Ready:
                    return EssentialJobInfo.States.JOB_READY;
                case PrintStatus.Printing:
                    return EssentialJobInfo.States.JOB_PRINTING;
                case PrintStatus.Printed:
                    return EssentialJobInfo.States.JOB_PRINTED;
                case PrintStatus.Error:
                    return EssentialJobInfo.States.JOB_ERROR;
                // Any other value, including one not named in PrintStatus, becomes JOB_UNKNOWN
                // instead of throwing.
                default:
                    return EssentialJobInfo.States.JOB_UNKNOWN;
            }
        }
    }
}
