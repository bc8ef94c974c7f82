// Stand-in for the mail provider's OAuth2 sign-in, which can't be had here. With no provider
// to sign in to, no token is ever issued, so the token is never valid and the mail settings
// count as complete only with a sender address and an SMTP server.
using QUARORIO.Db;

namespace QUARORIO.Shared.Tools.Net.Email.OAuth2
{
    /// <summary>
    /// OAuth2 sign-in to the mail provider, without a provider: no token is ever held.
    /// </summary>
    public class OAuth2Base : IOAuth2Base
    {
        public OAuth2Base(IDbCommon dbCommon)
        {
        }

        public bool IsJwtValid
        {
            get { return false; }
        }
    }
}
