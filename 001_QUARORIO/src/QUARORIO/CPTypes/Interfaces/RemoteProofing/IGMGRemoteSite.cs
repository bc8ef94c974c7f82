using System;

namespace QUARORIO.CPTypes.Interfaces.RemoteProofing
{
    /// <summary>
    /// A remote proofing site that jobs can be sent to, stored in the database as XML.
    /// </summary>
    public interface IGMGRemoteSite : ICloneable
    {
        Guid ID { get; }

        string Name { get; }

        string GetXml();

        /// <summary>
        /// Takes the site's values from its XML; false when the XML is not a site.
        /// </summary>
        bool SetXml(string xml);
    }
}
