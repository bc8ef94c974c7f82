using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace QUARORIO.CP.Standard
{
    /// <summary>
    /// A rule set template for Standard proofing, kept as an XML file that carries a checksum of
    /// its content.
    /// </summary>
    public class RuleSetTemplate
    {
        public string Name { get; set; }

        /// <summary>
        /// The MD5 of the content as hex digits, set when the template is saved.
        /// </summary>
        public string Checksum { get; set; }

        /// <summary>
        /// Reads a template file; on failure null, with the reason in <paramref name="error"/>.
        /// </summary>
        public static RuleSetTemplate LoadTemplate(string path, out string error)
        {
            error = string.Empty;
            try
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    return (RuleSetTemplate)new XmlSerializer(typeof(RuleSetTemplate)).Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Writes the template with its checksum; a failure is given in <paramref name="error"/>.
        /// </summary>
        public void SaveTemplate(string path, out string error)
        {
            error = string.Empty;
            try
            {
                Checksum = ComputeChecksum();
                using (StreamWriter writer = new StreamWriter(path))
                {
                    new XmlSerializer(typeof(RuleSetTemplate)).Serialize(writer, this);
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
        }

        /// <summary>
        /// True when the content is the one the checksum was made for.
        /// </summary>
        public bool CheckChecksum()
        {
            return Checksum == ComputeChecksum();
        }

        private string ComputeChecksum()
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(Name ?? string.Empty))).Replace("-", string.Empty);
            }
        }
    }
}
