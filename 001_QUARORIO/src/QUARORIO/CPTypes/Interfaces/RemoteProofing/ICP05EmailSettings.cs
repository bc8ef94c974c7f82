/*
 * Declares the SMTP settings as properties next to an OAuth2 object and a read-only validity flag;
 * UpdateCP05EmailSettings sets all of them except the OAuth2 object in one call.
 */
using QUARORIO.Shared.Tools.Net.Email.OAuth2;

namespace QUARORIO.CPTypes.Interfaces.RemoteProofing
{
    /// <summary>
    /// The outgoing e-mail settings used for proof-job notifications.
    /// </summary>
    public interface ICP05EmailSettings
    {
        IOAuth2Base oAuth { get; set; }

        bool IsValidEmailSettings { get; }

        string SmtpServer { get; set; }

        int SmtpPort { get; set; }

        string UserName { get; set; }

        string Password { get; set; }

        string SenderEmailAddress { get; set; }

        bool UseSSL { get; set; }

        void Init();

        /// <summary>
        /// The parameters come in a different order from the properties: port and SSL are last.
        /// </summary>
        void UpdateCP05EmailSettings(string smtpServerAddress, string userName, string password, string senderEmailAddress, int smtpPort, bool useSSL);
    }
}
