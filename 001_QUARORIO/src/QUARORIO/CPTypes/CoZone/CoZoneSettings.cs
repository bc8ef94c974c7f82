using System;

namespace QUARORIO.CPTypes.CoZone
{
    /// <summary>
    /// How the server reaches CoZone: address, account and the optional proxy.
    /// </summary>
    public class CoZoneSettings
    {
        public string CoZoneServerName { get; set; }
        /// <summary>
        /// The container server, which keeps the containers shared through CoZone.
        /// </summary>
        public string CoZoneContainerServerName { get; set; }
        public bool CoZoneConnectionEnabled { get; set; }
        public string CoZoneServerUserName { get; set; }
        public string CoZoneServerPassword { get; set; }
        public bool CoZoneUseProxy { get; set; }
        public string CoZoneProxyServerAddress { get; set; }
        public int CoZoneProxyServerPort { get; set; }
        public string CoZoneProxyServerUserName { get; set; }
        public string CoZoneProxyServerPassword { get; set; }
        /// <summary>
        /// Saves changed settings back where they came from; null when they are not to be saved.
        /// </summary>
        public Action<CoZoneSettings> CoZoneSettingsSaver { get; set; }
    }
}
