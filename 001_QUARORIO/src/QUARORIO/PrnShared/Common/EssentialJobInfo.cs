namespace QUARORIO.PrnShared.Common
{
    /// <summary>
    /// What the print subsystem knows of a proof job: its state.
    /// </summary>
    public static class EssentialJobInfo
    {
        public enum States
        {
            JOB_UNKNOWN,
            JOB_NEW,
            JOB_READY,
            JOB_PRINTING,
            JOB_PRINTED,
            JOB_ERROR,
        }
    }
}
