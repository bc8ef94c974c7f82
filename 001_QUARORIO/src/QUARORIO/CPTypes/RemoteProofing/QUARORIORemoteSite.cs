/*
 * Holds a remote proofing site's values in settable properties and round-trips them through XML:
 * GetXml writes each property as a child element, and SetXml reads them back by element name.
 * Clone gives a shallow copy, which shares nothing mutable because every member is a Guid, bool,
 * enum or string.
 */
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

        public bool PasswordProtection { get; set; }

        public string Password { get; set; }

        public bool ReadOnlyJobAndImageSettings { get; set; }

        public ColorManagementType ColorManagement { get; set; }

        public string FtpServerUrl { get; set; }

        public string FtpUserName { get; set; }

        public string NetworkLocation { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public string GetXml()
        {
            // A null string property becomes an empty element, which SetXml reads back as an empty
            // string, not null.
            return new XElement("RemoteSite", new XElement("ID", ID), new XElement("Name", Name),
                new XElement("PasswordProtection", PasswordProtection), new XElement("Password", Password),
                new XElement("ReadOnlyJobAndImageSettings", ReadOnlyJobAndImageSettings), new XElement("ColorManagement", ColorManagement),
                new XElement("FtpServerUrl", FtpServerUrl), new XElement("FtpUserName", FtpUserName),
                new XElement("NetworkLocation", NetworkLocation)).ToString(SaveOptions.DisableFormatting);
        }

        public bool SetXml(string xml)
        {
            try
            {
                // The root's name is not checked; input that is not XML throws and ends in the
                // catch.
                XElement site = XElement.Parse(xml);
                ID = new Guid((string)site.Element("ID"));
                Name = (string)site.Element("Name") ?? string.Empty;
                // The cast gives null only when the element is missing; text that is not an XML
                // boolean throws.
                PasswordProtection = (bool?)site.Element("PasswordProtection") ?? false;
                Password = (string)site.Element("Password");
                ReadOnlyJobAndImageSettings = (bool?)site.Element("ReadOnlyJobAndImageSettings") ?? false;
                // Enum.Parse takes the enum name that GetXml writes, such as None; an unknown name
                // throws.
                ColorManagement = site.Element("ColorManagement") == null ? ColorManagementType.None
                    : (ColorManagementType)Enum.Parse(typeof(ColorManagementType), site.Element("ColorManagement").Value);
                FtpServerUrl = (string)site.Element("FtpServerUrl");
                FtpUserName = (string)site.Element("FtpUserName");
                NetworkLocation = (string)site.Element("NetworkLocation");
                return true;
            }
            catch (Exception)
            {
                // Properties set before the failing step keep the values already read.
                return false;
            }
        }
    }
}
