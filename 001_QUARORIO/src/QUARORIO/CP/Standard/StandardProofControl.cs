using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace QUARORIO.CP.Standard
{
    /// <summary>
    /// A proof control of a standard: the measurement reference a proof is checked against, read
    /// from its ProofControl XML file (&lt;ProofControl&gt;&lt;Patch Name=""&gt;values&lt;/Patch&gt;...).
    /// </summary>
    public class StandardProofControl
    {
        private readonly Dictionary<string, string> _patches = new Dictionary<string, string>();

        public string FilePathName { get; set; }

        /// <summary>
        /// The patches by name, with their reference values.
        /// </summary>
        public Dictionary<string, string> Patches
        {
            get { return _patches; }
        }

        /// <summary>
        /// True when the proof control holds the patches of a ProofControl file.
        /// </summary>
        public bool IsStandardFileValid
        {
            get { return _patches.Count > 0; }
        }

        /// <summary>
        /// Reads the patches from the file, dropping the old ones first when clear is true; the
        /// error text when the file can't be read, else empty (also for a file of another kind,
        /// which gives no patches).
        /// </summary>
        public string FillPatchesFromFile(bool clear)
        {
            XElement root;
            try
            {
                root = XElement.Load(FilePathName);
            }
            catch (Exception ex) when (ex is IOException || ex is XmlException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                return ex.Message;
            }

            if (clear)
            {
                _patches.Clear();
            }

            if (root.Name == "ProofControl")
            {
                foreach (XElement patch in root.Elements("Patch"))
                {
                    _patches[(string)patch.Attribute("Name") ?? string.Empty] = patch.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// True when both hold the same patches with the same values.
        /// </summary>
        public static bool AreSame(StandardProofControl a, StandardProofControl b)
        {
            return a._patches.Count == b._patches.Count && a._patches.All(p => b._patches.TryGetValue(p.Key, out string value) && value == p.Value);
        }
    }
}
