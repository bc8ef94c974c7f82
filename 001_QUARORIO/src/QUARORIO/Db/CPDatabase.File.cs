/*
 * Keeps the whole database as one XML tree. The constructor reads each table element of the file
 * into the in-memory dictionaries and lists. Save rebuilds the full tree from them and writes it
 * over the file. Tables of plain classes go through XmlSerializer arrays (Table<T> and Rows<T>,
 * with serializers from Serializer<T>). String key/value tables go through Key/Value attribute
 * rows. The paper, printer, job and standard tables are mapped attribute by attribute with Row and
 * Field, so reader and writer must agree on every element and attribute name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using QUARORIO.BasicTools;
using QUARORIO.BasicTypes.States;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.System;
using QUARORIO.Types;

namespace QUARORIO.Db
{
    /// <summary>
    /// The database file: the info rows and every table in CPDatabase.xml in the app-data folder,
    /// an element a table and one a row, read when the database is created and written again under
    /// the lock after each change. Rows with XML of their own keep it as a value; the plain classes
    /// are written by the XmlSerializer. Without the file the database starts afresh, with the rows
    /// it ships.
    /// </summary>
    public partial class CPDatabase
    {
        public const string DatabaseFileName = "CPDatabase.xml";

        /// <summary>
        /// Shared by all instances and keyed by table name, not by type, so a name must always be
        /// asked for with the same row type T as the first call that built its serializer.
        /// </summary>
        private static readonly Dictionary<string, XmlSerializer> Serializers = new Dictionary<string, XmlSerializer>();

        public CPDatabase()
        {
            // The path is set before the existence check, so Save writes to it even when no file
            // was found and the tables keep their initial rows, such as the shipped paper sizes.
            DatabaseFile = Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), DatabaseFileName);
            if (!File.Exists(DatabaseFile))
                return;

            // Once the file exists, each table element read below must be in it: Element returns
            // null for a missing one and the loop or reader over it fails, and a repeated key
            // makes Dictionary.Add throw.
            XElement file = XElement.Load(DatabaseFile);
            Read(file, "Info", _info, key => (string)key);
            Read(file, "CaliContainers", _caliContainers, key => (Guid)key);
            Read(file, "RemoteSites", _remoteSites, key => (Guid)key);
            Read(file, "SpotColors", _spotColors, key => (Guid)key);
            Read(file, "CoZoneFiles", _coZoneFiles, row => row.ID);
            Read(file, "CoZoneTickets", _coZoneTickets, row => row.ID);
            Read(file, "CoZoneItems", _coZoneItems, row => row.ContainerId);
            Read(file, "LabelTemplates", _labelTemplates, row => row.Id);
            Read(file, "PaperTypes", _paperTypes, row => row.ID);
            Read(file, "CpActions", _cpActions, row => row.ID);
            Read(file, "PrinterCalis", _printerCalis, row => row.ID);
            Read(file, "UpdateItems", _updateItems, row => row.Id);
            // These two tables are lists, so their rows are appended in file order without a key.
            _printerActions.AddRange(Rows<PrinterAction>(file, "PrinterActions"));
            _workflows.AddRange(Rows<WorkflowLight>(file, "Workflows"));
            _outputTypes.Clear();
            // Output type rows are kept as whole XElements, keyed by the text of their ID child
            // element rather than an attribute, and Save writes them back as they are.
            foreach (XElement row in file.Element("OutputTypes").Elements())
                _outputTypes.Add(new Guid((string)row.Element("ID")), row);
            // Cleared first because the field starts with the shipped sizes; the file's table
            // replaces them, so a shipped size that was removed and saved stays removed.
            _paperSizes.Clear();
            foreach (XElement row in file.Element("PaperSizes").Elements())
                _paperSizes.Add((Guid)row.Attribute("ID"), new PaperSizeSettings((Guid)row.Attribute("ID"), (string)row.Attribute("Name"), (bool)row.Attribute("Roll"),
                    (double)row.Attribute("Width"), (double)row.Attribute("Height"), (Guid)row.Attribute("Unit")));
            foreach (XElement row in file.Element("Papers").Elements())
                _papers.Add((Guid)row.Attribute("ID"), new Paper((Guid)row.Attribute("ID"), (Guid)row.Attribute("TypeID"), (Guid)row.Attribute("SizeID")));
            foreach (XElement row in file.Element("PrinterTypePapers").Elements())
                _printerTypePapers.Add((Guid)row.Attribute("ID"), new PrinterTypePaperAssignment((Guid)row.Attribute("ID"), (Guid)row.Attribute("PrinterType"),
                    (Guid)row.Attribute("PaperType"), (string)row.Attribute("AdvancedXml")));
            foreach (XElement row in file.Element("PrinterPapers").Elements())
                _printerPapers.Add((Guid)row.Attribute("ID"), Tuple.Create((Guid)row.Attribute("Printer"), (Guid)row.Attribute("Assignment"), (string)row.Attribute("AdvancedXml")));
            // Status is stored as the enum's integer and cast back, e.g. Status="3" reads as
            // (PrintStatus)3.
            foreach (XElement row in file.Element("Jobs").Elements())
                _jobs.Add((Guid)row.Attribute("ID"), Tuple.Create((Guid)row.Attribute("Printer"), (PrintStatus)(int)row.Attribute("Status"), (string)row.Attribute("Name")));
            foreach (XElement row in file.Element("Printers").Elements())
                _installedPrinters.Add((Guid)row.Attribute("ID"), new PrinterRow { Type = (Guid)row.Attribute("Type"), Xml = (string)row.Attribute("Xml"),
                    Status = (QueueStatus)(int)row.Attribute("Status"), Message = (string)row.Attribute("Message") });
            foreach (XElement row in file.Element("Standards").Elements())
                _standards.Add((Guid)row.Attribute("ID"), ReadStandard(row));
        }

        /// <summary>
        /// The file the database is kept in.
        /// </summary>
        public string DatabaseFile { get; private set; }

        /// <summary>
        /// Writes the info rows and every table to the file; called under the lock after each change.
        /// </summary>
        private void Save()
        {
            // Each call builds the full current state of every table and overwrites the file with
            // it, so the file holds all tables as of the last save.
            new XElement("CPDatabase",
                Table("Info", _info),
                Table("CaliContainers", _caliContainers),
                Table("RemoteSites", _remoteSites),
                Table("SpotColors", _spotColors),
                Table("CoZoneFiles", _coZoneFiles.Values),
                Table("CoZoneTickets", _coZoneTickets.Values),
                Table("CoZoneItems", _coZoneItems.Values),
                Table("LabelTemplates", _labelTemplates.Values),
                Table("PaperTypes", _paperTypes.Values),
                Table("CpActions", _cpActions.Values),
                Table("PrinterCalis", _printerCalis.Values),
                Table("UpdateItems", _updateItems.Values),
                Table("PrinterActions", _printerActions),
                Table("Workflows", _workflows),
                new XElement("OutputTypes", _outputTypes.Values),
                new XElement("PaperSizes", _paperSizes.Values.Select(s => Row(Field("ID", s.ID), Field("Name", s.Name), Field("Roll", s.Roll),
                    Field("Width", s.Width), Field("Height", s.Height), Field("Unit", s.Unit)))),
                new XElement("Papers", _papers.Values.Select(p => Row(Field("ID", p.ID), Field("TypeID", p.TypeID), Field("SizeID", p.SizeID)))),
                new XElement("PrinterTypePapers", _printerTypePapers.Values.Select(a => Row(Field("ID", a.ID), Field("PrinterType", a.PrinterType),
                    Field("PaperType", a.PaperType), Field("AdvancedXml", a.AdvancedXml)))),
                new XElement("PrinterPapers", _printerPapers.Select(p => Row(Field("ID", p.Key), Field("Printer", p.Value.Item1),
                    Field("Assignment", p.Value.Item2), Field("AdvancedXml", p.Value.Item3)))),
                new XElement("Jobs", _jobs.Select(j => Row(Field("ID", j.Key), Field("Printer", j.Value.Item1), Field("Status", (int)j.Value.Item2), Field("Name", j.Value.Item3)))),
                new XElement("Printers", _installedPrinters.Select(p => Row(Field("ID", p.Key), Field("Type", p.Value.Type), Field("Xml", p.Value.Xml),
                    Field("Status", (int)p.Value.Status), Field("Message", p.Value.Message)))),
                new XElement("Standards", _standards.Values.Select(WriteStandard))).Save(DatabaseFile);
        }

        private static XElement Row(params XAttribute[] fields)
        {
            return new XElement("Row", fields);
        }

        /// <summary>
        /// A field of a row; none for a null value, which reads back as null.
        /// </summary>
        private static XAttribute Field(string name, object value)
        {
            // XElement drops null content, so a null field is simply absent. Non-null values are
            // formatted by XAttribute with XmlConvert (e.g. true as "true", 29.7 as "29.7"), which
            // the reader's explicit casts parse back regardless of culture. A missing attribute
            // casts to null for string but throws for Guid, bool, double or int.
            return value == null ? null : new XAttribute(name, value);
        }

        /// <summary>
        /// String-valued dictionaries bind to this overload rather than the serializer one; each
        /// entry becomes a Row with Key and Value attributes, a Guid key written as its standard
        /// text.
        /// </summary>
        private static XElement Table<TKey>(string name, Dictionary<TKey, string> rows)
        {
            return new XElement(name, rows.Select(row => Row(Field("Key", row.Key), Field("Value", row.Value))));
        }

        /// <summary>
        /// The selector receives the Key attribute itself, so the caller chooses the cast, (string)
        /// or (Guid); a missing Value attribute reads as null.
        /// </summary>
        private static void Read<TKey>(XElement file, string name, Dictionary<TKey, string> rows, Func<XAttribute, TKey> key)
        {
            foreach (XElement row in file.Element(name).Elements())
                rows.Add(key(row.Attribute("Key")), (string)row.Attribute("Value"));
        }

        /// <summary>
        /// The rows are written as one array through the XDocument's writer, and the root takes the
        /// table name from the serializer's root attribute. The empty namespace list keeps the
        /// serializer from adding its default xsi and xsd declarations. The writer must be disposed
        /// before Root is read so that the document is complete.
        /// </summary>
        private static XElement Table<T>(string name, IEnumerable<T> rows)
        {
            XDocument table = new XDocument();
            using (XmlWriter writer = table.CreateWriter())
                Serializer<T>(name).Serialize(writer, rows.ToArray(), new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
            return table.Root;
        }

        /// <summary>
        /// Reads with the serializer for the same name, so the element's name must match the root
        /// name it expects; the result is the array Table&lt;T&gt; wrote.
        /// </summary>
        private static T[] Rows<T>(XElement file, string name)
        {
            using (XmlReader reader = file.Element(name).CreateReader())
                return (T[])Serializer<T>(name).Deserialize(reader);
        }

        private static void Read<T>(XElement file, string name, Dictionary<Guid, T> rows, Func<T, Guid> id)
        {
            foreach (T row in Rows<T>(file, name))
                rows.Add(id(row), row);
        }

        /// <summary>
        /// The serializer of a table of rows of type T, made once. It leaves out the sizes of a
        /// paper type (the paper table holds them) and the standard of a standard detail (the
        /// detail is written inside it).
        /// </summary>
        private static XmlSerializer Serializer<T>(string name)
        {
            // The cache is static, so it has a lock of its own across instances and threads rather
            // than relying on _lock. The framework does not cache XmlSerializer instances made
            // with attribute overrides; each new one generates a new serializer, so they are kept
            // here.
            lock (Serializers)
            {
                XmlSerializer serializer;
                if (!Serializers.TryGetValue(name, out serializer))
                {
                    XmlAttributeOverrides notStored = new XmlAttributeOverrides();
                    notStored.Add(typeof(PaperTypeClass), "Sizes", new XmlAttributes { XmlIgnore = true });
                    notStored.Add(typeof(StandardDetail), "ParentStandard", new XmlAttributes { XmlIgnore = true });
                    // DTOCoZoneContainerTicket is passed as an extra type so the serializer
                    // accepts instances of it in these arrays; every T gets the same overrides.
                    serializer = new XmlSerializer(typeof(T[]), notStored, new[] { typeof(DTOCoZoneContainerTicket) }, new XmlRootAttribute(name), null);
                    Serializers.Add(name, serializer);
                }
                return serializer;
            }
        }

        /// <summary>
        /// A standard is nested: its scalar fields are attributes, and its proof controls are
        /// ProofControl elements holding Patch name/value elements. Its details are a serialized
        /// Details table inside the same row.
        /// </summary>
        private static XElement WriteStandard(QUARORIO.CP.Standard.Standard standard)
        {
            return new XElement("Row", Field("ID", standard.ID), Field("Name", standard.Name), Field("InstallationVersion", standard.InstallationVersion),
                Field("AccountName", standard.AccountName), Field("Creator", standard.Creator), Field("ContextID", standard.ContextID),
                new XElement("ProofControls", standard.StdProofControl.Select(p => new XElement("ProofControl", Field("Key", p.Key), Field("File", p.Value.FilePathName),
                    p.Value.Patches.Select(patch => new XElement("Patch", Field("Name", patch.Key), Field("Value", patch.Value)))))),
                Table("Details", standard.GetDetails()));
        }

        private static QUARORIO.CP.Standard.Standard ReadStandard(XElement row)
        {
            // Creator and ContextID are cast to Guid, so they must be present in the row; the
            // string fields may be absent and read as null.
            QUARORIO.CP.Standard.Standard standard = new QUARORIO.CP.Standard.Standard
            {
                ID = (Guid)row.Attribute("ID"),
                Name = (string)row.Attribute("Name"),
                InstallationVersion = (string)row.Attribute("InstallationVersion"),
                AccountName = (string)row.Attribute("AccountName"),
                Creator = (Guid)row.Attribute("Creator"),
                ContextID = (Guid)row.Attribute("ContextID"),
            };
            foreach (XElement proofControl in row.Element("ProofControls").Elements())
            {
                StandardProofControl control = new StandardProofControl { FilePathName = (string)proofControl.Attribute("File") };
                foreach (XElement patch in proofControl.Elements())
                    control.Patches.Add((string)patch.Attribute("Name"), (string)patch.Attribute("Value"));
                standard.StdProofControl.Add((string)proofControl.Attribute("Key"), control);
            }
            // Details are read from this standard's own row, not from the file root, and each is
            // passed to UpdateDetail with a null first argument.
            foreach (StandardDetail detail in Rows<StandardDetail>(row, "Details"))
                standard.UpdateDetail(null, detail);
            return standard;
        }
    }
}
