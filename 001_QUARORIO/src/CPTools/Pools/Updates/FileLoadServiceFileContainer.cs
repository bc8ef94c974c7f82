/*
 * Finds exported entities under a folder and turns them into update items for the select-updates
 * dialog, tied to container job tickets. SearchForUpdates with a ticket first adds the ticket's
 * referenced containers to a list that the search hands to the import installer. It runs the
 * inherited search unless the ticket's reference was not found, then registers the first found
 * item against the ticket. When nothing is found it registers a placeholder item carrying a
 * download-failed message instead. Installing updates through this class is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.FileLoadService;
using QUARORIO.BasicTools;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.Localized.Resources.Properties;

namespace CPTools.Pools.Updates
{
    public class FileLoadServiceFileContainer : FileLoadServiceFileBase<FileLoadServiceFileContainer>, IFileLoadServiceContainer, IFileLoadServiceStrategy
    {
        /// <summary>
        /// Handed to _importInstaller on each search; every ticket-based search appends to it and
        /// nothing here removes entries, so references build up over the life of one instance,
        /// duplicates included.
        /// </summary>
        private List<Guid> _referencedItems = new List<Guid>();

        public FileLoadServiceFileContainer(IFileLoadServiceEnv env)
            : base(env)
        {
        }


        #region IFileLoadServiceStrategy

        /// <summary>
        /// The default source is the hotfolder folder beneath the suite's application data path.
        /// </summary>
        public override String GetDefaultSource()
        {
            return Path.Combine(SoftwareSuiteEnvironment.GetAppDataPathForSuite(), CoZoneConstants.CoZoneHotfolderPath);
        }

        /// <summary>
        /// Accepts every path without checking it.
        /// </summary>
        protected override Boolean IsSourceValid(String sourcePath)
        {
            return true;
        }

        protected override SearchForUpdateResult SearchForUpdatesIntern(String path, EventHandler<DownloadProgressChangedEventArgs> progressHandler)
        {
            SearchForUpdateResult result = new SearchForUpdateResult();
            result.ErrorMessage = String.Empty;
            // Stays NoDataFound unless collection yields at least one file and those files yield
            // at least one item.
            result.ActionResult = ActionResult.NoDataFound;

            // Set before collecting, so the installer works with the references gathered so far.
            _importInstaller.ReferencedItems = _referencedItems;

            List<string> files = _importInstaller.ColllectAllExportedEntities(path);
            
            if (files.Count > 0)
            {
                // Passed by ref together with the file count; its value after the call is not used
                // here.
                float relationProgress = 1;
                List<SelectUpdatesDialogItem> entries = _importInstaller.CreateImportItems(progressHandler, files, ref relationProgress, files.Count);

                if (entries.Count > 0)
                {
                    result.Items.AddRange(entries);
                    result.ActionResult = ActionResult.Succeeded;
                }
            }

            return result;
        }
        #endregion


        /// <summary>
        /// Example: a ticket in state ReferenceNotFound skips the search, so the result has no
        /// items, and a placeholder with the download-failed message is returned as its only item,
        /// with its ErrorMessage copied into the result.
        /// </summary>
        public SearchForUpdateResult SearchForUpdates(String sourcePath, DTOCoZoneContainerTicket ticket)
        {
            if (ticket.ReferencedContainers != null)
            {
                // Added before searching, so the installer sees this ticket's references.
                _referencedItems.AddRange(ticket.ReferencedContainers);
            }

            SearchForUpdateResult result = new SearchForUpdateResult();
            result.ErrorMessage = String.Empty;
            result.ActionResult = ActionResult.NoDataFound;
            if (ticket.State != JobTicketState.ReferenceNotFound)
            {
                // The empty delegate discards progress reports.
                result = SearchForUpdates(sourcePath, delegate(object sender, DownloadProgressChangedEventArgs arg) { });
            }

            // Only the first item is bound to the ticket; any further items are returned
            // unregistered.
            if (result.Items.Count > 0 && result.Items[0] != null)
            {
                SelectUpdatesDialogItem item = result.Items[0];
                RegisterUpdate(item, ticket);
            }
            else
            {
                // Fallback: a placeholder item stands in for the missing data, so the ticket still
                // gets a dialog item.
                SelectUpdatesDialogItem item = CreateUpdate(ticket);

                result.ErrorMessage = item.ErrorMessage;
                result.Items.Add(item);
            }

            return result;
        }


        protected override string InstallUpdatesIntern(List<SelectUpdatesDialogItem> data, EventHandler<DownloadProgressChangedEventArgs> progressHandler)
        {
            throw new NotSupportedException();
        }




        /// <summary>
        /// Builds the placeholder with a fresh id, Unknown state, the current time, the ticket's
        /// version and the localized download-failed message; RegisterUpdate then fills in the
        /// fields taken from the ticket.
        /// </summary>
        private SelectUpdatesDialogItem CreateUpdate(DTOCoZoneContainerTicket ticket)
        {
            SelectUpdatesDialogItem item = new SelectUpdatesDialogItem();
            item.EntityType = GetEntityType(ticket.ContainerType);
            item.Id = Guid.NewGuid();
            item.InstallationState = InstallationState.Unknown;
            item.Date = DateTime.Now;
            item.Version = ticket.Version;
            item.UpdateType = EntityUpdateType.FromOnline;
            item.Source = UpdateDataType.CoZoneHotfolder;
            item.ErrorMessage = Resources.FileLoadServiceFile_DownloadFailed;

            RegisterUpdate(item, ticket);

            return item;
        }

        /// <summary>
        /// Overwrites the item's source, name, account and references from the ticket and links the
        /// two both ways: the item stores the ticket id and the ticket stores the item id, so the
        /// ticket is changed in place. The single-item list is then passed to SyncUpdateEntityPool.
        /// </summary>
        private void RegisterUpdate(SelectUpdatesDialogItem uiItem, DTOCoZoneContainerTicket ticket)
        {
            uiItem.Source = UpdateDataType.CoZoneHotfolder;
            uiItem.EntityName = ticket.Name;
            uiItem.Account = ticket.AccountName;
            // A new list, so the item's references are a copy of the ticket's, and empty when the
            // ticket has none.
            uiItem.ReferencedEntities = new List<Guid>();
            if (ticket.ReferencedContainers != null)
            {
                uiItem.ReferencedEntities.AddRange(ticket.ReferencedContainers);
            }
            uiItem.CoZoneTicketId = ticket.ID;
            ticket.SelectUpdateDialogItem = uiItem.Id;
            List<SelectUpdatesDialogItem> items = new List<SelectUpdatesDialogItem>();
            items.Add(uiItem);
            SyncUpdateEntityPool(items);
        }

        /// <summary>
        /// Exact, case-sensitive match on the ticket's type string; anything else, null included,
        /// maps to Media, so "spotcolor" gives Media, not SpotColor.
        /// </summary>
        private EntityType GetEntityType(string entityTypeContainerServer)
        {
            if (entityTypeContainerServer == "Media")
            {
                return EntityType.Media;
            }

            if (entityTypeContainerServer == "CalibrationSet")
            {
                return EntityType.CalibrationSet;
            }

            if (entityTypeContainerServer == "Standard")
            {
                return EntityType.Standard;
            }

            if (entityTypeContainerServer == "SpotColor")
            {
                return EntityType.SpotColor;
            }

            if (entityTypeContainerServer == "StandardDetail")
            {
                return EntityType.StandardDetail;
            }

            if (entityTypeContainerServer == "SpotColorDetail")
            {
                return EntityType.SpotColorDetail;
            }

            return EntityType.Media;
        }

    }
}
