/*
 * A plain holder for a proxy's address, port and login, filled by the session when a custom proxy
 * is used.
 */
using System.Runtime.InteropServices;

namespace QUARORIO.Cz.Publisher.Types
{
    [ComVisible(false)]
    public class ProxySettings
    {
        #region Properties
        public string Address { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        #endregion
    }
}
