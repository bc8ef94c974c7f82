/*
 * Builds entity objects from exported update files and collects the printer and paper types a
 * calibration set depends on. Extract picks an export/import task by entity type, runs it through
 * the base Import, and returns the object the task produced. GetReferenceDependencies looks each
 * calibration set and paper type up in its pool first. When one is absent, it extracts it from the
 * matching pending update item; printer types must already be in their pool. A null result means
 * some dependency could not be resolved.
 */
namespace CPTools.Pools.Updates
{
    using System;
    using System.Collections.Generic;
    using QUARORIO.CP.CaliContainers;
    using QUARORIO.CP.SpotColors;
    using QUARORIO.CP.Standard;
    using QUARORIO.CPTypes;
    using QUARORIO.CPTypes.FileLoadService;
    using QUARORIO.CPTypes.Interfaces.ExportImport;
    using QUARORIO.CPTypes.Interfaces.FileLoadService;
    using QUARORIO.CPTypes.PaperSettings;
    using QUARORIO.CPTypes.Printer;

    public class UpdateImportExtract : UpdateImportBase
    {
        public UpdateImportExtract(IFileLoadServiceEnv fileLoadServiceFileEnv) : base(fileLoadServiceFileEnv)
        {
        }

        /// <summary>
        /// The result lists each calibration set followed by its printer and paper types, so a type
        /// shared by two sets appears twice. A single unresolved set or dependency makes the whole
        /// call return null, and everything collected so far is discarded.
        /// </summary>
        public List<IEntity> GetReferenceDependencies(List<Guid> calies, List<SelectUpdatesDialogItem> allPendingImports)
        {
            List<IEntity> result = new List<IEntity>();

            foreach (Guid caliId in calies)
            {
                CaliContainer cali = _env.CaliPool.Get(caliId);

                if (cali == null)
                {
                    //it's corresponding value may be in cali pool or not (meaning the cali it will be imported too - pending imports)
                    //in pending imports when we reference to cali it's id is added
                    foreach (SelectUpdatesDialogItem i in allPendingImports)
                    {
                        if (i.EntityId == caliId)
                        {
                            // Only the pending item's first referenced file is read; the base
                            // Import caches its extracted folder on that item.
                            cali = Extract(i.ReferencedFiles[0], EntityType.CalibrationSet, i) as CaliContainer;
                            break;
                        }
                    }
                }

                if (cali == null)
                {
                    return null;
                }

                List<IEntity> temp = this.GetReferenceDependencies(cali, allPendingImports);
                if (temp == null)
                {
                    return null;
                }

                result.Add(cali);
                result.AddRange(temp);
            }

            return result;
        }

        public List<IEntity> GetReferenceDependencies(CaliContainer cali, List<SelectUpdatesDialogItem> allPendingImports)
        {
            List<IEntity> result = new List<IEntity>();

            // Printer types are not searched among pending imports, so a missing one fails the
            // whole lookup.
            foreach (Guid id in cali.GetSupportedPrinterTypes())
            {
                PrinterTypeSettings type = _env.PrinterTypePool.GetTypeSettingsForPrinter(id);

                if (type == null)
                {
                    return null;
                }

                result.Add(type);
            }

            foreach (Guid id in cali.GetSupportedPaperTypes())
            {
                PaperTypeClass type = _env.PaperPool.GetPaperType(id);

                if (type == null)
                {
                    //it's corresponding value may be in paper pool or not (meaning the paper type it will be imported too - pending imports)
                    //in pending imports when we reference to paper it's id is added

                    foreach (SelectUpdatesDialogItem i in allPendingImports)
                    {
                        if (i.EntityId == id)
                        {
                            type = Extract(i.ReferencedFiles[0], EntityType.Media, i) as PaperTypeClass;
                            break;
                        }
                    }
                }

                if (type == null)
                {
                    return null;
                }

                result.Add(type);
            }

            return result;
        }


        /// <summary>
        /// Returns null for types other than the four handled here, and also when the task produced
        /// no object.
        /// </summary>
        public IEntity Extract(string path, EntityType t, SelectUpdatesDialogItem item)
        {
            switch (t)
            {
                case EntityType.StandardDetail:
                    return ExtractStandardDetailObject(path, item);
                case EntityType.SpotColorDetail:
                    return ExtractSpotColorDetailObject(path, item);
                case EntityType.CalibrationSet:
                    return ExtractCaliObject(path, item);
                case EntityType.Media:
                    return ExtractPaperObject(path, item);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unlike the other extractors, this one copies the import error onto item.ErrorMessage, so
        /// an empty result clears an older message. The detail is built from the root of the task's
        /// resource XML and linked to the first imported standard.
        /// </summary>
        private StandardDetail ExtractStandardDetailObject(string exportedStandardDetail, SelectUpdatesDialogItem item)
        {
            StandardDetail result = null;

            IExportImportStandard exportImportStandard = _env.ExportImportEngine.CreateExportImportStandard();
            string error = Import(exportImportStandard, exportedStandardDetail, _env.ExportImportEngine.CP05Version, item);
            item.ErrorMessage = error;
            if (exportImportStandard.Standards.Count > 0)
            {
                result = new StandardDetail();
                result.SetXml(exportImportStandard.ResourceXml.DocumentElement);
                result.ParentStandard = exportImportStandard.Standards[0];
            }
            return result;
        }

        private SpotColorDetail ExtractSpotColorDetailObject(string exportedSpotDetail, SelectUpdatesDialogItem item)
        {
            SpotColorDetail result = null;

            IExportImportSpot exportImportSpot = _env.ExportImportEngine.CreateExportImportSpot();
            Import(exportImportSpot, exportedSpotDetail, _env.ExportImportEngine.CP05Version, item);
            if (exportImportSpot.SpotColors.Count > 0)
            {
                // Takes the first detail of the first imported spot color; the text returned by
                // Import is not stored here.
                result = exportImportSpot.SpotColors[0].GetFirstDetail();
            }

            return result;
        }

        private CaliContainer ExtractCaliObject(string exportedCali, SelectUpdatesDialogItem item)
        {
            IExportImportCaliSets exportImportCali = _env.ExportImportEngine.CreateExportImportCaliSets();
            Import(exportImportCali, exportedCali, _env.ExportImportEngine.CP05Version, item);

            // Returns whatever container the task holds after the import, which may be null.
            return exportImportCali.CaliContainer;
        }

        private PaperTypeClass ExtractPaperObject(string exportedMedia, SelectUpdatesDialogItem item)
        {
            IExportImportMedia exportImportMedia = _env.ExportImportEngine.CreateExportImportMedia();
            Import(exportImportMedia, exportedMedia, _env.ExportImportEngine.CP05Version, item);
            return exportImportMedia.Media;
        }
    }
}
