/*
 * Moves a CaliContainer through its own XML form, using GetXml on export and SetXml on import. It
 * lists the files the container refers to, compares it with the container the pool holds under the
 * same ID and saves it through the pool.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.SystemImpl;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.CPTypes.QuarorioResult;

namespace QUARORIO.Shared.Tools.ExportImportTool
{
    /// <summary>
    /// The export/import of a calibration set with its printer profile, initial calibrations and
    /// gamut files. The set refers to the paper types of its bindings.
    /// </summary>
    public class ExportImportCaliSets : ExportImportTask, IExportImportCaliSets
    {
        public ExportImportCaliSets(ExportImportEngine engine)
            : base(engine)
        {
        }

        public CaliContainer CaliContainer { get; set; }

        protected override XElement WriteEntity()
        {
            // CaliContainer must be set before export; the container's XML string is reparsed into
            // an XElement.
            return XElement.Parse(CaliContainer.GetXml());
        }

        protected override void ReadEntity(XElement entity)
        {
            // SetXml takes an XmlElement, so the XElement is turned into an XmlDocument through
            // its string form first.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(entity.ToString());
            CaliContainer cali = new CaliContainer();
            cali.SetXml(doc.DocumentElement);
            // The property is replaced only after SetXml has returned, so a failing read leaves
            // the earlier container in place.
            CaliContainer = cali;
        }

        protected override IEnumerable<string> GetFiles()
        {
            return FileLoadService.GetFileReferences(CaliContainer);
        }

        protected override IEnumerable<IQuarorioImportCompareResult> Compare()
        {
            // Null when the server has no container with this ID; the comparison then runs against
            // null.
            CaliContainer installed = _engine.Pools.CaliContainers.Get(CaliContainer.ID);
            // The set's supported paper types are passed with a check of whether each one exists
            // in the paper pool.
            yield return CompareWith(WriteEntity(), installed == null ? null : XElement.Parse(installed.GetXml()),
                CaliContainer.GetSupportedPaperTypes(), id => _engine.Pools.PaperPool.GetPaperType(id) != null);
        }

        protected override string Save()
        {
            IQuarorioResult result = _engine.Pools.CaliContainers.Set(CaliContainer);
            // An empty string means success; otherwise the result's user message is returned.
            return result.Succeeded ? string.Empty : result.UserMessage;
        }
    }
}
