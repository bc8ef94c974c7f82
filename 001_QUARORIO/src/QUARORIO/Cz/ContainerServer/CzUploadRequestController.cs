/*
 * Asks the container server for its container tickets, then decides which of the user's selected
 * local containers really need uploading. Preprocessing sends only the upload credentials.
 * Postprocessing compares each entry of UploadSelection with the returned tickets by id, checksum
 * and version. The outcome goes to System in one of three ways: the list of containers to upload,
 * a "sync with server needed" error, or a "content same as on server" error.
 */
using System;
using System.Collections.Generic;
using QUARORIO.Cz.ContainerServer.Tasks;
using QUARORIO.Cz.Network.Data.Container;
using QUARORIO.Cz.Network.Data;
using QUARORIO.CPTypes.CoZone.DTO;

namespace QUARORIO.Cz.ContainerServer
{
    public class CzUploadRequestController : ContainerServerControllerBase
    {
        /// <summary>
        /// The request carries no container list, only the credentials, so the server answers with
        /// all tickets visible to that user.
        /// </summary>
        protected override bool Preprocessing(QUARORIO.Cz.ContainerServer.Tasks.ContainerServerTask czDispatcherTask)
        {
            try
            {
                CzUploadRequestTask task = (CzUploadRequestTask)czDispatcherTask;

                CpContainerUploadContainerRequest dataObject = new CpContainerUploadContainerRequest();
                dataObject.UploadUsername = task.UploadUserName;
                dataObject.UploadPassword = task.UploadPassword;
                
                Trace(global::BasicTools.Logging.TraceLevels.TraceDetail, "User requested server containers.");
                _dataObject = dataObject;
            }
            catch (Exception ex)
            {
                HandleUploadPreprocessingUnexpectedException(ex);
                return false;
            }

 	        return base.Preprocessing(czDispatcherTask);
        }

        protected override bool Postprocessing(QUARORIO.Cz.ContainerServer.Tasks.ContainerServerTask czDispatcherTask, QUARORIO.Cz.Network.Data.CzResultData result)
        {
            try
            {
                CzUploadRequestTask task = (CzUploadRequestTask)czDispatcherTask;

                // Any other result type is only traced as an error. base.Postprocessing still runs
                // afterwards.
                if (result is CzTicketsResultData)
                {
                    CzTicketsResultData data = (CzTicketsResultData)result;
                    List<CzContainerTicket> containersFromServer = new List<CzContainerTicket>();

                    foreach (var container in data.Commands)
                    {
                        // A command that is not a CzContainerTicket makes this cast throw. The
                        // catch then calls HandleUploadPostprocessingUnexpectedException and
                        // returns true.
                        containersFromServer.Add((CzContainerTicket)container);
                    }

                    Trace(global::BasicTools.Logging.TraceLevels.TraceDetail, "Recived " + data.Commands.Count.ToString() + " container tickets from container server database.");

                    List<DTOCoZoneContainer> markForUploadContainers = new List<DTOCoZoneContainer>();
                    bool isSyncWithServerNeeded = false;
                    // The loop stops at the first container that needs a sync, and later
                    // selections are not checked. Once the flag is set, the whole selection is
                    // reported as an error, even if some containers were already marked.
                    foreach (DTOCoZoneContainer container in task.UploadSelection)
                    {
                        if (MarkForUpload(container, containersFromServer, out isSyncWithServerNeeded) == true)
                        {
                            markForUploadContainers.Add(container);
                        }

                        if (isSyncWithServerNeeded == true)
                        {
                            break;
                        }
                    }

                    if (isSyncWithServerNeeded == true)
                    {
                        System.OnUploadErrorOccured(Localized.Resources.Properties.Resources.CzUploadContainerController_SyncWithServersNeeded);
                    }
                    else
                    {
                        // An empty UploadSelection also ends here, with the "content same as on
                        // server" message.
                        if (markForUploadContainers.Count > 0)
                        {
                            System.OnUploadMarkForUploadConfirmed(markForUploadContainers);
                        }
                        else
                        {
                            System.OnUploadErrorOccured(Localized.Resources.Properties.Resources.CzUploadContainerController_ContentSameAsOnServer);
                        }
                    }
                }
                else
                {
                    Trace(global::BasicTools.Logging.TraceLevels.TraceError, "Wrong type returned by protocol");
                }
            }
            catch (Exception ex)
            {
                HandleUploadPostprocessingUnexpectedException(ex);
                return true;
            }

            return base.Postprocessing(czDispatcherTask, result);
        }

        /// <summary>
        /// Only the first server ticket whose JobticketId equals the container id decides the
        /// result; a container with no matching ticket is new and returns true. With server version
        /// 3 and a different checksum: local "5" returns true (upload), while local "3" or lower
        /// sets isSyncWithServerNeeded and returns false. A matching non-null checksum returns
        /// false whatever the versions.
        /// </summary>
        private bool MarkForUpload(DTOCoZoneContainer uploadContainer, List<CzContainerTicket> containersFromServer, out bool isSyncWithServerNeeded)
        {
            bool result = true;
            isSyncWithServerNeeded = false;
            foreach (var containerFromServer in containersFromServer)
            {
                if (containerFromServer.JobticketId == uploadContainer.ContainerId)
                {
                    if (containerFromServer.Content != null && containerFromServer.Content.CheckSum == uploadContainer.Checksum)
                    {
                        result = false;
                        break;
                    }
                    else
                    {
                        // Int32.Parse throws on a non-numeric local version, and the outer catch
                        // in Postprocessing handles it.
                        if (containerFromServer.Version < Int32.Parse(uploadContainer.Version))
                        {
                            break;
                        }
                        else
                        {
                            isSyncWithServerNeeded = true;
                            result = false;
                            break;
                        }
                    }
                }
            }

            return result;
        }
    }
}
