using System;

namespace QUARORIO.CPTypes.Interfaces.RemoteProofing
{
    /// <summary>
    /// A remote proofing site that jobs can be sent to, stored in the database as XML.
    /// </summary>
    public interface IGMGRemoteSite : ICloneable, IRemoteSiteLocation
    {
        Guid ID { get; }

        string Name { get; }

        /// <summary>
        /// Whether jobs sent to the site are protected by the site's password.
        /// </summary>
        bool PasswordProtection { get; }

        string Password { get; }

        /// <summary>
        /// Whether the site may not change the settings of the jobs and images it receives.
        /// </summary>
        bool ReadOnlyJobAndImageSettings { get; }

        ColorManagementType ColorManagement { get; }

        string GetXml();

        /// <summary>
        /// Takes the site's values from its XML; false when the XML is not a site.
        /// </summary>
        bool SetXml(string xml);
    }
}
