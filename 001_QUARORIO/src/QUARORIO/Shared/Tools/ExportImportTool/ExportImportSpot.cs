/*
 * Carries spot colours through the package form of ExportImportTask. Export serialises every
 * colour into one SpotColors element and names the files its details refer to. Import rebuilds the
 * colours against the engine's calibration sets, compares each detail with the installed one, and
 * saves the colours through the spot-colour pool. SpotColors is the state these steps share, so
 * ReadEntity must fill it before Compare and Save run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using QUARORIO.CP.SpotColors;
using QUARORIO.CP.SystemImpl;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.Localized.Resources.Properties;

namespace QUARORIO.Shared.Tools.ExportImportTool
{
    /// <summary>
    /// The export/import of spot colours with their details and their spot-colour files. A detail
    /// refers to its calibration set.
    /// </summary>
    public class ExportImportSpot : ExportImportTask, IExportImportSpot
    {
        public ExportImportSpot(ExportImportEngine engine)
            : base(engine)
        {
            SpotColors = new List<SpotColor>();
        }

        public List<SpotColor> SpotColors { get; private set; }

        protected override XElement WriteEntity()
        {
            return new XElement("SpotColors", SpotColors.Select(s => XElement.Parse(s.GetXML(Guid.Empty))));
        }

        protected override void ReadEntity(XElement entity)
        {
            SpotColors.Clear();
            foreach (XElement spot in entity.Elements("SpotColor"))
            {
                SpotColor spotColor = new SpotColor();
                // SetXML returning false becomes a FormatException, which the base class's Read
                // turns into an invalid-package failure, so one bad colour stops the whole import
                // instead of being skipped.
                if (!spotColor.SetXML(spot.ToString(), _engine.Pools.CaliContainers))
                {
                    throw new FormatException();
                }

                SpotColors.Add(spotColor);
            }
        }

        protected override IEnumerable<string> GetFiles()
        {
            return SpotColors.SelectMany(s => s.GetDetails()).SelectMany(FileLoadService.GetFileReferences);
        }

        protected override IEnumerable<IQuarorioImportCompareResult> Compare()
        {
            // Gives one result per colour, holding one result per detail; the colour is importable
            // when any of its details is.
            return SpotColors.Select(s => CompareDetails(s.GetDetails().Select(d =>
            {
                SpotColorDetail installed = _engine.Pools.SpotColorPool.GetDetail(d.ID);
                return CompareWith(Write(d), installed == null ? null : Write(installed), d.CaliContainerIDs, id => _engine.Pools.CaliContainers.Get(id) != null);
            })));
        }

        /// <summary>
        /// The spot colour with only this detail.
        /// </summary>
        private static XElement Write(SpotColorDetail detail)
        {
            return XElement.Parse(detail.ParentSpotColor.GetXML(detail.ID));
        }

        protected override string Save()
        {
            // Find stops at the first colour the pool refuses, so colours before it stay saved and
            // those after it are never tried; the message names only that one.
            SpotColor notSaved = SpotColors.Find(s => !_engine.Pools.SpotColorPool.UpdateSpotColorPool(s));
            return notSaved == null ? string.Empty : string.Format(Resources.ExportImport_NotSaved, notSaved.Name);
        }
    }
}
