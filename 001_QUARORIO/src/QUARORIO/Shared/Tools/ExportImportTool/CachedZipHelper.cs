using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace QUARORIO.Shared.Tools.ExportImportTool
{
    /// <summary>
    /// Lists and extracts the entries of zip files, keeping each file open until disposed.
    /// </summary>
    public class CachedZipHelper : IDisposable
    {
        private readonly Dictionary<string, ZipArchive> _zips = new Dictionary<string, ZipArchive>();

        public IEnumerable<string> GetEntriesFromZip(string zip)
        {
            return Open(zip).Entries.Where(e => !string.IsNullOrEmpty(e.Name)).Select(e => e.FullName).ToList();
        }

        /// <summary>
        /// Extracts the entry below the folder; false when it is missing or cannot be written.
        /// Entries are not encrypted, so the password must be empty.
        /// </summary>
        public bool UnzipSingleFile(string zip, string entry, string targetFolder, string password)
        {
            ZipArchiveEntry found = Open(zip).GetEntry(entry);
            if (found == null || !string.IsNullOrEmpty(password))
            {
                return false;
            }

            try
            {
                string target = Path.Combine(targetFolder, entry);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                found.ExtractToFile(target, true);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        private ZipArchive Open(string zip)
        {
            ZipArchive archive;
            if (!_zips.TryGetValue(zip, out archive))
            {
                archive = ZipFile.OpenRead(zip);
                _zips[zip] = archive;
            }

            return archive;
        }

        public void Dispose()
        {
            foreach (ZipArchive archive in _zips.Values)
            {
                archive.Dispose();
            }

            _zips.Clear();
        }
    }
}
