/*
 * Holds the sender e-mail address for remote-proofing notifications, plus a button-style property
 * that asks a listener to open remote site management. Init loads the address from the
 * "ExportImport" database section. Later changes come from the EmailAddress setter or from
 * UpdateReceivingEmailNotificationsFromRemoteSites; each stores the address in _emailAddress and
 * then writes it back on a new background thread. A shared lock makes saves run one at a time, and
 * each save writes whatever the field holds when it gets the lock.
 */
using BasicTools.Logging;
using QUARORIO.Db;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.CPTypes.Interfaces.RemoteProofing;
using QUARORIO.Localized.Resources.Properties;
using QUARORIO.Tools.Attributes;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace QUARORIO.CP.Remote
{
    [ComVisible(false)]
    public class CP05SendingProofJobsSettings : ICP05SendingProofJobsSettings
    {
        private IDbCommon _dbCommon;
        private IProductInfo _productInfo;

        /// <summary>
        /// Shared by every background save thread of this instance, so two database writes don't
        /// run at the same time.
        /// </summary>
        private object _syncDbWrite = new object();

        private string _manageRemoteProofingSites = string.Empty;
        private string _emailAddress = string.Empty;

        public CP05SendingProofJobsSettings(IDbCommon dbCommon, IProductInfo productInfo)
        {
            this._dbCommon = dbCommon;
            this._productInfo = productInfo;
        }

        /// <summary>
        /// This event is raised when the Remote Sites Edit is invoked.
        /// </summary>
        public event EventHandler<EventArgs> RemoteSitesEditInvoked;

        [QUARORIOViewAttribute("QuarorioCustomButtonViewControl", true, 150, "Name=ManageRemoteProofingSites, IndentFromLeft=10, Text=Edit",
            typeof(Resources), "CP05SendingProofJobsSettings_EditBtn_Text", "CP05SendingProofJobsSettings_EditBtn_Text")]
        [QUARORIODisplay("Manage Remote Proofing Sites", "Remote Proofing Sites", "Click the \"Edit\" button to manage FTP accounts for uploading proof jobs and e-mail addresses for sending e-mail notifications to remote proofing sites.",
            DisplayNameSearchValue = "ManageRemoteProofingSitesDisplayName", CategoryNameSearchValue = "RemoteProofingSites", DisplayDescriptionSearchValue = "ManageRemoteProofingSitesDescription",
             Priority = 10, ResourceType = typeof(Resources))]
        [QUARORIOEnumGroup(new string[] { "Remote Proofing Sites" }, Priority = 9)]
        public string ManageRemoteProofingSites
        {
            // Always returns an empty string, so the property shows no value and acts only as a
            // trigger.
            get { return string.Empty; }
            // The assigned value is ignored, and any assignment raises RemoteSitesEditInvoked.
            set
            {
                OnRemoteSitesEditInvoked(new EventArgs());
            }
        }

        [QUARORIODisplay("E-Mail Address", "Receive E-mail Notifications from Remote Sites", "Please specify a sender address. The e-mail address of the sender is always embedded when exporting a job so that the notification service of the remote site can automatically return an import notification when the job is imported.",
            DisplayNameSearchValue = "EmailAddressReceiveEmailNotificationsFromRemoteSitesDisplayName", CategoryNameSearchValue = "ReceiveEmailNotificationsFromRemoteSites", DisplayDescriptionSearchValue = "EmailAddressReceiveEmailNotificationsFromRemoteSitesDescription",
             Priority = 10, ResourceType = typeof(Resources))]
        [QUARORIOEnumGroup(new string[] { "Receive E-mail Notifications from Remote Sites" }, Priority = 10)]
        public string EmailAddress
        {
            get { return this._emailAddress; }
            set
            {
                // Invalid input shows a message box and the old address stays. Null or empty input
                // passes validation, so clearing the address is saved.
                if (ValidateEmailData(value))
                {
                    this._emailAddress = value;
                    // The field must be set before the thread starts, because the save thread
                    // reads _emailAddress instead of receiving the value.
                    SaveSettingsToDbFromThread("EmailNotificationsEmailAddress");
                }
            }
        }

        public void Init()
        {
            LoadSettingsFromDB();
        }

        public void UpdateReceivingEmailNotificationsFromRemoteSites(string emailAddress)
        {
            try
            {
                // Unlike the EmailAddress setter, this skips ValidateEmailData, so no message box
                // appears and any string is stored.
                _emailAddress = emailAddress;
                SaveSettingsToDbFromThread("EmailNotificationsEmailAddress");

            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }

        private void LoadSettingsFromDB()
        {
            try
            {
                var emailAddress = string.Empty;

                //Sender e-mail address for notifications from remote sites
                if (_dbCommon.ReadDbInfo("ExportImport", "EmailNotificationsEmailAddress", out emailAddress))
                {
                    this._emailAddress = emailAddress;
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }

        private void SaveSettingsToDbFromThread(string propertyName)
        {
            try
            {
                var thread = new Thread(SaveSettingsToDb);
                // Copying the caller's culture and UI culture makes the worker run with the same
                // regional settings instead of the thread defaults.
                thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                thread.Start(propertyName);
            }
            catch (Exception ex)
            {
                // Only failures in creating or starting the thread are caught here; errors during
                // the write itself are logged inside SaveSettingsToDb.
                Logging.LogException(ex);
            }
        }

        private void SaveSettingsToDb(object propName)
        {
            lock (_syncDbWrite)
            {
                try
                {
                    // The name arrives as an object through the thread start parameter, and any
                    // name other than this key writes nothing.
                    if (propName.ToString() == "EmailNotificationsEmailAddress")
                    {
                        _dbCommon.WriteDbInfo("ExportImport", "EmailNotificationsEmailAddress", _emailAddress);
                    }
                }
                catch (Exception ex)
                {
                    Logging.LogException(ex);
                }
            }
        }

        private bool ValidateEmailData(string emailAddress)
        {
            var result = true;

            var regex = new Regex(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*([,;]\s*\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*)*$");
            if (!string.IsNullOrEmpty(emailAddress) && !regex.IsMatch(emailAddress))
            {
                MessageBox.Show(Resources.RemoteProofing_EnterValidEmailAddressMessageNotifications, _productInfo.ProductCaption, MessageBoxButtons.OK,
                                 MessageBoxIcon.Exclamation);
                result = false;
            }
            return result;
        }

        public void OnRemoteSitesEditInvoked(EventArgs e)
        {
            // With no subscribers, nothing happens.
            if (this.RemoteSitesEditInvoked != null)
                RemoteSitesEditInvoked(this, e);
        }
    }
}
