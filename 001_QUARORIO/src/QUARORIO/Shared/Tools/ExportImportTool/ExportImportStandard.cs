/*
 * Carries proof standards through the package form of ExportImportTask, writing each standard and
 * its details as plain XML elements and rebuilding them on import. UpdateDetail gets the engine's
 * calibration sets as each detail is read. The element names written by WriteEntity and Write are
 * the ones ReadEntity looks for, so a name changed on one side must change on the other. Detail
 * files are named through FileLoadService. Each detail is compared with the one in the standard
 * pool, and Save goes through that pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using QUARORIO.CP.Standard;
using QUARORIO.CP.SystemImpl;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.Localized.Resources.Properties;

namespace QUARORIO.Shared.Tools.ExportImportTool
{
    /// <summary>
    /// The export/import of proof standards with their details, the details' profiles and the
    /// standards' proof-control files. A detail refers to its calibration set.
    /// </summary>
    public class ExportImportStandard : ExportImportTask, IExportImportStandard
    {
        public ExportImportStandard(ExportImportEngine engine)
            : base(engine)
        {
            Standards = new List<Standard>();
        }

        public List<Standard> Standards { get; private set; }

        /// <summary>
        /// The parsed document of the first detail read in the last import, or null when no
        /// standard in it had details; later details do not replace it.
        /// </summary>
        public XmlDocument ResourceXml { get; private set; }

        protected override XElement WriteEntity()
        {
            // Proof controls are written by file path only; on import each path becomes a new
            // StandardProofControl.
            return new XElement("Standards", Standards.Select(s => new XElement("Standard",
                new XElement("ID", s.ID),
                new XElement("Name", s.Name),
                new XElement("InstallationVersion", s.InstallationVersion),
                new XElement("AccountName", s.AccountName),
                new XElement("Creator", s.Creator),
                new XElement("ProofControls", s.StdProofControl.Values.Select(p => new XElement("ProofControl", p.FilePathName))),
                new XElement("Details", s.GetDetails().Select(Write)))));
        }

        /// <summary>
        /// The detail as StandardDetail.SetXml reads it.
        /// </summary>
        private static XElement Write(StandardDetail detail)
        {
            // Also the form compared on import, so only these fields decide whether an imported
            // detail equals the installed one.
            return new XElement("StandardDetail",
                new XElement("ID", detail.ID),
                new XElement("Version", detail.Version),
                new XElement("InstallationVersion", detail.InstallationVersion),
                new XElement("AccountName", detail.AccountName),
                new XElement("Creator", detail.Creator),
                new XElement("ActivationStatus", detail.ActivationStatus),
                new XElement("MX", detail.MX),
                new XElement("ICC", detail.ICC),
                new XElement("MXNProfile", detail.MXNProfile),
                new XElement("MXN", detail.MXN),
                new XElement("ProofStyle", detail.ProofStyle),
                new XElement("DefaultCaliContainerID", detail.DefaultCaliContainerID));
        }

        protected override void ReadEntity(XElement entity)
        {
            Standards.Clear();
            ResourceXml = null;
            foreach (XElement element in entity.Elements("Standard"))
            {
                // The explicit XElement-to-Guid casts throw ArgumentNullException on a missing
                // element and FormatException on bad text, while the string casts give null; the
                // base class's Read catches both exceptions as an invalid package.
                Standard standard = new Standard
                {
                    ID = (Guid)element.Element("ID"),
                    Name = (string)element.Element("Name"),
                    InstallationVersion = (string)element.Element("InstallationVersion"),
                    AccountName = (string)element.Element("AccountName"),
                    Creator = (Guid)element.Element("Creator"),
                };
                // A missing ProofControls or Details element throws NullReferenceException, which
                // Read also catches. Controls are keyed by path, so a path listed twice yields one
                // entry.
                foreach (XElement proofControl in element.Element("ProofControls").Elements("ProofControl"))
                {
                    standard.StdProofControl[proofControl.Value] = new StandardProofControl { FilePathName = proofControl.Value };
                }

                foreach (XElement detailElement in element.Element("Details").Elements("StandardDetail"))
                {
                    // SetXml reads an XmlDocument element, so each detail's XElement is reparsed
                    // into a document of its own.
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(detailElement.ToString());
                    StandardDetail detail = new StandardDetail();
                    detail.SetXml(doc.DocumentElement);
                    standard.UpdateDetail(_engine.Pools.CaliContainers, detail);
                    if (ResourceXml == null)
                    {
                        ResourceXml = doc;
                    }
                }

                Standards.Add(standard);
            }
        }

        protected override IEnumerable<string> GetFiles()
        {
            return Standards.SelectMany(s => s.GetDetails()).SelectMany(FileLoadService.GetFileReferences);
        }

        protected override IEnumerable<IQuarorioImportCompareResult> Compare()
        {
            return Standards.Select(s => CompareDetails(s.GetDetails().Select(d =>
            {
                StandardDetail installed = _engine.Pools.StdPool.GetDetail(d.ID);
                return CompareWith(Write(d), installed == null ? null : Write(installed), d.CaliContainerIDs, id => _engine.Pools.CaliContainers.Get(id) != null);
            })));
        }

        protected override string Save()
        {
            // Find stops at the first standard the pool refuses, so standards before it stay saved
            // and those after it are never tried.
            Standard notSaved = Standards.Find(s => !_engine.Pools.StdPool.UpdateStandardPool(s));
            return notSaved == null ? string.Empty : string.Format(Resources.ExportImport_NotSaved, notSaved.Name);
        }
    }
}
