/*
 * Serves printer types from a fixed set of OutputType XML rows built when the database is created.
 * It stores printers' paper settings as (printer, assignment, XML) tuples tied to the assignment
 * table, and reports the schema and sync versions. UpdateOutputTypes copies serialised settings
 * into those XML rows. GetPrintersForPaper and IDbPrinterPaper.Get join paper rows to the
 * assignments in _printerTypePapers and to the output types. Reads and changes of these tables run
 * under _lock, and changes end with Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.System;

namespace QUARORIO.Db
{
    /// <summary>
    /// The printer types (OutputType rows: ID, name, activation state, OutOfSupport when no longer
    /// supported), which ship with the database for the printer models the program has, the
    /// printers' paper settings (each row tied to its printer-type and paper-type assignment), and
    /// the database's version details.
    /// </summary>
    public partial class CPDatabase : IDbPrinterPaper, IDbInfoDetails
    {
        /// <summary>
        /// The version of this database's tables.
        /// </summary>
        public static readonly Version SchemaVersion = new Version(1, 0);

        /// <summary>
        /// Keyed by the GUID parsed back from each row's ID element, so a repeated ID in this list
        /// would make ToDictionary throw when the database is built. Rows start Activated and with
        /// no OutOfSupport element.
        /// </summary>
        private readonly Dictionary<Guid, XElement> _outputTypes = new[]
        {
            OutputType("6d296aed-cef7-4dcf-ae97-6546f7321612", "Epson SC-P9500"),
            OutputType("7138d5b1-e61f-4b76-9c57-6a2c71e1be70", "Epson SC-S80600"),
            OutputType("c1324125-e922-47a7-8846-7db02ec561b9", "Epson SC-V7000"),
            OutputType("3d0f2d9d-0bdf-47bf-b72b-dd52263e27dc", "HP DesignJet Z9+"),
        }.ToDictionary(row => new Guid((string)row.Element("ID")));

        /// <summary>
        /// Printer paper rows by ID: the printer, the assignment and the printer's advanced XML.
        /// </summary>
        private readonly Dictionary<Guid, Tuple<Guid, Guid, string>> _printerPapers = new Dictionary<Guid, Tuple<Guid, Guid, string>>();

        private static XElement OutputType(string id, string name)
        {
            return new XElement("OutputType", new XElement("ID", id), new XElement("Name", name), new XElement("ActivationStatus", ActivationStatus.Activated));
        }

        public bool GetOutputTypes(out string xml)
        {
            lock (_lock)
            {
                // Serialises all rows, in dictionary order, into one OutputTypes element; this
                // always succeeds.
                xml = new XElement("OutputTypes", _outputTypes.Values).ToString();
                return true;
            }
        }

        public bool UpdateOutputTypes(List<PrinterTypeSettings> settings, out string error)
        {
            // An empty prefix/namespace pair stops XmlSerializer from adding the xsi and xsd
            // namespace declarations to the serialised root.
            XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces();
            noNamespaces.Add(string.Empty, string.Empty);
            XmlSerializer serializer = new XmlSerializer(typeof(PrinterTypeSettings));
            lock (_lock)
            {
                foreach (PrinterTypeSettings setting in settings)
                {
                    XElement row;
                    // A null setting or an unknown ID stops the loop with an error. Rows already
                    // changed earlier in the same list keep their changes, and no Save is made.
                    if (setting == null || !_outputTypes.TryGetValue(setting.ID, out row))
                    {
                        error = "Unknown printer type.";
                        return false;
                    }

                    // Each child of the serialised setting is copied into the row by name, added
                    // when absent or replaced when present. SetElementValue takes only the child's
                    // text, so nested content is flattened. For example, a serialised OutOfSupport
                    // child with text true makes the row appear in GetOutOfSupportList.
                    XDocument written = new XDocument();
                    using (XmlWriter writer = written.CreateWriter())
                        serializer.Serialize(writer, setting, noNamespaces);
                    foreach (XElement value in written.Root.Elements())
                        row.SetElementValue(value.Name, value.Value);
                }
                error = string.Empty;
                Save();
                return true;
            }
        }

        public bool GetOutOfSupportList(out Dictionary<Guid, string> printers)
        {
            lock (_lock)
            {
                // Only the exact text "true" counts: a missing element casts to null, and "True"
                // does not match.
                printers = _outputTypes.Where(row => (string)row.Value.Element("OutOfSupport") == "true")
                    .ToDictionary(row => row.Key, row => (string)row.Value.Element("Name"));
                return true;
            }
        }

        public bool GetPrintersForPaper(Guid paperType, out ICollection<IPrintersForPaperEntry> printers)
        {
            lock (_lock)
            {
                printers = new List<IPrintersForPaperEntry>();
                // One entry is made per assignment of this paper type, so a printer type with two
                // such assignments appears twice.
                foreach (PrinterTypePaperAssignment assignment in _printerTypePapers.Values.Where(a => a.PaperType == paperType))
                {
                    XElement row;
                    // The name falls back to empty for printer types outside the fixed list.
                    // IsInUse is true when any printer paper row points at this assignment's ID.
                    printers.Add(new PrintersForPaperEntry
                    {
                        PrinterType = assignment.PrinterType,
                        PrinterName = _outputTypes.TryGetValue(assignment.PrinterType, out row) ? (string)row.Element("Name") : string.Empty,
                        AdvancedPaperXml = assignment.AdvancedXml,
                        IsInUse = _printerPapers.Values.Any(p => p.Item2 == assignment.ID),
                    });
                }
                return true;
            }
        }

        IDbPrinterPaper IDbEntities.PrinterPaper
        {
            get { return this; }
        }

        PrinterPaper[] IDbPrinterPaper.Get()
        {
            lock (_lock)
            {
                List<PrinterPaper> papers = new List<PrinterPaper>();
                foreach (KeyValuePair<Guid, Tuple<Guid, Guid, string>> row in _printerPapers)
                {
                    PrinterTypePaperAssignment assignment;
                    // Paper rows whose assignment is no longer in _printerTypePapers are left out
                    // of the result but stay stored.
                    if (_printerTypePapers.TryGetValue(row.Value.Item2, out assignment))
                        papers.Add(new PrinterPaper(row.Key, row.Value.Item1, PrinterTypePaper.Create(null, assignment), row.Value.Item3));
                }
                return papers.ToArray();
            }
        }

        bool IDbPrinterPaper.Set(PrinterPaper printerPaper)
        {
            // A single row goes through the batch Set, so it gets the same locking and one Save.
            return ((IDbPrinterPaper)this).Set(new[] { printerPaper });
        }

        /// <summary>
        /// The XML of the settings is taken before the tables are locked: reading the settings
        /// may ask the printer models.
        /// </summary>
        bool IDbPrinterPaper.Set(IEnumerable<PrinterPaper> printerPapers)
        {
            // Every paper's settings are read into tuples before _lock is taken, as the summary
            // requires. ToList forces the Select to run here rather than lazily inside the locked
            // loop.
            List<Tuple<PrinterPaper, PrinterTypePaperAssignment, string>> rows = printerPapers.Select(paper => Tuple.Create(paper,
                new PrinterTypePaperAssignment(paper.PrinterTypePaperID, paper.PrinterTypeID, paper.PaperTypeID, paper.PrinterTypePaper.AdvancedXml), paper.AdvancedXml)).ToList();
            lock (_lock)
            {
                foreach (Tuple<PrinterPaper, PrinterTypePaperAssignment, string> row in rows)
                {
                    // The assignment is stored with the paper row and replaces any stored
                    // assignment with that ID. Its advanced XML therefore follows the last paper
                    // saved for it.
                    _printerTypePapers[row.Item2.ID] = row.Item2;
                    // Stored under the paper's ID: the printer ID, the assignment ID and the
                    // paper's own advanced XML.
                    _printerPapers[row.Item1.ID] = Tuple.Create(row.Item1.PrinterID, row.Item2.ID, row.Item3);
                }
                Save();
                return true;
            }
        }

        bool IDbPrinterPaper.Remove(IEnumerable<PrinterPaper> printerPapers, bool removePrinterTypePaper)
        {
            lock (_lock)
            {
                foreach (PrinterPaper paper in printerPapers)
                {
                    // Missing IDs are ignored. With removePrinterTypePaper the assignment is
                    // removed as well, even if other paper rows still point at it; Get then leaves
                    // those rows out.
                    _printerPapers.Remove(paper.ID);
                    if (removePrinterTypePaper)
                        _printerTypePapers.Remove(paper.PrinterTypePaperID);
                }
                Save();
                return true;
            }
        }

        public Version DbVersion
        {
            // Always SchemaVersion; it is not read from the stored info rows.
            get { return SchemaVersion; }
        }

        /// <summary>
        /// The info row DbInfo/DbWfSyncVersion.
        /// </summary>
        public Version DbWfSyncVersion
        {
            get
            {
                string version;
                // Null when the info row is absent. Stored text that is not a version makes the
                // Version constructor throw.
                return ReadDbInfo("DbInfo", "DbWfSyncVersion", out version) ? new Version(version) : null;
            }
            // A null value throws on ToString before anything is written. WriteDbInfo saves the
            // row and sends an info-details update.
            set { WriteDbInfo("DbInfo", "DbWfSyncVersion", value.ToString()); }
        }

        /// <summary>
        /// A row of GetPrintersForPaper.
        /// </summary>
        private class PrintersForPaperEntry : IPrintersForPaperEntry
        {
            public Guid PrinterType { get; set; }

            public string PrinterName { get; set; }

            public string AdvancedPaperXml { get; set; }

            public bool IsInUse { get; set; }
        }
    }
}
