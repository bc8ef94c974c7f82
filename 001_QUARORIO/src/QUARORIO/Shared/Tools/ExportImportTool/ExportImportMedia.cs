/*
 * Moves a PaperTypeClass with its sizes to and from a Media element. Write builds the element, and
 * ReadEntity parses the same layout back, so element names in both must stay in step. Compare runs
 * the package's paper type and the installed one through the same Write, so both sides have one
 * layout. Save first adds the sizes the pool does not know and saves the paper type only when that
 * gave no error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.Localized.Resources.Properties;

namespace QUARORIO.Shared.Tools.ExportImportTool
{
    /// <summary>
    /// The export/import of a paper type with its sizes. Saving adds the sizes the server lacks.
    /// </summary>
    public class ExportImportMedia : ExportImportTask, IExportImportMedia
    {
        public ExportImportMedia(ExportImportEngine engine)
            : base(engine)
        {
        }

        /// <summary>
        /// Must be set before export; ReadEntity replaces it with a new object.
        /// </summary>
        public PaperTypeClass Media { get; set; }

        protected override XElement WriteEntity()
        {
            return Write(Media);
        }

        /// <summary>
        /// Static so Compare can also serialize the installed paper type; ActivationStatus is
        /// written through the XElement constructor, which stores the enum as its name, and
        /// ReadEntity parses that name back with Enum.Parse.
        /// </summary>
        private static XElement Write(PaperTypeClass media)
        {
            return new XElement("Media",
                new XElement("ID", media.ID),
                new XElement("Creator", media.Creator),
                new XElement("OrgPaperName", media.OrgPaperName),
                new XElement("NewPaperName", media.NewPaperName),
                new XElement("ActivationStatus", media.ActivationStatus),
                new XElement("InstallationVersion", media.InstallationVersion),
                new XElement("AccountName", media.AccountName),
                new XElement("ReadOnly", media.ReadOnly),
                new XElement("Priority", media.Priority),
                new XElement("Aliases", media.Aliases.Select(a => new XElement("Alias", a))),
                new XElement("Sizes", media.Sizes.Values.Select(s => new XElement("Size",
                    new XElement("ID", s.ID),
                    new XElement("Name", s.Name),
                    new XElement("Roll", s.Roll),
                    new XElement("Width", s.Width),
                    new XElement("Height", s.Height),
                    new XElement("Unit", s.Unit)))));
        }

        /// <summary>
        /// The explicit XElement casts to Guid, bool, int and double throw when their element is
        /// missing, while string casts give null. Enum.Parse also throws on a missing name, and a
        /// missing Aliases or Sizes element ends in a NullReferenceException.
        /// </summary>
        protected override void ReadEntity(XElement entity)
        {
            // Sizes are keyed by their ID, so a package with two sizes of the same ID makes
            // ToDictionary throw.
            Media = new PaperTypeClass
            {
                ID = (System.Guid)entity.Element("ID"),
                Creator = (System.Guid)entity.Element("Creator"),
                OrgPaperName = (string)entity.Element("OrgPaperName"),
                NewPaperName = (string)entity.Element("NewPaperName"),
                ActivationStatus = (ActivationStatus)System.Enum.Parse(typeof(ActivationStatus), (string)entity.Element("ActivationStatus")),
                InstallationVersion = (string)entity.Element("InstallationVersion"),
                AccountName = (string)entity.Element("AccountName"),
                ReadOnly = (bool)entity.Element("ReadOnly"),
                Priority = (int)entity.Element("Priority"),
                Aliases = entity.Element("Aliases").Elements("Alias").Select(a => a.Value).ToList(),
                Sizes = entity.Element("Sizes").Elements("Size").Select(s => new PaperSizeSettings((System.Guid)s.Element("ID"), (string)s.Element("Name"),
                    (bool)s.Element("Roll"), (double)s.Element("Width"), (double)s.Element("Height"), (System.Guid)s.Element("Unit"))).ToDictionary(s => s.ID),
            };
        }

        /// <summary>
        /// A paper type refers to no files, so its package holds only the entity.
        /// </summary>
        protected override IEnumerable<string> GetFiles()
        {
            return new string[0];
        }

        protected override IEnumerable<IQuarorioImportCompareResult> Compare()
        {
            PaperTypeClass installed = _engine.Pools.PaperPool.GetPaperType(Media.ID);
            // A paper type names no other paper types, so an empty ID list and a null existence
            // check are passed.
            yield return CompareWith(WriteEntity(), installed == null ? null : Write(installed), new System.Guid[0], null);
        }

        protected override string Save()
        {
            // Only sizes whose ID the pool does not know are passed. For example, with package
            // sizes A and B where the server has A, only B is added, and A keeps the server's
            // values.
            Dictionary<System.Guid, PaperSizeSettings> newSizes = Media.Sizes.Values.Where(s => _engine.Pools.PaperPool.GetPaperSizeSettings(s.ID) == null).ToDictionary(s => s.ID);
            string error = _engine.Pools.PaperPool.UpdatePaperSizes(new List<System.Guid>(), newSizes);
            // A non-empty error from adding sizes is returned as is, and the paper type is then
            // not saved.
            if (!string.IsNullOrEmpty(error))
            {
                return error;
            }

            // The empty string means success; when UpdatePapers returns false, a localized message
            // naming the paper type is returned.
            return _engine.Pools.PaperPool.UpdatePapers(new List<PaperTypeClass> { Media }) ? string.Empty : string.Format(Resources.ExportImport_NotSaved, Media.Name);
        }
    }
}
