/*
 * Turns each container marked in a CzUploadContainerTask into a CpContainer entry of an upload
 * request to the container server, then registers a file-upload job per container once the server
 * has answered. Preprocessing builds the request: each entry gets the task owner as its only
 * owner, the ids of its child graph items as references, and type, file name, checksum and size
 * taken from the local export file. The finished collection, with the task's credentials, goes
 * into _dataObject before base.Preprocessing runs. Postprocessing walks the same MarkedForUpload
 * list and hands each existing local file to System.RegisterUploadTask.
 */
using System;
using QUARORIO.Cz.ContainerServer.Tasks;
using QUARORIO.Cz.Network.Data.Container;
using QUARORIO.Cz.Network.Data;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.Cz.Network.Utility;
using QUARORIO.CPTypes;
using BasicTools.Logging;
using System.IO;
using CPTools.Pools.Updates;
using QUARORIO.CPTypes.Interfaces.EntityUpdateSystem;
using System.Windows.Forms;
using QUARORIO.CPTypes.CoZone;

namespace QUARORIO.Cz.ContainerServer
{
    public class CzUploadContainerController : ContainerServerControllerBase
    {
        /// <summary>
        /// Returns false after HandleUploadPreprocessingUnexpectedException if any step throws, so
        /// one bad item stops the whole request and base.Preprocessing is not reached.
        /// </summary>
        protected override bool Preprocessing(QUARORIO.Cz.ContainerServer.Tasks.ContainerServerTask czDispatcherTask)
        {
            try
            {
                CzUploadContainerTask task = (CzUploadContainerTask)czDispatcherTask;

                CpContainerItemCollection dataObject = new CpContainerItemCollection();

                foreach (DTOCoZoneContainer markedItem in task.MarkedForUpload)
                {
                    CpContainer toUpload = new CpContainer();
                    toUpload.ID = markedItem.ContainerId;
                    toUpload.Name = markedItem.Name;
                    toUpload.Owner = new System.Collections.ObjectModel.Collection<Guid>();
                    toUpload.Owner.Add(task.OwnerId);
                    toUpload.ReferencedContainers = new System.Collections.ObjectModel.Collection<Guid>();
                    // The DTO keeps the version as text. A non-numeric value makes Int32.Parse
                    // throw, and the catch below turns that into a false return.
                    toUpload.Version = Int32.Parse(markedItem.Version);


                    // Ends as the last graph item whose ParentId equals this container's id, or
                    // null when it has no children. GetContainerType reads null as a top-level
                    // container.
                    GraphItem container = null;
                    foreach (GraphItem graphItem in task.ItemsGraph)
                    {
                        if (graphItem == null)
                        {
                            Logging.LogMessage("graphItem in CzUploadContainerController is Null.");
                        }

                        if (markedItem == null)
                        {
                            Logging.LogMessage("markedForUpload in CzUploadContainerController is Null.");
                        }

                        
                        if (graphItem.ParentId == markedItem.ContainerId)
                        {
                            container = graphItem;
                            // The Contains check keeps each child id once, even if the graph lists
                            // the same child twice.
                            if (!toUpload.ReferencedContainers.Contains(graphItem.Id))
                            {
                                toUpload.ReferencedContainers.Add(graphItem.Id);
                            }
                        }

                       
                    }
                    

                    toUpload.Content = new CzFile();
                    toUpload.Content.ImageId = toUpload.ID;
                    {
                        Guid containerId = markedItem.ContainerId;
                        // The local export file is found by the container id's string form. Its
                        // name suffix decides ContainerType, and its length becomes TotalSize.
                        string localPath = UploadFolderManager.GetLocalFilePath(containerId.ToString());
                        toUpload.ContainerType = GetContainerType(localPath, container);

                        toUpload.Content.FileName = Path.GetFileName(localPath);
                        toUpload.Content.CheckSum = markedItem.Checksum;

                        FileInfo fileInfo = new FileInfo(localPath);
                        // FileInfo.Length throws if the file does not exist, which fails the whole
                        // preprocessing step.
                        toUpload.Content.TotalSize = fileInfo.Length;

                        dataObject.DataCollection.Add(
                            toUpload);
                    }
                }
                dataObject.UploadUsername = task.UserName;
                dataObject.UploadPassword = task.Password;
                // The request has to be stored here, before base.Preprocessing is called.
                _dataObject = dataObject;
                Trace(TraceLevels.TraceDetail, "User " + task.UserName + " is sending " + task.MarkedForUpload.Count.ToString() + " CpContainer items to container server.");
            }
            catch (Exception ex)
            {
                HandleUploadPreprocessingUnexpectedException(ex);
                return false;
            }

 	        return base.Preprocessing(czDispatcherTask);
        }

        /// <summary>
        /// Maps the file's trailing text to a type name, checked in this order: "standard", "spot",
        /// "caliSet", "media". The match is case-sensitive. For "standard" and "spot", a non-null
        /// parent gives the Detail variant: a path ending "spot" with a child item yields
        /// "SpotColorDetail", without one "SpotColor". Any other ending returns an empty string.
        /// </summary>
        private string GetContainerType(string exportedFile, GraphItem containerGraphItemParent)
        {
            string type = string.Empty;
            if (exportedFile.EndsWith("standard"))
            {
                if (containerGraphItemParent != null) {
                    type = "StandardDetail";
                } else
                {
                    type = "Standard";
                }
            }
            else if (exportedFile.EndsWith("spot"))
            {
                if (containerGraphItemParent != null)
                {
                    type = "SpotColorDetail";
                }
                else
                {
                    type = "SpotColor";
                }
            }
            else if (exportedFile.EndsWith("caliSet"))
            {
                type = "CalibrationSet";
            }
            else if (exportedFile.EndsWith("media"))
            {
                type = "Media";
            }

            return type;
        }

        /// <summary>
        /// Builds one DTOCoZoneFile per marked container that has a non-empty local path and
        /// registers it with System in Waiting state. Each file gets a fresh CoZoneTicketId. On an
        /// exception it reports a localized technical error, logs it, and returns true without
        /// calling base.Postprocessing.
        /// </summary>
        protected override bool Postprocessing(ContainerServerTask czDispatcherTask, CzResultData result)
        {
            try
            {
                CzUploadContainerTask task = (CzUploadContainerTask)czDispatcherTask;

                foreach (DTOCoZoneContainer markedItem in task.MarkedForUpload)
                {
                    string localPath = UploadFolderManager.GetLocalFilePath(markedItem.ContainerId.ToString());

                    if (!String.IsNullOrEmpty(localPath))
                    {
                        FileInfo fileInfo = new FileInfo(localPath);

                        DTOCoZoneFile file = new DTOCoZoneFile();
                        file.CoZoneTicketId = Guid.NewGuid();
                        file.ID = markedItem.ContainerId;
                        file.State = TransferState.Waiting;

                        // The checksum is computed again from the file on disk instead of reusing
                        // markedItem.Checksum from preprocessing.
                        file.Checksum = Checksum.GetCheckSumForFile(localPath);

                        file.TotalSize = fileInfo.Length;
                        // The full local path is stored here, whereas preprocessing sent only
                        // Path.GetFileName of it.
                        file.FileName = localPath;

                        System.RegisterUploadTask(markedItem, task.UserName, task.Password, file);
                    }
                }
            }
            catch (Exception ex)
            {
                System.OnUploadErrorOccured(Localized.Resources.Properties.Resources.ErrMsg_TechnicalErrorWithRelatedTechnicalLog);
                Logging.LogException(ex);
                return true;
            }

            return base.Postprocessing(czDispatcherTask, result);
        }
    }
}
