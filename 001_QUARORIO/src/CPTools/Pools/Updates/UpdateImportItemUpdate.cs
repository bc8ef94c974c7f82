/*
 * Re-evaluates dialog items that already point at an exported file, with one overload per entity
 * kind. Each overload runs a trial Import of the item's first referenced file and passes the
 * result to SetErrorMessage. If the item then has no error message, UpdateType becomes Reinstall
 * or InstallNew, depending on whether the given entity's ID is already in the matching pool;
 * otherwise UpdateType is left as it was. Finally the item goes to the entity update item pool.
 * The calibration set, standard and spot overloads first pass the entity ids of every pending item
 * not marked CannotBeImported as pending import keys; the media overload passes none.
 */
using QUARORIO.CP;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.Standard;
using QUARORIO.CP.SpotColors;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.ExportImport;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.ExportImport;
using QUARORIO.CPTypes.Interfaces.FileLoadService;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.System;
using QUARORIO.Localized.Resources.Properties;
using System;
using System.Collections.Generic;

namespace CPTools.Pools.Updates
{
    public class UpdateImportItemUpdate : UpdateImportBase
    {
        public UpdateImportItemUpdate(IFileLoadServiceEnv fileLoadServiceFileEnv)
            : base(fileLoadServiceFileEnv) { }

        /// <summary>
        /// Reinstall versus InstallNew is decided by the ID of the container passed in, not by
        /// item.EntityId. The item needs at least one referenced file, because ReferencedFiles[0]
        /// is read directly. Pending keys are filtered by UpdateType rather than by Source, as the
        /// import builders do, so items from any source count unless they are marked
        /// CannotBeImported.
        /// </summary>
        public void SetImportUpdateType(QUARORIO.CP.CaliContainers.CaliContainer notDownloadedContainer, SelectUpdatesDialogItem item, List<SelectUpdatesDialogItem> allPendingImports)
        {
            String message = String.Empty;
            IExportImportCaliSets calibrationSetToImport = _env.ExportImportEngine.CreateExportImportCaliSets();
            List<Guid> alreadyPendingUpdateIds = new List<Guid>();
            foreach (SelectUpdatesDialogItem currentPendingUpdate in allPendingImports)
            {
                if (currentPendingUpdate.UpdateType != EntityUpdateType.CannotBeImported)
                {
                    alreadyPendingUpdateIds.Add(currentPendingUpdate.EntityId);
                }
            }
            calibrationSetToImport.SetPendingImportKeys(alreadyPendingUpdateIds);

            message = Import(calibrationSetToImport, item.ReferencedFiles[0], _env.ExportImportEngine.CP05Version, item);
            SetErrorMessage(calibrationSetToImport, item, message);
            if (String.IsNullOrEmpty(item.ErrorMessage))
            {
                if (_env.CaliPool.Get(notDownloadedContainer.ID) != null)
                {
                    item.UpdateType = EntityUpdateType.Reinstall;
                }
                else
                {
                    item.UpdateType = EntityUpdateType.InstallNew;
                }
            }
            // Runs whether or not an error was recorded, so the pool receives the item in either
            // case.
            _env.EntityUpdateItemPool.UpdateEntityUpdateItemPool(item);
        }

        /// <summary>
        /// Media imports are given no pending keys before Import, and the paper pool check uses
        /// paperType.ID.
        /// </summary>
        public void SetImportUpdateType(PaperTypeClass paperType, SelectUpdatesDialogItem item, List<SelectUpdatesDialogItem> allPendingImports)
        {
            String message = String.Empty;
            IExportImportMedia mediaToImport = _env.ExportImportEngine.CreateExportImportMedia();
            message = Import(mediaToImport, item.ReferencedFiles[0], _env.ExportImportEngine.CP05Version, item);
            SetErrorMessage(mediaToImport, item, message);
            if (String.IsNullOrEmpty(item.ErrorMessage))
            {
                if (_env.PaperPool.GetPaperType(paperType.ID) != null)
                {
                    item.UpdateType = EntityUpdateType.Reinstall;
                }
                else
                {
                    item.UpdateType = EntityUpdateType.InstallNew;
                }
            }
            _env.EntityUpdateItemPool.UpdateEntityUpdateItemPool(item);
        }

        /// <summary>
        /// Same steps as the calibration set overload, but it checks the standard pool's detail
        /// lookup with the ID of the detail passed in.
        /// </summary>
        public void SetImportUpdateType(StandardDetail notDownloadedDetail, SelectUpdatesDialogItem item, List<SelectUpdatesDialogItem> allPendingImports)
        {
            String message = String.Empty;
            IExportImportStandard standardToImport = _env.ExportImportEngine.CreateExportImportStandard();
            List<Guid> alreadyPendingUpdateIds = new List<Guid>();
            foreach (SelectUpdatesDialogItem currentPendingUpdate in allPendingImports)
            {
                if (currentPendingUpdate.UpdateType != EntityUpdateType.CannotBeImported)
                {
                    alreadyPendingUpdateIds.Add(currentPendingUpdate.EntityId);
                }
            }
            standardToImport.SetPendingImportKeys(alreadyPendingUpdateIds);

            message = Import(standardToImport, item.ReferencedFiles[0], _env.ExportImportEngine.CP05Version, item);
            SetErrorMessage(standardToImport, item, message);
            if (String.IsNullOrEmpty(item.ErrorMessage))
            {
                if (_env.StdPool.GetDetail(notDownloadedDetail.ID) != null)
                {
                    item.UpdateType = EntityUpdateType.Reinstall;
                }
                else
                {
                    item.UpdateType = EntityUpdateType.InstallNew;
                }
            }
            _env.EntityUpdateItemPool.UpdateEntityUpdateItemPool(item);
        }

        /// <summary>
        /// Same steps as the calibration set overload, but it checks the spot color pool's detail
        /// lookup with the ID of the detail passed in.
        /// </summary>
        public void SetImportUpdateType(SpotColorDetail notDownloadedDetail, SelectUpdatesDialogItem item, List<SelectUpdatesDialogItem> allPendingImports)
        {
            String message = String.Empty;
            IExportImportSpot spotToImport = _env.ExportImportEngine.CreateExportImportSpot();
            List<Guid> alreadyPendingUpdateIds = new List<Guid>();
            foreach (SelectUpdatesDialogItem currentPendingUpdate in allPendingImports)
            {
                if (currentPendingUpdate.UpdateType != EntityUpdateType.CannotBeImported)
                {
                    alreadyPendingUpdateIds.Add(currentPendingUpdate.EntityId);
                }
            }
            spotToImport.SetPendingImportKeys(alreadyPendingUpdateIds);

            message = Import(spotToImport, item.ReferencedFiles[0], _env.ExportImportEngine.CP05Version, item);
            SetErrorMessage(spotToImport, item, message);

            if (String.IsNullOrEmpty(item.ErrorMessage))
            {
                if (_env.SpotPool.GetDetail(notDownloadedDetail.ID) != null)
                {
                    item.UpdateType = EntityUpdateType.Reinstall;
                }
                else
                {
                    item.UpdateType = EntityUpdateType.InstallNew;
                }
            }
            _env.EntityUpdateItemPool.UpdateEntityUpdateItemPool(item);
        }
    }
}
