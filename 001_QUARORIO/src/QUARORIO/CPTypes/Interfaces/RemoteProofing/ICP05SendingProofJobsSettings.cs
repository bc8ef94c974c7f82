using System;

namespace QUARORIO.CPTypes.Interfaces.RemoteProofing
{
    /// <summary>
    /// The settings for sending proof jobs to remote sites.
    /// </summary>
    public interface ICP05SendingProofJobsSettings
    {
        event EventHandler<EventArgs> RemoteSitesEditInvoked;

        string ManageRemoteProofingSites { get; set; }

        string EmailAddress { get; set; }

        void Init();

        void UpdateReceivingEmailNotificationsFromRemoteSites(string emailAddress);

        void OnRemoteSitesEditInvoked(EventArgs e);
    }
}
