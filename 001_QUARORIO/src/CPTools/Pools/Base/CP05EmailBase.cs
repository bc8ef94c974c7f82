/*
 * Holds the outgoing-mail SMTP settings and keeps them in the database under the "ExportImport"
 * section. Init must run after construction to fill the fields from stored values; until then they
 * keep their defaults (empty strings, port 25, SSL off). Each property setter updates its field
 * and then starts a new thread that writes just that one setting, and a shared lock makes those
 * writes run one at a time. The thread reads the field when it runs, not the value passed to the
 * setter, so it stores whatever the field holds at that moment. IsValidEmailSettings falls back to
 * the OAuth token state when the sender or server is blank.
 */
using System;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;

using BasicTools.Logging;

using CPTools.ProductInfo;

using QUARORIO.CPTypes;
using QUARORIO.CPTypes.Interfaces.RemoteProofing;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.Db;
using QUARORIO.Shared.Tools.Net.Email.OAuth2;
using QUARORIO.Tools.Attributes;

using System.Text.RegularExpressions;

namespace CPTools.Pools.Base
{
    public class CP05EmailBase : ICP05EmailSettings
    {
        /// <summary>
        /// Used both for reading in LoadSettingsFromDB and for the background writes, and also
        /// handed to the OAuth helper.
        /// </summary>
        protected IDbCommon _dbCommon = null;
        /// <summary>
        /// Supplies the caption for the warning box shown when a sender address fails validation.
        /// </summary>
        protected IProductInfo _productInfo = null;

        /// <summary>
        /// Built in the constructor over the same database access; consulted only by
        /// IsValidEmailSettings when the SMTP sender or server is blank.
        /// </summary>
        public IOAuth2Base oAuth { get; set; } 
        #region features CP05EmailSettings

        private string _senderEmailAddress = string.Empty;
        private string _smtpServer = string.Empty; 
        /// <summary>
        /// Every SaveSettingsToDb call holds this lock, so concurrent save threads write one at a
        /// time, in whichever order they acquire it.
        /// </summary>
        private object _syncDbWrite = new object();

        /// <summary>
        /// Stores the dependencies and builds the OAuth helper but reads nothing from the database;
        /// Init does that.
        /// </summary>
        public CP05EmailBase(IDbCommon dbCommon, IProductInfo productInfo)
        {
            _dbCommon = dbCommon;
            _productInfo = productInfo;
            oAuth = new OAuth2Base(dbCommon);

        }


