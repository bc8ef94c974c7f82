/*
 * Declares what a container-server controller offers to its collaborators. It exposes a
 * communication session, system defaults and product info. It has callbacks for ticket-validation
 * and upload progress, for credential, validation and transfer errors, for owner-id confirmations
 * and for upload outcomes. It also has methods that register upload and download tasks and set a
 * ticket's state.
 */
using System;
using System.Collections.Generic;
using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.CPTypes.System;
using QUARORIO.Db;

namespace CPTools.Pools.ContainerServer.System
{
    public interface ICzContainerServerControllerSystem
    {
        IDbCoZone Db { get; }
        ICommunicationSession Session { get; }
        ICPSystemDefaults SystemDefaults { get; set; }
        IProductInfo ProductInfo { get; set; }

        void OnTicketValidationProgressChanged(int progress);
        /// <summary>
        /// Two flags report separately whether the username and the password were accepted.
        /// </summary>
        void OnUploadCredentialWrong(bool isUsernameValid, bool isPassValid);
        void OnUploadErrorOccured(string errorMessage);
        void OnUploadServerValidationErrors(string errorMessage);
        void OnDownloadErrorOccured(string errorMessage);
        void OnUploadMarkForUploadConfirmed(List<DTOCoZoneContainer> markedForUpload);
        /// <summary>
        /// An upload task carries the target container, its own credentials and the file, while a
        /// download task needs only the file id.
        /// </summary>
        void RegisterUploadTask(DTOCoZoneContainer uploadContainer, string uploadUsername, string uploadPassword, DTOCoZoneFile file);
        void RegisterDownloadTask(Guid coZoneFileId);
        void OnUploadOwnerIdConfirmed(Guid newOwnerId, string accountName);
        void OnEntityChangeOwnerIdConfirmed(Guid newOwnerId, string accountName);
        void SetTicketState(DTOCoZoneContainerTicket containerTicket, JobTicketState newState, string message);
        void OnUploadProgressChanged(int progress, DTOCoZoneContainer uploadingContainer);
        void OnUploadFinished(DTOCoZoneContainer dTOCoZoneContainer);
        void OnUploadFailed(DTOCoZoneContainer dTOCoZoneContainer);
    }
}
