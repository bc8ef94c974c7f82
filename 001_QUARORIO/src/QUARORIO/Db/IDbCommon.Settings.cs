using System;

namespace QUARORIO.Db
{
    public partial interface IDbCommon
    {
        /// <summary>
        /// All remote sites as &lt;RemoteSites&gt;&lt;RemoteSite&gt;...&lt;/RemoteSites&gt;.
        /// </summary>
        bool GetRemoteSites(ref string xml);

        /// <summary>
        /// Stores a site by the ID in its XML: overwrite replaces a stored one, else the ID must be
        /// new.
        /// </summary>
        bool UpdateRemoteSite(string siteXml, bool overwrite);

        bool RemoveRemoteSite(Guid id);

        /// <summary>
        /// The device list: a root element holding one &lt;MeasurementDevice&gt; per device.
        /// </summary>
        bool GetMeasurementDevices(ref string xml);
    }
}
