/*
 * Loads a channel map, splits its entries into managed and unmanaged channel names, and builds
 * scoped strings in the same prefix, scope, name form. ReadChannelFile fills the two lists, which
 * the count, list and index accessors then expose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BasicTools.Logging;
using QUARORIO.Shared.Tools;

namespace QUARORIO.Layers.ChannelParser
{
    public class ChannelReader
    {
        #region Members

        protected List<string> _managedChannels = new List<string>();

        protected List<string> _unmanagedChannels = new List<string>();

        #endregion

        #region ChannelMappingFileReader Members

        public static string ChannelScope = "::";

        public static string UnManagedColorPrefix = "devu";
        public static string ManagedColorPrefix = "devm";

        /// <summary>
        /// For example, ("Cyan", true) gives "devu::Cyan" and ("Cyan", false) gives "devm::Cyan".
        /// </summary>
        public static string ComposeCannelString(string colorString, bool unmanaged)
        {
            string scopedString = string.Empty;

            if (!unmanaged)
                scopedString = ManagedColorPrefix + ChannelScope + colorString;
            else
                scopedString = UnManagedColorPrefix + ChannelScope + colorString;

            return scopedString;
        }

        public static string ComposeCannelString(string composedChannelString, ref bool unmanaged)
        {
            return String.Empty;
        }

        public static string GetUIStringForAtomChannelString(string channelString)
        {
            string result = channelString;
            return result;
        }

        public static string GetUIStringForComposedChannelString(string channelString)
        {
            string result = channelString;
            return result;
        }

        public int ManagedChannelCount()
        {
            return _managedChannels.Count;
        }

        public List<string> ManagedChannels()
        {
            // Returns the reader's own list, so changes made by a caller show up in later calls.
            return _managedChannels;
        }

        public string ManagedChannel(int index)
        {
            // An index outside the list gives null instead of throwing.
            if (index < 0 || index >= _managedChannels.Count)
                return null;
            return _managedChannels[index];
        }

        public int UnmanagedChannelCount()
        {
            return _unmanagedChannels.Count;
        }

        public List<string> UnmanagedChannels()
        {
            return _unmanagedChannels;
        }

        public string UnmanagedChannel(int index)
        {
            if (index < 0 || index >= _unmanagedChannels.Count)
                return null;
            return _unmanagedChannels[index];
        }

        public bool ReadChannelFile()
        {
            var bSuccess = false;

            try
            {
                // The map is fetched from ExternalFileReader by a fixed id; if no stream comes
                // back, the read fails without touching the lists.
                using (var stream = ExternalFileReader.ReadFile(new Guid("{115411D9-76AB-4a4e-B545-9CC8B5B731B8}")))
                {
                    if (stream == null) return false;
                    var sFile = string.Empty;
                    using (var reader = new StreamReader(stream))
                    {
                        sFile = reader.ReadToEnd();
                    }
                    // CRLF is reduced to CR so that splitting on CR yields one entry per line for
                    // both CRLF and CR line endings.
                    sFile = sFile.Replace("\r\n", "\r");
                    var chs = sFile.Split('\r');
                    foreach (var ch in chs)
                    {
                        // Lines without the scope are skipped; everything after the first scope,
                        // including any further one, becomes the channel name, so "devm::Cyan"
                        // adds "Cyan" to the managed list.
                        var e = ch.IndexOf("::", 0);
                        if (e >= 0)
                        {
                            var t = ch.Substring(0, e);
                            if (t.CompareTo("devm") == 0)
                                _managedChannels.Add(ch.Substring(e + 2));
                            else if (t.CompareTo("devu") == 0)
                                _unmanagedChannels.Add(ch.Substring(e + 2));
                            else
                                throw new FormatException("invalid channel map file format!");
                        }
                    }
                }

                bSuccess = true;
            }
            catch (Exception ex)
            {
                // A bad prefix lands here: the method returns false, yet entries added from
                // earlier lines stay in the lists, and every call appends to what earlier calls
                // added.
                Logging.LogException(ex);
            }
            return bSuccess;
        }

        #endregion
    }
}
