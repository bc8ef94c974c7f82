using System;
using System.Xml.Linq;
using QUARORIO.CPTypes.Interfaces.RemoteProofing;

namespace QUARORIO.CPTypes.RemoteProofing
{
    /// <summary>
    /// A remote proofing site; its XML is &lt;RemoteSite&gt; with one element per value.
    /// </summary>
    public class QUARORIORemoteSite : IGMGRemoteSite
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public string GetXml()
        {
            return new XElement("RemoteSite", new XElement("ID", ID), new XElement("Name", Name)).ToString(SaveOptions.DisableFormatting);
        }

        public bool SetXml(string xml)
        {
            try
            {
                XElement site = XElement.Parse(xml);
                ID = new Guid((string)site.Element("ID"));
                Name = (string)site.Element("Name") ?? string.Empty;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
