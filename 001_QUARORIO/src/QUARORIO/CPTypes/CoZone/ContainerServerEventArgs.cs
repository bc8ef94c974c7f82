using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.CoZone.DTO;

namespace QUARORIO.CPTypes.CoZone
{
    /// <summary>
    /// The containers of a selection that are to be uploaded.
    /// </summary>
    public class UploadMarkForUploadConfirmedEventArgs : EventArgs
    {
        public UploadMarkForUploadConfirmedEventArgs(List<DTOCoZoneContainer> markedForUpload)
        {
            MarkedForUpload = markedForUpload;
        }

        public List<DTOCoZoneContainer> MarkedForUpload { get; private set; }
    }

    /// <summary>
    /// The owner an upload account stands for, as the container server confirmed it.
    /// </summary>
    public class UploadOwnerIdConfirmedEventArgs : EventArgs
    {
        public UploadOwnerIdConfirmedEventArgs(Guid ownerId, string accountName)
        {
            OwnerId = ownerId;
            AccountName = accountName;
        }

        public Guid OwnerId { get; private set; }

        public string AccountName { get; private set; }
    }

    /// <summary>
    /// A message for the user about a failed upload or download step.
    /// </summary>
    public class UploadErrorOccuredEventArgs : EventArgs
    {
        public UploadErrorOccuredEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// How far the upload of a container has come, in percent.
    /// </summary>
    public class UploadProgressChangedEventArgs : EventArgs
    {
        public UploadProgressChangedEventArgs(int progress, DTOCoZoneContainer container)
        {
            Progress = progress;
            Container = container;
        }

        public int Progress { get; private set; }

        public DTOCoZoneContainer Container { get; private set; }
    }

    /// <summary>
    /// A container whose upload failed.
    /// </summary>
    public class UploadFailedEventArgs : EventArgs
    {
        public UploadFailedEventArgs(DTOCoZoneContainer container)
        {
            Container = container;
        }

        public DTOCoZoneContainer Container { get; private set; }
    }

    /// <summary>
    /// A container the server now holds.
    /// </summary>
    public class UploadFinishedEventArgs : EventArgs
    {
        public UploadFinishedEventArgs(DTOCoZoneContainer container)
        {
            Container = container;
        }

        public DTOCoZoneContainer Container { get; private set; }
    }

    /// <summary>
    /// Which of the upload user name and password the container server refused.
    /// </summary>
    public class UploadCredentialValidationEventArgs : EventArgs
    {
        public UploadCredentialValidationEventArgs(bool isUsernameValid, bool isPassValid)
        {
            IsUsernameValid = isUsernameValid;
            IsPassValid = isPassValid;
        }

        public bool IsUsernameValid { get; private set; }

        public bool IsPassValid { get; private set; }
    }
}
