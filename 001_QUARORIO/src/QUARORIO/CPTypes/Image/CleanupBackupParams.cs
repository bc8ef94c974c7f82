namespace QUARORIO.CPTypes.Image
{
    /// <summary>
    /// What happens to an image file after its job: cleaned up or backed up. Stored in the job
    /// parameters as the CleanupBackupParams element.
    /// </summary>
    public class CleanupBackupParams
    {
    }
}
