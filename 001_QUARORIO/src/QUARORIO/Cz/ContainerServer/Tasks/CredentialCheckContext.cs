/*
 * Names which operation a credential check serves: entity change or upload.
 */
namespace QUARORIO.Cz.ContainerServer.Tasks
{
    public enum CredentialCheckContext
    {
        EntityChange,
        EntityUpload
    } 
}
