/*
 * Fetches container updates (media, calibration sets, standards, spot colors) from a container
 * server, checks the returned tickets, and keeps the local ticket database in step with the
 * download. Preprocessing fills a startup data object with the serial number and product version.
 * Postprocessing loads the stored tickets and rejects the whole batch if any reference cannot be
 * resolved. It then keeps each ticket whose version is newer than the installed entity, either
 * reusing a matching stored ticket or creating a new one. Stored tickets that were not reused are
 * deleted, and the new and reused tickets are written back in one database call. The three ticket
 * lists are shared state, so the order load, match, clean, store matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasicTools.Logging;
using BasicTools.Version;
using QUARORIO.Cz.ContainerServer.Tasks;
using QUARORIO.Cz.Network.Data;
using QUARORIO.Cz.Network.Data.Container;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.SpotColors;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.Localized.Resources.Properties;
using CPTools.Pools.Updates;

namespace QUARORIO.Cz.ContainerServer
{
    /// <summary>
    /// Request step of the container server exchange, built on the Preprocessing and Postprocessing
    /// hooks of ContainerServerControllerBase.
    /// </summary>
    public class CzContainerRequestController : ContainerServerControllerBase
    {
        #region Properties

        /// <summary>
        /// Tickets stored before this download, loaded at the start of Postprocessing. Entries
        /// matched for reuse are moved out of this list, so whatever is left when cleanup runs is
        /// deleted from the database.
        /// </summary>
        private List<DTOCoZoneTicket> _ticketsFromPreviousDownload = new List<DTOCoZoneTicket>();
        /// <summary>
        /// Tickets from this download that had no reusable stored match. They are set to the
        /// Created state and written to the database in StartProcessingTickets.
        /// </summary>
        private List<DTOCoZoneTicket> _newTickets = new List<DTOCoZoneTicket>();
        /// <summary>
        /// Stored tickets matched to a ticket in this download. They are refreshed and written back
        /// together with the new tickets instead of being deleted.
        /// </summary>
        private List<DTOCoZoneTicket> _ticketsFromPreviousDownloadSameAsNew = new List<DTOCoZoneTicket>();

        #endregion

        #region Methods

         public override string ToString()
        {
            return "Request";
        }

        /// <summary>
        /// Builds the startup data before the base Preprocessing runs. If building it throws, the
        /// error is reported and false is returned without calling the base method.
        /// </summary>
        protected override bool Preprocessing(ContainerServerTask czDispatcherTask)
        {
            try
            {
                CpStartupDataObject dataObject = new CpStartupDataObject();

                CpStartupDataObject cpStartupRequestData = dataObject;
                cpStartupRequestData.ColorProofSerialNumber = System.ProductInfo.UintSerNumber.ToString();
                var versionReader = new VersionReader();
                cpStartupRequestData.ColorProofVersion = versionReader.ProductVersionStr;

                // _dataObject is set before base.Preprocessing is called, so the base step runs
                // with this request's serial number and version already in place.
                _dataObject = dataObject;

                Trace(TraceLevels.Important, "ColorProof started downloading of updates from container server.");

            }
            catch (Exception exception)
            {
                HandleDownloadPreprocessingUnexpectedException(exception);
                return false;
            }
            return base.Preprocessing(czDispatcherTask);
        }

        /// <summary>
        /// Reconciles the server's tickets with the stored ones, then deletes leftovers and stores
        /// the result. An exception anywhere is reported, and true is returned without calling the
        /// base Postprocessing.
        /// </summary>
        protected override bool Postprocessing(ContainerServerTask czDispatcherTask, CzResultData result)
        {
            try
            {
                // Must run before ProcessTickets, because FindTicketForReuse searches this list
                // and CleanNotReusedTickets deletes whatever is left in it.
                _ticketsFromPreviousDownload = GetExistingTickets();

                // The task must be a CzContainerRequestTask. Any other type throws
                // InvalidCastException, which the catch below handles.
                CzContainerRequestTask taskDownload = (CzContainerRequestTask)czDispatcherTask;

                if (result is CzTicketsResultData)
                {
                    CzTicketsResultData ticketResult = (CzTicketsResultData)result;

                    // An empty batch reports "no updates" and processes nothing. Cleanup still
                    // runs, so every stored ticket left in _ticketsFromPreviousDownload is
                    // deleted.
                    if (ticketResult.Commands.Count == 0)
                    {
                        System.OnDownloadErrorOccured(Resources.FileLoadServiceCoZone_DownloadNoUpdates);
                    }
                    else if (ValidateContainerTicketsReferences(taskDownload, ticketResult))
                    {
                        ProcessTickets(taskDownload, ticketResult);
                    }
                    else
                    {
                        System.OnDownloadErrorOccured(Resources.FileLoadServiceCoZone_DownloadMissingReference);
                    }
                }
                else
                {
                    Trace(TraceLevels.Error, "Wrong type returned by protocol");
                }

                // Runs on every path that does not throw, including the no-updates,
                // missing-reference and wrong-type branches.
                CleanNotReusedTickets(taskDownload);

                StartProcessingTickets();

            }
            catch (Exception exception)
            {
                HandleDownloadPostprocessingUnexpectedException(exception);
                return true;
            }
            return base.Postprocessing(czDispatcherTask, result);
        }

        /// <summary>
        /// Returns the list the database call assigns through its out parameter. The list created
        /// on the first line is replaced by that assignment.
        /// </summary>
        private List<DTOCoZoneTicket> GetExistingTickets()
        {
            List<DTOCoZoneTicket> coZoneTickets = new List<DTOCoZoneTicket>();
            System.Db.GetCoZoneContainerTickets(out coZoneTickets);
            return coZoneTickets;
        }

        /// <summary>
        /// Stops at the first ticket that fails. Each command is cast to CzContainerTicket, so a
        /// command of another type throws, and Postprocessing catches it.
        /// </summary>
        private bool ValidateContainerTicketsReferences(CzContainerRequestTask requestTask, CzTicketsResultData ticketsResultData)
        {
            bool valid = true;
            foreach (CzCommandTicket ticket in ticketsResultData.Commands)
            {
                CzContainerTicket czContainerTicket = (CzContainerTicket)ticket;
                if (!ValidateContainerTicketReferences(czContainerTicket, requestTask, ticketsResultData.Commands))
                {
                    valid = false;
                    break;
                }
            }

            return valid;
        }

        /// <summary>
        /// Media, Standard and SpotColor tickets need no reference check. CalibrationSet,
        /// StandardDetail and SpotColorDetail tickets are checked. An unknown container type is
        /// logged and fails the whole batch.
        /// </summary>
        private bool ValidateContainerTicketReferences(CzContainerTicket czContainerTicket, CzContainerRequestTask requestTask, ICollection<CzCommandTicket> allDownloadTickets)
        {
            switch (czContainerTicket.ContainerType)
            {
                case "Media":
                    return true;
                case "CalibrationSet":
                    return ValidateCaliSetReferences(czContainerTicket, requestTask, allDownloadTickets);
                case "Standard":
                    return true;
                case "StandardDetail":
                    return ValidateStandardReferences(czContainerTicket, requestTask, allDownloadTickets);
                case "SpotColor":
                    return true;
                case "SpotColorDetail":
                    return ValidateSpotReferences(czContainerTicket, requestTask, allDownloadTickets);
                default:
                    TraceTicketValidationError(czContainerTicket, "unknown reference not found");
                    return false;
            }
        }

        /// <summary>
        /// Each referenced id is looked up in turn: among tickets in this same download, then
        /// installed paper types, then installed calibration sets, then installed spot colors. The
        /// first id found nowhere is logged and returns false. An empty reference list passes.
        /// </summary>
        private bool ValidateSpotReferences(CzContainerTicket czContainerTicket, CzContainerRequestTask requestTask, ICollection<CzCommandTicket> allDownloadTickets)
        {
            bool valid = true;
            foreach (Guid refId in czContainerTicket.ReferencedContainers)
            {
                bool foundReference = false;

                //look in downloaded tickets
                foreach (CzCommandTicket ticket in allDownloadTickets)
                {
                    if (refId == ticket.JobticketId)
                    {
                        foundReference = true;
                        break;
                    }
                }

                //look in installed media
                if (!foundReference)
                {
                    PaperTypeClass mediaTicket = requestTask.Environment.PaperPool.GetPaperType(refId);
                    if (mediaTicket != null)
                    {
                        foundReference = true;
                    }
                }

                //look in installed calisets
                if (!foundReference)
                {
                    CaliContainer cali = requestTask.Environment.CaliPool.Get(refId);
                    if (cali != null)
                    {
                        foundReference = true;
                    }
                }

                //look for installed spots
                if (!foundReference)
                {
                    SpotColor spotColor = requestTask.Environment.SpotPool.GetSpotColor(refId);
                    if (spotColor != null)
                    {
                        foundReference = true;
                    }
                }

                if (!foundReference)
                {
                    TraceTicketValidationError(czContainerTicket, "Spot reference not found");
                    // foundReference is false here, so valid becomes false.
                    valid = foundReference;
                    break;
                }
            }
            return valid;
        }

        /// <summary>
        /// Same search order as ValidateSpotReferences, except the last lookup is the standards
        /// pool instead of the spot color pool.
        /// </summary>
        private bool ValidateStandardReferences(CzContainerTicket czContainerTicket, CzContainerRequestTask requestTask, ICollection<CzCommandTicket> allDownloadTickets)
        {
            bool valid = true;
            foreach (Guid refId in czContainerTicket.ReferencedContainers)
            {
                bool foundReference = false;

                //look in downloaded tickets
                foreach (CzCommandTicket ticket in allDownloadTickets)
                {
                    if (refId == ticket.JobticketId)
                    {
                        foundReference = true;
                        break;
                    }
                }

                //look in installed media
                if (!foundReference)
                {
                    PaperTypeClass mediaTicket = requestTask.Environment.PaperPool.GetPaperType(refId);
                    if (mediaTicket != null)
                    {
                        foundReference = true;
                    }
                }

                //look in installed calisets
                if (!foundReference)
                {
                    CaliContainer cali = requestTask.Environment.CaliPool.Get(refId);
                    if (cali != null)
                    {
                        foundReference = true;
                    }
                }

                //look for installed std
                if (!foundReference)
                {
                    Standard std = requestTask.Environment.StdPool.GetStandard(refId);
                    if (std != null)
                    {
                        foundReference = true;
                    }
                }

                if (!foundReference)
                {
                    TraceTicketValidationError(czContainerTicket, "Standard reference not found");
                    valid = foundReference;
                    break;
                }
            }
            return valid;
        }

        /// <summary>
        /// Calibration set references resolve only against tickets in this download or installed
        /// paper types. An installed calibration set or standard does not satisfy them.
        /// </summary>
        private bool ValidateCaliSetReferences(CzContainerTicket czContainerTicket, CzContainerRequestTask requestTask, ICollection<CzCommandTicket> allDownloadTickets)
        {
            bool valid = true;
            foreach (Guid refId in czContainerTicket.ReferencedContainers)
            {
                bool foundReference = false;

                //look in downloaded tickets
                foreach (CzCommandTicket ticket in allDownloadTickets)
                {
                    if (refId == ticket.JobticketId)
                    {
                        foundReference = true;
                        break;
                    }
                }

                //look in installed media
                if (!foundReference)
                {
                    PaperTypeClass mediaTicket = requestTask.Environment.PaperPool.GetPaperType(refId);
                    if (mediaTicket != null)
                    {
                        foundReference = true;
                    }
                }

                if (!foundReference)
                {
                    TraceTicketValidationError(czContainerTicket, "CaliSet reference not found");
                    valid = foundReference;
                    break;
                }
            }
            return valid;
        }

        /// <summary>
        /// Checks each ticket's version and processes those that pass, reporting progress after
        /// every ticket. Only StandardDetail and SpotColorDetail tickets are counted as updates to
        /// install.
        /// </summary>
        private void ProcessTickets(CzContainerRequestTask requestTask, CzTicketsResultData ticketsResultData)
        {
            int count = 0;
            double currentProcessedItems = 0;
            foreach (CzCommandTicket ticket in ticketsResultData.Commands)
            {
                CzContainerTicket czContainerTicket = (CzContainerTicket)ticket;
                if (ValidateContainerTicketVersion(czContainerTicket, requestTask))
                {
                    Trace(TraceLevels.Important, "Ticket Valid: " + czContainerTicket.Name);
                    // Media, CalibrationSet, Standard and SpotColor tickets are still processed
                    // but not counted. A batch holding only those reports "no updates" even though
                    // their tickets are stored.
                    if (czContainerTicket.ContainerType == "StandardDetail" ||
                       czContainerTicket.ContainerType == "SpotColorDetail")
                    {
                        count++;
                    }
                    ProcessValidTicket(requestTask, czContainerTicket, ticketsResultData.Commands);
                }
                currentProcessedItems++;
                // Progress counts every ticket, rejected ones included. With 3 tickets, after the
                // second it is 2 / 3 * 100 = 66.67, which the int cast truncates to 66; the last
                // ticket gives 100. Commands.Count is nonzero because Postprocessing handles the
                // empty case first.
                double totalProcessedItems = currentProcessedItems / ticketsResultData.Commands.Count * 100;
                System.OnTicketValidationProgressChanged((int)totalProcessedItems);
            }
            if (count == 0)
            {
                System.OnDownloadErrorOccured(Resources.FileLoadServiceCoZone_DownloadNoUpdates);
            }
            Trace(TraceLevels.Important, ticketsResultData.Commands.Count + " updates recived from container server, " + count + " needs to be installed.");
        }

        /// <summary>
        /// Returns true when the ticket should be installed. Types not listed pass, but such
        /// tickets have already failed the reference check.
        /// </summary>
        private bool ValidateContainerTicketVersion(CzContainerTicket czContainerTicket, CzContainerRequestTask requestTask)
        {
            // A ticket without content is rejected before the type dispatch, because
            // CreateNewTicket reads Content.CheckSum, FileName and TotalSize.
            if (czContainerTicket.Content == null)
            {
                TraceTicketValidationError(czContainerTicket, "Ticket content empty");
                return false;
            }

            switch (czContainerTicket.ContainerType)
            {
                case "Media":
                    return ValidateMedia(czContainerTicket, requestTask);
                case "CalibrationSet":
                    return ValidateCaliSet(czContainerTicket, requestTask);
                case "StandardDetail":
                    return ValidateStandard(czContainerTicket, requestTask);
                case "Standard":
                    return ValidateStandard(czContainerTicket, requestTask);
                case "SpotColorDetail":
                    return ValidateSpot(czContainerTicket, requestTask);
                case "SpotColor":
                    return ValidateSpot(czContainerTicket, requestTask);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Looks for an installed spot color with the ticket's id, then for an installed spot color
        /// detail. If neither exists the ticket is new and valid. Otherwise it is accepted only if
        /// its version is strictly greater: a local "3" rejects version 3 and accepts version 4.
        /// </summary>
        private bool ValidateSpot(CzContainerTicket czContainerTicket, CzContainerRequestTask requestTask)
        {
            bool valid = true;
            SpotColor spot = requestTask.Environment.SpotPool.GetSpotColor(czContainerTicket.JobticketId);
            if (spot == null)
            {
                SpotColorDetail spotDetail = requestTask.Environment.SpotPool.GetDetail(czContainerTicket.JobticketId);
                if (spotDetail != null)
                {
                    // Int32.Parse throws on a non-numeric installed version. The exception stops
                    // ProcessTickets and is caught in Postprocessing, which then skips cleanup and
                    // storing.
                    int localVersion = Int32.Parse(spotDetail.InstallationVersion);
                    if (localVersion >= czContainerTicket.Version)
                    {
                        TraceTicketValidationError(czContainerTicket, "SpotColorDetail: local version is newer or same");
                        valid = false;
                    }
                }
            }
            else
            {
                int localVersion = Int32.Parse(spot.InstallationVersion);
                if (localVersion >= czContainerTicket.Version)
                {
                    TraceTicketValidationError(czContainerTicket, "SpotColor: local version is newer or same");
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// Same rule as ValidateSpot, using the standards pool: an installed standard is checked
        /// first, then an installed standard detail, and a ticket with neither is valid.
        /// </summary>
        private bool ValidateStandard(CzContainerTicket czContainerTicket, CzContainerRequestTask requestTask)
        {
            bool valid = true;
            Standard std = requestTask.Environment.StdPool.GetStandard(czContainerTicket.JobticketId);
            if (std == null)
            {
                StandardDetail stdDetail = requestTask.Environment.StdPool.GetDetail(czContainerTicket.JobticketId);
                if (stdDetail != null)
                {
                    int localVersion = Int32.Parse(stdDetail.InstallationVersion);
                    if (localVersion >= czContainerTicket.Version)
                    {
                        TraceTicketValidationError(czContainerTicket, "StandardDetail: local version is newer or same1");
                        valid = false;
                    }
                }
            }
            else
            {
                int localVersion = Int32.Parse(std.InstallationVersion);
                if (localVersion >= czContainerTicket.Version)
                {
                    TraceTicketValidationError(czContainerTicket, "standard: local version is newer or same");
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// Only installed calibration sets are compared. A set that is not installed yet is valid,
        /// and an installed one needs a strictly higher ticket version.
        /// </summary>
        private bool ValidateCaliSet(CzContainerTicket czContainerTicket, CzContainerRequestTask requestTask)
        {
            bool valid = true;
            CaliContainer cali = requestTask.Environment.CaliPool.Get(czContainerTicket.JobticketId);
            if (cali != null)
            {
                int localVersion = Int32.Parse(cali.InstallationVersion);
                if (localVersion >= czContainerTicket.Version)
                {
                    TraceTicketValidationError(czContainerTicket, "CaliContainer: local version is newer or same1");
                    valid = false;
                }
            }

            return valid;
        }

        /// <summary>
        /// Only installed paper types are compared. A medium that is not installed is valid, and an
        /// installed one needs a strictly higher ticket version.
        /// </summary>
        private bool ValidateMedia(CzContainerTicket czContainerTicket, CzContainerRequestTask requestTask)
        {
            bool valid = true;
            PaperTypeClass mediaTicket = requestTask.Environment.PaperPool.GetPaperType(czContainerTicket.JobticketId);
            if (mediaTicket != null)
            {
                int localVersion = Int32.Parse(mediaTicket.InstallationVersion);
                if (localVersion >= czContainerTicket.Version)
                {
                    TraceTicketValidationError(czContainerTicket, "PaperTypeClass: local version is newer or same");
                    valid = false;
                }
            }

            return valid;
        }


        /// <summary>
        /// Logs at warning level as "ContainerType Name: text". Only the trace reports the reason
        /// for a rejection.
        /// </summary>
        private void TraceTicketValidationError(CzContainerTicket ticket, string text)
        {
            Trace(TraceLevels.Warning, ticket.ContainerType + " " + ticket.Name + ": " + text);
        }

        /// <summary>
        /// Builds the DTO first, so a stored ticket can be matched by its id and version string. A
        /// match is refreshed and kept; otherwise the fresh DTO is initialised and queued as new.
        /// </summary>
        private void ProcessValidTicket(CzContainerRequestTask requestTask, CzContainerTicket czContainerTicket, ICollection<CzCommandTicket> commands)
        {
            DTOCoZoneContainerTicket dtoContainerTicket = CreateNewTicket(czContainerTicket, commands);

            DTOCoZoneTicket sameDownloadedContent = FindTicketForReuse(dtoContainerTicket);
           
            if (sameDownloadedContent != null)
            {
                UpdateTicketForReuse(requestTask, sameDownloadedContent);
                MoveFoundTicketInReuseList(sameDownloadedContent);
                
            }
            else
            {
                InitTicket(requestTask, dtoContainerTicket);
                _newTickets.Add(dtoContainerTicket);
            }
        }

        /// <summary>
        /// Copies the server ticket into a database DTO. The version int becomes a string, and
        /// ContentFileId reuses JobticketId, so the content file and the ticket are removed by the
        /// same id. ReferencedContainers holds the transitive references found within this
        /// download.
        /// </summary>
        private static DTOCoZoneContainerTicket CreateNewTicket(CzContainerTicket czContainerTicket, ICollection<CzCommandTicket> commands)
        {
            List<Guid> allReferences = new List<Guid>();
            LookForReferences(allReferences, czContainerTicket.ReferencedContainers, commands);

            DTOCoZoneContainerTicket dtoContainerTicket = new DTOCoZoneContainerTicket();
            dtoContainerTicket.Version = czContainerTicket.Version.ToString();
            dtoContainerTicket.ID = czContainerTicket.JobticketId;
            dtoContainerTicket.ContentChecksum = czContainerTicket.Content.CheckSum;
            dtoContainerTicket.ContentFileId = czContainerTicket.JobticketId;
            dtoContainerTicket.ContentFilePath = czContainerTicket.Content.FileName;
            dtoContainerTicket.ContentTotalSize = czContainerTicket.Content.TotalSize;
            dtoContainerTicket.Name = czContainerTicket.Name;
            // Owner is copied into a new array, so later changes to the server ticket's collection
            // do not show in the DTO.
            dtoContainerTicket.Owner = czContainerTicket.Owner.ToArray();
            dtoContainerTicket.ReferencedContainers = allReferences.ToArray();
            dtoContainerTicket.AccountName = czContainerTicket.AccountName;
            dtoContainerTicket.ContainerType = czContainerTicket.ContainerType;
            return dtoContainerTicket;
        }

        /// <summary>
        /// Depth-first walk. Each id is added once, and if a ticket in the batch has that id, its
        /// own references are followed too. Ids with no ticket in the batch are added but not
        /// expanded.
        /// </summary>
        private static void LookForReferences(List<Guid> allReferences, ICollection<Guid> references, ICollection<CzCommandTicket> commands)
        {
            foreach (Guid reference in references)
            {
                //avoid cycle references
                if (!allReferences.Contains(reference))
                {
                    allReferences.Add(reference);
                    foreach (CzCommandTicket ticket in commands)
                    {
                        if(ticket.JobticketId == reference)
                        {
                            LookForReferences(allReferences, ((CzContainerTicket)ticket).ReferencedContainers, commands);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first stored ticket matching IsSameContentAndDownloaded, or null when none
        /// qualifies.
        /// </summary>
        private DTOCoZoneTicket FindTicketForReuse(DTOCoZoneContainerTicket dtoContainerTicket)
        {
            DTOCoZoneTicket sameDownloadedContent = _ticketsFromPreviousDownload.FirstOrDefault(data =>
            {
                if (IsSameContentAndDownloaded(dtoContainerTicket, data))
                    return true;
                return false;
            });
            return sameDownloadedContent;
        }

        /// <summary>
        /// A stored ticket is reused only if its ID and version string equal the new ticket's and
        /// its state is ErrorEntityCreation, Downloaded or ErrorUserPermission. Stored tickets in
        /// other states stay in the leftover list and are deleted, and the new ticket replaces them
        /// as Created. The casts assume every stored ticket is a container ticket.
        /// </summary>
        private static bool IsSameContentAndDownloaded(DTOCoZoneContainerTicket dtoContainerTicket, DTOCoZoneTicket data)
        {
            return
                data.ID == dtoContainerTicket.ID &&
                ((DTOCoZoneContainerTicket)data).Version == dtoContainerTicket.Version &&
                (
                    (((DTOCoZoneContainerTicket)data).State == JobTicketState.ErrorEntityCreation) ||
                    (((DTOCoZoneContainerTicket)data).State == JobTicketState.Downloaded) ||
                    (((DTOCoZoneContainerTicket)data).State == JobTicketState.ErrorUserPermission)
                );
        }

        /// <summary>
        /// Stamps the reused ticket with the current time and this download's id. If its dialog
        /// item is still in the pool, dependencies are recomputed and the state is set from the
        /// item's error message. Otherwise the ticket is reset like a new one.
        /// </summary>
        private void UpdateTicketForReuse(CzContainerRequestTask requestTask, DTOCoZoneTicket sameDownloadedContent)
        {
            DTOCoZoneContainerTicket dtoContainerTicket = (DTOCoZoneContainerTicket)sameDownloadedContent;
            dtoContainerTicket.Created = DateTime.Now;

            dtoContainerTicket.DownloadId = requestTask.DownloadId;

            SelectUpdatesDialogItem selectUpdatesItem = requestTask.Environment.EntityUpdateItemPool.GetEntityUpdateItem(dtoContainerTicket.SelectUpdateDialogItem);

            if (selectUpdatesItem == null)
            {
                // if we don't have it in the pool try to init it in case it has changed 
                InitTicket(requestTask, dtoContainerTicket);
            }
            else
            {
                UpdateValidationForUpdateItem(selectUpdatesItem, requestTask);
                // An empty error message means Downloaded; any message means ErrorUserPermission.
                dtoContainerTicket.State = (string.IsNullOrEmpty(selectUpdatesItem.ErrorMessage) ? JobTicketState.Downloaded : JobTicketState.ErrorUserPermission);
            }
        }

        /// <summary>
        /// Recomputes the item's dependent properties against every item currently in the pool,
        /// then writes the item back to the pool.
        /// </summary>
        private void UpdateValidationForUpdateItem(SelectUpdatesDialogItem selectUpdatesItem, CzContainerRequestTask requestTask)
        {
            List<SelectUpdatesDialogItem> entityUpdateItems = requestTask.Environment.EntityUpdateItemPool.GetAllEntityUpdateItems();
            UpdateValidation updateValidation = new UpdateValidation(requestTask.Environment);
            updateValidation.FillDependablePropertiesForContainerServerSource(selectUpdatesItem, entityUpdateItems);
            requestTask.Environment.EntityUpdateItemPool.UpdateEntityUpdateItemPool(selectUpdatesItem);
        }

        /// <summary>
        /// Moving the ticket out of the leftover list keeps CleanNotReusedTickets from deleting it,
        /// and adding it to the reuse list makes StartProcessingTickets write it back.
        /// </summary>
        private void MoveFoundTicketInReuseList(DTOCoZoneTicket sameDownloadedContent)
        {
            _ticketsFromPreviousDownload.Remove(sameDownloadedContent);
            _ticketsFromPreviousDownloadSameAsNew.Add(sameDownloadedContent);
        }

        /// <summary>
        /// Puts a ticket in the Created state, stamped with the current time and this download's
        /// id. It is used for brand-new tickets and for reused tickets whose dialog item is gone.
        /// </summary>
        private static void InitTicket(CzContainerRequestTask requestTask, DTOCoZoneContainerTicket dtoContainerTicket)
        {
            dtoContainerTicket.Created = DateTime.Now;
            dtoContainerTicket.State = JobTicketState.Created;
            dtoContainerTicket.DownloadId = requestTask.DownloadId;
        }

        /// <summary>
        /// Each stored ticket not matched in this download is removed, together with its dialog
        /// item and content file.
        /// </summary>
        private void CleanNotReusedTickets(CzContainerRequestTask requestTask)
        {
            foreach (DTOCoZoneTicket validatedTicket in _ticketsFromPreviousDownload)
            {
                CleanupTicketData((DTOCoZoneContainerTicket)validatedTicket, requestTask);
            }
        }

        /// <summary>
        /// Removes the dialog item if the pool still has it, then the content file row (keyed by
        /// ContentFileId) and the ticket row (keyed by ID).
        /// </summary>
        private void CleanupTicketData(DTOCoZoneContainerTicket containerTicket, CzContainerRequestTask requestTask)
        {
            SelectUpdatesDialogItem updateItem = requestTask.Environment.EntityUpdateItemPool.GetEntityUpdateItem(containerTicket.SelectUpdateDialogItem);
            if (updateItem != null)
            {
                requestTask.Environment.EntityUpdateItemPool.RemoveEntityUpdateItem(updateItem);
            }
            System.Db.RemoveCoZoneFile(containerTicket.ContentFileId);
            System.Db.RemoveCoZoneTicket(containerTicket.ID);
        }

        /// <summary>
        /// Sends new tickets followed by reused ones to the database in a single add-or-update
        /// call.
        /// </summary>
        private void StartProcessingTickets()
        {
            List<DTOCoZoneTicket> sendToDb = new List<DTOCoZoneTicket>();
            sendToDb.AddRange(_newTickets);
            sendToDb.AddRange(_ticketsFromPreviousDownloadSameAsNew);
            System.Db.AddOrUpdateCoZoneTickets(sendToDb);
        }
        #endregion
    }
}