        public bool IsValidEmailSettings
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_senderEmailAddress) ||
                    string.IsNullOrWhiteSpace(_smtpServer))
                {
                    return oAuth?.IsJwtValid??false;
                }

                return true;
            }
        }

        [QUARORIODisplay(
            "SMTP Server Address",
            "Outgoing E-Mail Notifications",
            "Please enter the SMTP server address enabling you to send e-mails. Ask the provider of the e-mail server for the server name and port information.",
            ResourceType = typeof(QUARORIO.Localized.Resources.Properties.Resources),
            DisplayNameSearchValue = "SMTPServerAddressEmailSettingsDisplayName",
            CategoryNameSearchValue = "EmailNotificationSettings",
            DisplayDescriptionSearchValue = "SMTPServerAddressEmailSettingsDescription",
            Priority = DisplayPriorityType.A1)]
        [QUARORIOEnumGroup(new string[] { "Outgoing E-Mail Notifications" }, Priority = 5)]
        public string SmtpServer
        {
            get
            {
                return _smtpServer;
            }
            set
            {
                _smtpServer = value;
                // The save runs on its own thread, so the setter returns before the value reaches
                // the database.
                SaveSettingsToDbFromThread("SmtpServer");
            }
        }

        /// <summary>
        /// 25 stays in effect when no stored port exists or the stored text does not parse as an
        /// integer.
        /// </summary>
        private int _smtpPort = 25;

        [QUARORIODisplay(
            "SMTP Server Port",
            "Outgoing E-Mail Notifications",
            "Please enter the port number of the SMTP server enabling you to send e-mails. Ask the provider of the e-mail server for the server name and port information. Most SMTP servers use either port 25 or 587.",
            ResourceType = typeof(QUARORIO.Localized.Resources.Properties.Resources),
            DisplayNameSearchValue = "SMTPServerPortEmailNotificationSettingsDisplayName",
            CategoryNameSearchValue = "EmailNotificationSettings",
            DisplayDescriptionSearchValue = "SMTPServerPortEmailNotificationSettingsDescription",
            Priority = DisplayPriorityType.A2,
            ContainsDefaultValue = true)]
        [QUARORIOEnumGroup(new string[] { "Outgoing E-Mail Notifications" }, Priority = 5)]
        public int SmtpPort
        {
            get
            {
                return _smtpPort;
            }
            set
            {
                _smtpPort = value;
                SaveSettingsToDbFromThread("SmtpPort");
            }
        }

        private string _userName = string.Empty;

        [QUARORIODisplay(
            "User Name",
            "Outgoing E-Mail Notifications",
            "Please enter the user name for the SMTP server authentication.",
            ResourceType = typeof(QUARORIO.Localized.Resources.Properties.Resources),
            DisplayNameSearchValue = "SMTPUserNameEmailNotificationSettingsDisplayName",
            CategoryNameSearchValue = "EmailNotificationSettings",
            DisplayDescriptionSearchValue = "SMTPUserNameEmailNotificationSettingsDescription",
            Priority = DisplayPriorityType.A3)]
        [QUARORIOEnumGroup(new string[] { "Outgoing E-Mail Notifications" }, Priority = 5)]
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                SaveSettingsToDbFromThread("UserName");
            }
        }

        private string _password = string.Empty;

        [QUARORIODisplay(
            "Password",
            "Outgoing E-Mail Notifications",
            "Please enter the password enabling the system to connect to the SMTP server.",
            ResourceType = typeof(QUARORIO.Localized.Resources.Properties.Resources),
            DisplayNameSearchValue = "SMTPPasswordEmailNotificationSettingsDisplayName",
            CategoryNameSearchValue = "EmailNotificationSettings",
            DisplayDescriptionSearchValue = "SMTPPasswordEmailNotificationSettingsDescription",
            MaskPassword = true,
            Priority = DisplayPriorityType.A4)]
        [QUARORIOEnumGroup(new string[] { "Outgoing E-Mail Notifications" }, Priority = 5)]
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                SaveSettingsToDbFromThread("Password");
            }
        }

        [QUARORIODisplay(
            "Sender E-Mail Address",
            "Outgoing E-Mail Notifications",
            "Enter a valid e-mail address for sending e-mail notifications. When a user receives an e-mail from this system, the entered address will be shown in the \"From\" field.",
            ResourceType = typeof(QUARORIO.Localized.Resources.Properties.Resources),
            DisplayNameSearchValue = "SenderEmailAddressEmailNotificationSettingsDisplayName",
            CategoryNameSearchValue = "EmailNotificationSettings",
            DisplayDescriptionSearchValue = "SenderEmailAddressEmailNotificationSettingsDescription",
            Priority = DisplayPriorityType.A0)]
        [QUARORIOEnumGroup(new string[] { "Outgoing E-Mail Notifications" }, Priority = 5)]
        public string SenderEmailAddress
        {
            get
            {
                return _senderEmailAddress;
            }
            set
            {
                // An invalid address is not assigned and nothing is saved, so the field keeps its
                // previous value after ValidateEmailData has shown its warning box. Null or empty
                // passes the check and is stored.
                if (ValidateEmailData(value))
                {
                    _senderEmailAddress = value;
                    SaveSettingsToDbFromThread("SenderEmailAddress");
                }
            }
        }

        private bool _useSSL = false;

        [QUARORIODisplay(
            "Use SSL",
            "Outgoing E-Mail Notifications",
            "Select to use SSL.",
            ResourceType = typeof(QUARORIO.Localized.Resources.Properties.Resources),
            DisplayNameSearchValue = "UseSSLEmailNotificationSettingsDisplayName",
            CategoryNameSearchValue = "EmailNotificationSettings",
            DisplayDescriptionSearchValue = "UseSSLEmailNotificationSettingsDescription",
            Priority = DisplayPriorityType.A5)]
        [QUARORIOEnumGroup(new string[] { "Outgoing E-Mail Notifications" }, Priority = 5)]
        public bool UseSSL
        {
            get
            {
                return _useSSL;
            }
            set
            {
                _useSSL = value;
                SaveSettingsToDbFromThread("UseSSL");
            }
        }
        #endregion features CP05EmailSettings

        /// <summary>
        /// Until this runs the properties report their defaults rather than the stored settings.
        /// </summary>
        public void Init()
        {
            LoadSettingsFromDB();
        }

        /// <summary>
        /// Assigns all six fields directly, without the address check that the SenderEmailAddress
        /// setter applies, then starts one save thread per setting. The six writes can reach the
        /// database in any order. The catch covers only exceptions raised here; failures inside the
        /// save threads are logged by SaveSettingsToDb.
        /// </summary>
        public void UpdateCP05EmailSettings(
            string smtpServerAddress,
            string userName,
            string password,
            string senderEmailAddress,
            int smtpPort,
            bool useSSL)
        {
            try
            {
                _senderEmailAddress = senderEmailAddress;
                _password = password;
                _smtpPort = smtpPort;
                _smtpServer = smtpServerAddress;
                _userName = userName;
                _useSSL = useSSL;

                SaveSettingsToDbFromThread("SenderEmailAddress");
                SaveSettingsToDbFromThread("Password");
                SaveSettingsToDbFromThread("SmtpPort");
                SaveSettingsToDbFromThread("SmtpServer");
                SaveSettingsToDbFromThread("UserName");
                SaveSettingsToDbFromThread("UseSSL");
            }
            catch (System.Exception e)
            {

                Logging.LogException(e);
            }
        }

        /// <summary>
        /// Copies the caller's culture and UI culture onto the new thread so culture-dependent work
        /// in the write behaves as on the calling thread. If creating or starting the thread
        /// throws, the exception is logged and that setting is not saved.
        /// </summary>
        private void SaveSettingsToDbFromThread(string propertyName)
        {
            try
            {
                System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(SaveSettingsToDb));
                t.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                t.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                t.Start(propertyName);
            }
            catch (System.Exception e)
            {

                Logging.LogException(e);
            }
        }

        /// <summary>
        /// Maps a property name to its database key and writes the field's current value; an
        /// unknown name writes nothing. Port and SSL are stored as invariant text, for example 587
        /// becomes "587" and true becomes "True", which LoadSettingsFromDB parses back.
        /// </summary>
        private void SaveSettingsToDb(object propName)
        {
            lock (_syncDbWrite)
            {
                try
                {
                    switch (propName.ToString())
                    {
                        case "SenderEmailAddress": _dbCommon.WriteDbInfo("ExportImport", "EmailFrom", _senderEmailAddress); break;
                        case "Password": _dbCommon.WriteDbInfo("ExportImport", "EmailPassword", _password); break;
                        case "SmtpPort": _dbCommon.WriteDbInfo("ExportImport", "EmailSmtpPort", _smtpPort.ToString(CultureInfo.InvariantCulture)); break;
                        case "SmtpServer": _dbCommon.WriteDbInfo("ExportImport", "EmailSmtpServer", _smtpServer); break;
                        case "UserName": _dbCommon.WriteDbInfo("ExportImport", "EmailUsername", _userName); break;
                        case "UseSSL": _dbCommon.WriteDbInfo("ExportImport", "EmailUseSSL", _useSSL.ToString(CultureInfo.InvariantCulture)); break;
                        default:
                            break;
                    }
                }
                catch (System.Exception e)
                {

                    Logging.LogException(e);
                }
            }
        }

        private bool ValidateEmailData(string emailAddress)
        {
            bool validatex = true;

            var expression = new System.Text.RegularExpressions.Regex(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*([,;]\s*\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*)*$");

            if (!string.IsNullOrEmpty(emailAddress))
            {
                if (!expression.IsMatch(emailAddress))
                {
                    MessageBox.Show(QUARORIO.Localized.Resources.Properties.Resources.SystemDiverse_EnterValidEmailAddressMessageBoxFrom, _productInfo.ProductCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    validatex = false;
                }
            }
            return validatex;
        }

        /// <summary>
        /// Reads each key on its own: a missing key leaves that field unchanged. An exception is
        /// logged and stops the remaining reads, while fields already read keep their loaded
        /// values.
        /// </summary>
        private void LoadSettingsFromDB()
        {
            try
            {
                string sTmp = string.Empty;
                if (_dbCommon.ReadDbInfo("ExportImport", "EmailFrom", out sTmp))
                {
                    _senderEmailAddress = sTmp;
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "EmailPassword", out sTmp))
                {
                    _password = sTmp;
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "EmailSmtpPort", out sTmp))
                {
                    int iTmp = 0;
                    // A parse failure leaves the port at its current value, 25 by default.
                    if (Int32.TryParse(sTmp, System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out iTmp))
                    {
                        _smtpPort = iTmp;
                    }
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "EmailSmtpServer", out sTmp))
                {
                    _smtpServer = sTmp;
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "EmailUsername", out sTmp))
                {
                    _userName = sTmp;
                }

                if (_dbCommon.ReadDbInfo("ExportImport", "EmailUseSSL", out sTmp))
                {
                    bool bTmp = false;
                    // Boolean.TryParse accepts "True" or "False" in any letter case, matching what
                    // SaveSettingsToDb writes.
                    if (Boolean.TryParse(sTmp, out bTmp))
                    {
                        _useSSL = bTmp;
                    }
                }
            }
            catch (System.Exception e)
            {

                Logging.LogException(e);
            }
        }
    }
}
