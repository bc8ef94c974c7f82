/*
 * Input read by CzUploadContainerController. MarkedForUpload lists the containers to send, OwnerId
 * becomes each container's single owner, and UserName and Password are copied into the upload
 * request.
 */
using System;
using System.Collections.Generic;
using QUARORIO.Cz.Publisher.Controller;
using QUARORIO.CPTypes.Interfaces.EntityUpdateSystem;
using QUARORIO.CPTypes.CoZone.DTO;

namespace QUARORIO.Cz.ContainerServer.Tasks
{
    public class CzUploadContainerTask : ContainerServerTask
    {
        private List<DTOCoZoneContainer> _markedForUpload;
        private string _userName;
        private string _password;
        private Guid _ownerId;

        public CzUploadContainerTask(CommunicationController<ContainerServerTask> controller) : base(controller) { }

        #region Properties
        public List<DTOCoZoneContainer> MarkedForUpload { get { return _markedForUpload; } set { _markedForUpload = value; } }
        public string UserName { get { return _userName; } set { _userName = value; } }
        public string Password { get { return _password; } set { _password = value; } }
        public Guid OwnerId { get { return _ownerId; } set { _ownerId = value; } }
        /// <summary>
        /// Parent-child links. Items whose ParentId equals a marked container's id become its
        /// referenced containers and switch its type to the Detail variant.
        /// </summary>
        public List<GraphItem> ItemsGraph { get; set; }
        #endregion
    }
}
