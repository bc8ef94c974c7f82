/*
 * Input read by CzUploadRequestController. The credentials go into the server request, and
 * UploadSelection holds the local containers checked against the returned server tickets.
 */
using System.Collections.Generic;
using QUARORIO.CPTypes.CoZone.DTO;
using BasicTools.Logging;
using QUARORIO.Cz.Publisher.Controller;

namespace QUARORIO.Cz.ContainerServer.Tasks
{
    public class CzUploadRequestTask : ContainerServerTask
    {
        private List<DTOCoZoneContainer> _uploadSelection;
        private string _uploadUserName;
        private string _uploadPassword;
        private CredentialCheckContext _context;

        public CzUploadRequestTask(CommunicationController<ContainerServerTask> controller) : base(controller) 
        { }

        #region Properties
        /// <summary>
        /// Only the entries chosen by MarkForUpload are passed on to
        /// System.OnUploadMarkForUploadConfirmed.
        /// </summary>
        public List<DTOCoZoneContainer> UploadSelection { get { return _uploadSelection; } set { _uploadSelection = value; } }
        public string UploadUserName { get { return _uploadUserName; } set { _uploadUserName = value; } }
        public string UploadPassword { get { return _uploadPassword; } set { _uploadPassword = value; } }
        public CredentialCheckContext Context { get { return _context; } set { _context = value; } }
        #endregion
    }
}
