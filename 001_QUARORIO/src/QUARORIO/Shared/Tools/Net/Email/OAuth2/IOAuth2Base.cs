namespace QUARORIO.Shared.Tools.Net.Email.OAuth2
{
    /// <summary>
    /// Sign-in to the mail provider by OAuth2, for sending e-mail without an SMTP password.
    /// </summary>
    public interface IOAuth2Base
    {
        /// <summary>
        /// Whether the provider's token (a JWT) is present and still valid.
        /// </summary>
        bool IsJwtValid { get; }
    }
}
