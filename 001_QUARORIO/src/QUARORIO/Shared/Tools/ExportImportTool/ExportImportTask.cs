/*
 * Runs one export or import job for a subclass's entity through a zip package that holds
 * Entity.xml plus copies of the files the entity names. Export calls WriteEntity and GetFiles and
 * writes the package. Import, or ContinueWithImport on an already extracted folder, reads
 * Entity.xml, records where each file sits, calls ReadEntity and fills
 * QuarorioImportCompareResults from Compare. DeserializeSaveInColorProof then copies the files
 * back under the app data path and calls Save, so it must follow a successful import that set
 * OutputFolder and the file map. A caught failure raises ErrorOcured and then JobFinished with the
 * error; success raises only JobFinished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using BasicTools;
using BasicTools.Logging;
using QUARORIO.CPTypes.ExportImport;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.Localized.Resources.Properties;
using ExportImportError = QUARORIO.CPTypes.ExportImport.QuarorioExportImportConstantsEnums.QuarorioExportImportError;

namespace QUARORIO.Shared.Tools.ExportImportTool
{
    /// <summary>
    /// The export and import of one kind of entity in the engine's package form. The subclass
    /// writes and reads the entity's XML, names its files, compares it with the installed one and
    /// saves it. Failures are reported through ErrorOcured and JobFinished.
    /// </summary>
    [Log("ExportImport")]
    public abstract class ExportImportTask : TraceBase<ExportImportTask>, IExportImportTask
    {
        /// <summary>
        /// Name of the zip entry that holds the Export element; WritePackage and Read must agree on
        /// it.
        /// </summary>
        private const string EntityEntry = "Entity.xml";

        protected readonly ExportImportEngine _engine;

        /// <summary>
        /// Maps each file's path relative to the app data path to its entry in the extracted
        /// package, e.g. x/a.icc to Files/0/a.icc. Read fills it and DeserializeSaveInColorProof
        /// uses it.
        /// </summary>
        private readonly Dictionary<string, string> _files = new Dictionary<string, string>();

        /// <summary>
        /// IDs of entities imported in the same run; CompareWith counts a reference to any of them
        /// as resolved. Compare runs inside Read, so these must be set before Import to have an
        /// effect.
        /// </summary>
        private List<Guid> _pendingKeys = new List<Guid>();

        protected ExportImportTask(ExportImportEngine engine)
        {
            _engine = engine;
            CP05Version = engine.CP05Version;
            QuarorioImportCompareResults = new List<IQuarorioImportCompareResult>();
        }

        public Version CP05Version { get; set; }

        public FileInfo FileName { get; set; }

        public string OutputFolder { get; private set; }

        public List<IQuarorioImportCompareResult> QuarorioImportCompareResults { get; private set; }

        public event EventHandler<QuarorioExportImportErrorOcuredEventArgs> ErrorOcured;

        public event EventHandler<QuarorioExportImportJobFinishedEventArgs> JobFinished;

        public event EventHandler<QuarorioExportImportProgressChangedEventArgs> ProgressChanged;

        protected abstract XElement WriteEntity();

        protected abstract void ReadEntity(XElement entity);

        /// <summary>
        /// The files the entity refers to, as it names them.
        /// </summary>
        protected abstract IEnumerable<string> GetFiles();

        protected abstract IEnumerable<IQuarorioImportCompareResult> Compare();

        /// <summary>
        /// Saves the entity through its pool; the error, or empty.
        /// </summary>
        protected abstract string Save();

        public void Export()
        {
            try
            {
                // Only IO and access errors are reported as a failed export; other exceptions
                // reach the caller.
                WritePackage(_engine, FileName.FullName, CP05Version, WriteEntity(), GetFiles());
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Fail(ExportImportError.ExportFailed, ex.Message);
                // Returns here because Fail already raised JobFinished, and Finish must not raise
                // it a second time.
                return;
            }

            Finish(ExportImportError.None, string.Empty);
        }

        /// <summary>
        /// Writes the package: the entity and those of the files it names that exist.
        /// </summary>
        internal static void WritePackage(ExportImportEngine engine, string package, Version version, XElement entity, IEnumerable<string> paths)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(package));
            // Removes any earlier package at this path so the archive is built from nothing;
            // File.Delete does nothing when the file is absent.
            File.Delete(package);
            using (ZipArchive zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                XElement files = new XElement("Files");
                // Drops empty paths, repeated paths and paths with no file under the app data
                // path, so the package holds each existing file once.
                foreach (string path in paths.Where(f => !string.IsNullOrEmpty(f)).Distinct().Where(f => File.Exists(Path.Combine(engine.AppDataPath, f))))
                {
                    // The index is the number of files already added, so entries run Files/0/name,
                    // Files/1/name and so on; x/a.icc and y/a.icc become Files/0/a.icc and
                    // Files/1/a.icc without clashing.
                    string entry = "Files/" + files.Elements().Count() + "/" + Path.GetFileName(path);
                    zip.CreateEntryFromFile(Path.Combine(engine.AppDataPath, path), entry);
                    files.Add(new XElement("File", new XAttribute("Path", path), new XAttribute("Entry", entry)));
                }

                using (Stream stream = zip.CreateEntry(EntityEntry).Open())
                {
                    // The entity goes before the Files element because Read takes the root's first
                    // child as the entity.
                    new XElement("Export", new XAttribute("Version", version), entity, files).Save(stream);
                }
            }
        }

        public void Import()
        {
            // Each import extracts into a new folder named by a fresh Guid, so a run does not
            // extract over an earlier run's folder.
            OutputFolder = Path.Combine(_engine.AppDataPath, "ExportImport", Guid.NewGuid().ToString());
            try
            {
                ZipFile.ExtractToDirectory(FileName.FullName, OutputFolder);
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException)
            {
                Fail(ExportImportError.ImportFailed, string.Format(Resources.ExportImport_InvalidPackage, FileName.Name));
                return;
            }

            Read();
        }

        public void ContinueWithImport(string extractedFolder)
        {
            OutputFolder = extractedFolder;
            Read();
        }

        private void Read()
        {
            try
            {
                // Bad XML, missing elements and values the subclass rejects all surface as one of
                // the exceptions caught below, and all become the same invalid-package failure.
                XElement export = XElement.Load(Path.Combine(OutputFolder, EntityEntry));
                _files.Clear();
                foreach (XElement file in export.Element("Files").Elements("File"))
                {
                    // A path listed twice keeps its last entry.
                    _files[(string)file.Attribute("Path")] = (string)file.Attribute("Entry");
                }

                // First() throws InvalidOperationException when the Export element has no
                // children, which is caught below.
                ReadEntity(export.Elements().First());
            }
            catch (Exception ex) when (ex is IOException || ex is XmlException || ex is FormatException || ex is ArgumentException
                || ex is NullReferenceException || ex is InvalidOperationException || ex is OverflowException)
            {
                Fail(ExportImportError.ImportFailed, string.Format(Resources.ExportImport_InvalidPackage, FileName.Name));
                return;
            }

            // Cleared so that results from an earlier Read on this task do not stay next to the
            // new ones.
            QuarorioImportCompareResults.Clear();
            QuarorioImportCompareResults.AddRange(Compare());
            Finish(ExportImportError.None, string.Empty);
        }

        public string CreateIdenticalItemMessage()
        {
            return Resources.ExportImport_IdenticalItem;
        }

        public void SetPendingImportKeys(List<Guid> keys)
        {
            _pendingKeys = keys;
        }

        /// <summary>
        /// The engine's tasks show no messages, so quiet changes nothing.
        /// </summary>
        public void DeserializeSaveInColorProof(bool quiet)
        {
            string error;
            try
            {
                // Each file goes back to its original path under the app data path, replacing any
                // file already there, before Save runs.
                foreach (KeyValuePair<string, string> file in _files)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FullPath(file.Key)));
                    File.Copy(Path.Combine(OutputFolder, file.Value), FullPath(file.Key), true);
                }

                OnProgress(50);
                error = Save();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // An IO error while copying or saving is reported like a save error, with the
                // exception's message.
                error = ex.Message;
            }

            // Progress reaches 100 on failure too, before the job finishes.
            OnProgress(100);
            if (string.IsNullOrEmpty(error))
            {
                Finish(ExportImportError.None, string.Empty);
            }
            else
            {
                Fail(ExportImportError.ImportFailed, error);
            }
        }

        /// <summary>
        /// The result of an imported entity or detail: not importable when it refers to an entity
        /// that is neither installed nor imported in the same run, or when it is the same as the
        /// installed one (null when there is none).
        /// </summary>
        protected QuarorioImportCompareResult CompareWith(XElement imported, XElement installed, IEnumerable<Guid> references, Func<Guid, bool> isInstalled)
        {
            // Missing references are checked first, so an item that is both unresolved and
            // identical reports the missing reference. E.g. with references {A}, where A is
            // neither pending nor installed, the result is not importable.
            if (references.Any(id => !_pendingKeys.Contains(id) && !isInstalled(id)))
            {
                return new QuarorioImportCompareResult(false, Resources.FileLoadService_FileEntityReferenceMissing);
            }

            // DeepEquals compares the two trees node by node, including names, attributes and
            // values; with nothing installed, this check never blocks the import.
            if (installed != null && XNode.DeepEquals(imported, installed))
            {
                return new QuarorioImportCompareResult(false, CreateIdenticalItemMessage());
            }

            return new QuarorioImportCompareResult(true, string.Empty);
        }

        /// <summary>
        /// A result over the details' results, importable when one of them is or when there are
        /// none.
        /// </summary>
        protected static QuarorioImportCompareResult CompareDetails(IEnumerable<QuarorioImportCompareResult> details)
        {
            List<QuarorioImportCompareResult> list = details.ToList();
            // E.g. detail results false, true give importable; false, false give not importable;
            // no details give importable. The detail results stay available in DetailsDifferences.
            QuarorioImportCompareResult result = new QuarorioImportCompareResult(list.Count == 0 || list.Exists(d => d.ImportPossible), string.Empty);
            result.DetailsDifferences.AddRange(list);
            return result;
        }

        private string FullPath(string path)
        {
            return Path.Combine(_engine.AppDataPath, path);
        }

        private void OnProgress(int progress)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, new QuarorioExportImportProgressChangedEventArgs(progress));
            }
        }

        private void Fail(ExportImportError error, string message)
        {
            // The package path is prefixed when FileName is set, so the log shows which package
            // failed.
            Trace(TraceLevels.Error, (FileName == null ? string.Empty : FileName.FullName + ": ") + message);
            if (ErrorOcured != null)
            {
                ErrorOcured(this, new QuarorioExportImportErrorOcuredEventArgs(message));
            }

            Finish(error, message);
        }

        private void Finish(ExportImportError error, string message)
        {
            if (JobFinished != null)
            {
                JobFinished(this, new QuarorioExportImportJobFinishedEventArgs(error, message));
            }
        }
    }
}
