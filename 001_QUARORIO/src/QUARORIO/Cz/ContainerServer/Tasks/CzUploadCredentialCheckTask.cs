/*
 * Carries the upload credentials and a CredentialCheckContext for a credential check. Like every
 * ContainerServerTask, it is processed by the controller given to its constructor.
 */
using QUARORIO.Cz.Publisher.Controller;

namespace QUARORIO.Cz.ContainerServer.Tasks
{
    public class CzUploadCredentialCheckTask : ContainerServerTask
    {
        private string _uploadUserName;
        private string _uploadPassword;
        private CredentialCheckContext _context;

        public CzUploadCredentialCheckTask(CommunicationController<ContainerServerTask> controller) : base(controller) 
        { }

        #region Properties
        public string UploadUserName { get { return _uploadUserName; } set { _uploadUserName = value; } }
        public string UploadPassword { get { return _uploadPassword; } set { _uploadPassword = value; } }
        public CredentialCheckContext Context { get { return _context; } set { _context = value; } }
        #endregion
    }
}
