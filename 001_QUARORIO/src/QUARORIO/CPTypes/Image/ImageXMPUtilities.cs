using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using QUARORIO.Caching.Interfaces;

namespace QUARORIO.CPTypes.Image
{
    /// <summary>
    /// Reads the colour definitions and the profile creation metadata of an image's XMP packet.
    /// </summary>
    public static class ImageXMPUtilities
    {
        /// <summary>
        /// The vendors whose colour definitions an XMP packet can carry.
        /// </summary>
        public enum XMPVendor
        {
            /// <summary>
            /// The swatches of the XMP graphics schema (http://ns.adobe.com/xap/1.0/g/).
            /// </summary>
            Adobe,
        }

        private static readonly XNamespace Graphics = "http://ns.adobe.com/xap/1.0/g/";

        /// <summary>
        /// The swatches of the packet by vendor (name to colour mode), and the text of its
        /// ProfileCreationMetadata element (null when it has none).
        /// </summary>
        public static void GetXmpColorDefinition(IXMPSourceImageDescription description,
            out IDictionary<XMPVendor, IDictionary<string, string>> colorDefinitions, out string profileCreationMetadata)
        {
            colorDefinitions = new Dictionary<XMPVendor, IDictionary<string, string>>();
            profileCreationMetadata = null;
            if (string.IsNullOrEmpty(description.Xmp))
            {
                return;
            }

            XDocument xmp = XDocument.Parse(description.Xmp);
            IDictionary<string, string> swatches = new Dictionary<string, string>();
            foreach (XElement name in xmp.Descendants(Graphics + "swatchName"))
            {
                swatches[name.Value] = (string)name.Parent.Element(Graphics + "mode");
            }

            colorDefinitions[XMPVendor.Adobe] = swatches;
            XElement metadata = xmp.Descendants().FirstOrDefault(e => e.Name.LocalName == "ProfileCreationMetadata");
            profileCreationMetadata = metadata == null ? null : metadata.Value;
        }
    }
}
