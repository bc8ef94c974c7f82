/*
 * Coordinates container uploads, downloads, credential checks and ticket state changes against a
 * CoZone container server. Each request is wrapped in a controller plus task and handed to a
 * TasksDispatcher. Init must run before any of this: it builds the VirtualSession from database
 * settings pointed at the container server, creates the transfer queue and enables the dispatcher,
 * and Dispose later stops it. The On* methods raise the matching events on thread-pool threads.
 * Each time the updates collector reports details, the session settings are rebuilt from the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BasicTools.Logging;
using QUARORIO.CPTypes.CoZone;
using QUARORIO.CPTypes.CoZone.DTO;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.Interfaces.FileLoadService;
using QUARORIO.CPTypes.Interfaces.EntityUpdateSystem;
using QUARORIO.CPTypes.ProductInfo;
using QUARORIO.CPTypes.System;
using QUARORIO.Cz.Publisher.Controller;
using QUARORIO.Cz.Publisher.Dispatcher;
using QUARORIO.Cz.Publisher.Interfaces;
using QUARORIO.Db;
using QUARORIO.Localized.Resources.Properties;
using CPTools.Pools.ContainerServer.System;
using QUARORIO.Cz.ContainerServer.Tasks;

namespace QUARORIO.Cz.ContainerServer
{
    public class CzContainerServerSystem : ICzContainerServerSystem, ICzContainerServerUpload, ICzContainerServerDownload, ICzContainerServerEntityChange, ICzContainerServerControllerSystem, IDisposable
    {
        #region Fields
        /// <summary>
        /// Created and enabled in Init and cleared in Dispose, so every Register/Add/Start method
        /// needs Init to have run and Dispose not to have run yet.
        /// </summary>
        private TasksDispatcher _dispatcher;
        private VirtualSession _virtualSession;
        private IUpdatesCollector _updateCollector;
        /// <summary>
        /// One queue, created in Init, that both RegisterUploadTask and RegisterDownloadTask pass
        /// to their TransferTask, so uploads go through it too despite the field name.
        /// </summary>
        private ITransferQueue _downloadQueue;
        private IDbCoZone _db;
        private IProductInfo _productInfo;
        private ICPSystemDefaults _systemDefaults;
        /// <summary>
        /// Public and replaceable through the setter; this class only creates it and never reads or
        /// locks it.
        /// </summary>
        private List<Guid> _listOfCancelled = new List<Guid>();
        #endregion

        #region Properties
        /// <summary>
        /// Returns null until Init has built the VirtualSession and again after Dispose.
        /// </summary>
        public ICommunicationSession Session
        {
            get
            {
                return _virtualSession;
            }
        }
        public ITransferQueue TransferQueue
        {
            get
            {
                return _downloadQueue;
            }
        }
        /// <summary>
        /// Replacing Db after Init does not rebuild the session, but each later GetCoZoneSettings
        /// call reads the new database.
        /// </summary>
        public IDbCoZone Db
        {
            get { return _db; }
            set { _db = value; }
        }
        public List<Guid> ListOfCancelled
        {
            get { return _listOfCancelled; }
            set { _listOfCancelled = value; }
        }
        public IProductInfo ProductInfo
        {
            get
            {
                return _productInfo;
            }
            set
            {
                _productInfo = value;
            }
        }
        public ICPSystemDefaults SystemDefaults
        {
            get
            {
                return _systemDefaults;
            }
            set
            {
                _systemDefaults = value;
            }
        }
        #endregion

        #region ContainerSystem
        /// <summary>
        /// Only stores the database; the session, queue and dispatcher stay null until Init.
        /// </summary>
        public CzContainerServerSystem(IDbCoZone db)
        {
            _db = db;
        }
        /// <summary>
        /// Initializes the tasks dispatcher.
        /// </summary>
        public void Init(ICzCommunicator communicator, IProductInfo productInfo, ICPSystemDefaults defaults, IUpdatesCollector updatesCollector)
        {
            // The handler is attached before the session exists, so an updates event that fires
            // during Init lands in its catch and is logged.
            _updateCollector = updatesCollector;
            _updateCollector.UpdatesInfoDetailsEvent += _updateCollector_UpdatesInfoDetailsEvent;
            // GetCoZoneSettings returns null when the database has no settings, so stored settings
            // are a precondition of Init; the three overrides below must match those in
            // _updateCollector_UpdatesInfoDetailsEvent.
            CoZoneSettings settings = GetCoZoneSettings();
            settings.CoZoneSettingsSaver = null;
            // Copies the container server name into the general server name, so the session
            // addresses the container server rather than the regular CoZone server.
            settings.CoZoneServerName = settings.CoZoneContainerServerName;
            settings.CoZoneConnectionEnabled = true;
            _virtualSession = new VirtualSession(communicator, settings);
            _downloadQueue = new TransferQueue();
            _productInfo = productInfo;
            _systemDefaults = defaults;
            // The dispatcher is created last, so no task can be queued against a half-built
            // session.
            _dispatcher = new TasksDispatcher();
            _dispatcher.Enable();
        }
        public void Dispose()
        {
            // The null check makes a second Dispose call a no-op for the dispatcher.
            if (_dispatcher != null)
            {
                // An empty Task is registered while the dispatcher is still enabled, and only then
                // is Stop called.
                _dispatcher.RegisterTask(new Task());
                _dispatcher.Stop();
                _dispatcher = null;
            }
            // The updates collector subscription from Init is not removed here, so the handler can
            // still run and will then hit a null session inside its try block.
            _virtualSession = null;
        }
        public CoZoneSettings GetCoZoneSettings()
        {
            CoZoneSettings settings;
            // A false result from the database is turned into null rather than an exception;
            // callers must handle that.
            if (_db.GetSettings(out settings) == false)
            {
                return null;
            }
            return settings;
        }
        /// <summary>
        /// Initializes a new container upload transfer task and registers it to the tasks dispatcher
        /// </summary>
        /// <param name="uploadContainer">Container to upload. </param>
        public void RegisterUploadTask(DTOCoZoneContainer uploadContainer, string uploadUsername, string uploadPassword, DTOCoZoneFile file)
        {
            // The controller gets this object, so it can reach Session, TransferQueue, Db and the
            // On* methods.
            ContainerServerUploadController controller = new ContainerServerUploadController(this, uploadContainer, uploadUsername, uploadPassword);
            controller.Init(file, 1);
            // file.ID is the key the TransferTask uses with the shared queue, so file must not be
            // null.
            Task task = new TransferTask(controller, TransferQueue, file.ID);
            task.WaitingInterval = 10;
            _dispatcher.RegisterTask(task);
        }
        /// <summary>
        /// Initializes a new file download transfer task and registers it to the tasks dispatcher
        /// </summary>
        /// <param name="coZoneFileId">Id of the CoZone file that should be downloaded. </param>
        public void RegisterDownloadTask(Guid coZoneFileId)
        {
            // The download controller receives only this object; the file to fetch is named solely
            // by coZoneFileId passed to the task.
            Task task = new TransferTask(new ContainerServerDownloadController(this), TransferQueue, coZoneFileId);
            task.WaitingInterval = 10;
            _dispatcher.RegisterTask(task);
        }
        #endregion

        #region ICzContainerServerSystem

        public event EventHandler<DownloadProgressChangedEventArgs> TicketValidationProgressChanged;
        /// <summary>
        /// Returns at once after queueing; listeners run later on a pool thread, so the order of
        /// several queued notifications is not guaranteed.
        /// </summary>
        public void OnTicketValidationProgressChanged(int progress)
        {
            ThreadPool.QueueUserWorkItem((data) =>
            {
                try
                {
                    // Pool threads are reused, so a thread is named only if it has no name yet; a
                    // thread first named here may later run other handlers while still carrying
                    // this name.
                    if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "TicketValidationProgressChanged";
                    // The subscriber check happens when the pool thread runs, not when the call
                    // was queued, so listeners added in between still receive the event.
                    if (TicketValidationProgressChanged != null)
                    {
                        TicketValidationProgressChanged(this, new DownloadProgressChangedEventArgs(progress));
                    }
                }
                catch (Exception ex)
                {
                    // A listener that throws is reported to any UploadErrorOccured listeners as a
                    // generic error and then logged, so the exception never leaves the pool
                    // thread.
                    UploadErrorOccured?.Invoke(this, new UploadErrorOccuredEventArgs(Resources.GenericError_UnexpectedException));
                    Logging.LogException(ex);
                }
            });
        }

        public event EventHandler<UploadMarkForUploadConfirmedEventArgs> UploadMarkForUploadConfirmed;
        /// <summary>
        /// The list is passed by reference, so a caller that changes it before the pool thread runs
        /// changes what listeners see.
        /// </summary>
        public void OnUploadMarkForUploadConfirmed(List<DTOCoZoneContainer> markedForUpload)
        {
            ThreadPool.QueueUserWorkItem((data) =>
            {
                try
                {
                    if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "UploadMarkForUploadConfirmed";
                    if (UploadMarkForUploadConfirmed != null)
                    {
                        UploadMarkForUploadConfirmed(this, new UploadMarkForUploadConfirmedEventArgs(markedForUpload));
                    }
                }
                catch (Exception ex)
                {
                    UploadErrorOccured?.Invoke(this, new UploadErrorOccuredEventArgs(Resources.GenericError_UnexpectedException));
                    Logging.LogException(ex);
                }
            });
        }

        public event EventHandler<UploadOwnerIdConfirmedEventArgs> UploadOwnerIdConfirmed;
        /// <summary>
        /// Shares its event-args type with OnEntityChangeOwnerIdConfirmed; only the event raised
        /// tells an upload confirmation from an entity-change one.
        /// </summary>
        public void OnUploadOwnerIdConfirmed(Guid newOwnerId, string accountName)
        {
            ThreadPool.QueueUserWorkItem((data) =>
            {
                try
                {
                    if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "UploadOwnerIdConfirmed";
                    if (UploadOwnerIdConfirmed != null)
                    {
                        UploadOwnerIdConfirmed(this, new UploadOwnerIdConfirmedEventArgs(newOwnerId, accountName));
                    }
                }
                catch (Exception ex)
                {
                    UploadErrorOccured?.Invoke(this, new UploadErrorOccuredEventArgs(Resources.GenericError_UnexpectedException));
                    Logging.LogException(ex);
                }
            });
        }

        public event EventHandler<UploadOwnerIdConfirmedEventArgs> EntityChangeOwnerIdConfirmed;
        public void OnEntityChangeOwnerIdConfirmed(Guid newOwnerId, string accountName)
        {
            ThreadPool.QueueUserWorkItem((data) =>
            {
                try
                {
                    if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "EntityChangeOwnerIdConfirmed";
                    if (EntityChangeOwnerIdConfirmed != null)
                    {
                        EntityChangeOwnerIdConfirmed(this, new UploadOwnerIdConfirmedEventArgs(newOwnerId, accountName));
                    }
                }
                catch (Exception ex)
                {
                    UploadErrorOccured?.Invoke(this, new UploadErrorOccuredEventArgs(Resources.GenericError_UnexpectedException));
                    Logging.LogException(ex);
                }
            });
        }

        public event EventHandler<UploadErrorOccuredEventArgs> UploadServerValidationErrors;
        /// <summary>
        /// Server validation messages go to UploadServerValidationErrors, not UploadErrorOccured; a
        /// listener failure here is still reported through UploadErrorOccured.
        /// </summary>
        public void OnUploadServerValidationErrors(string errorMessage)
        {
            ThreadPool.QueueUserWorkItem((data) =>
            {
                try
                {
                    if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "UploadServerValidationErrors";
                    if (UploadServerValidationErrors != null)
                    {
                        UploadServerValidationErrors(this, new UploadErrorOccuredEventArgs(errorMessage));
                    }
                }
                catch (Exception ex)
                {
                    UploadErrorOccured?.Invoke(this, new UploadErrorOccuredEventArgs(Resources.GenericError_UnexpectedException));
                    Logging.LogException(ex);
                }
            });
        }

        public event EventHandler<UploadErrorOccuredEventArgs> DownloadErrorOccured;
        /// <summary>
        /// Unlike most of the other raisers, a throwing listener here is only logged and not turned
        /// into an UploadErrorOccured notification.
        /// </summary>
        public void OnDownloadErrorOccured(string errorMessage)
        {
            ThreadPool.QueueUserWorkItem((data) =>
            {
                try
                {
                    if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "DownloadErrorOccured";
                    if (DownloadErrorOccured != null)
                    {
                        DownloadErrorOccured(this, new UploadErrorOccuredEventArgs(errorMessage));
                    }
                }
                catch (Exception ex)
                {
                    Logging.LogException(ex);
                }
            });
        }

        public event EventHandler<UploadErrorOccuredEventArgs> UploadErrorOccured;
        /// <summary>
        /// Its catch only logs, because raising UploadErrorOccured again from here would hand the
        /// failure back to the same listeners that just threw.
        /// </summary>
        public void OnUploadErrorOccured(string errorMessage)
        {
            ThreadPool.QueueUserWorkItem((data) =>
            {
                try
                {
                    if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "UploadErrorOccured";
                    if (UploadErrorOccured != null)
                    {
                        UploadErrorOccured(this, new UploadErrorOccuredEventArgs(errorMessage));
                    }
                }
                catch (Exception ex)
                {
                    // Logging is the only error path for this event, so a listener failure is
                    // never shown to any other listener.
                    Logging.LogException(ex);
                }
            });
        }

        public event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;
        /// <summary>
        /// The container reference travels with the progress value so listeners can tell which
        /// container's progress moved.
        /// </summary>
        public void OnUploadProgressChanged(int progress, DTOCoZoneContainer uploadingContainer)
        {
            ThreadPool.QueueUserWorkItem((data) =>
            {
                try
                {
                    if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "UploadProgressChanged";
                    if (UploadProgressChanged != null)
                    {
                        UploadProgressChanged(this, new UploadProgressChangedEventArgs(progress, uploadingContainer));
                    }
                }
                catch (Exception ex)
                {
                    UploadErrorOccured?.Invoke(this, new UploadErrorOccuredEventArgs(Resources.GenericError_UnexpectedException));
                    Logging.LogException(ex);
                }
            });
        }

        public event EventHandler<UploadFailedEventArgs> UploadFailed;
        public void OnUploadFailed(DTOCoZoneContainer dTOCoZoneContainer)
        {
            ThreadPool.QueueUserWorkItem((data) =>
            {
                try
                {
                    if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "UploadFailed";
                    if (UploadFailed != null)
                    {
                        UploadFailed(this, new UploadFailedEventArgs(dTOCoZoneContainer));
                    }
                }
                catch (Exception ex)
                {
                    UploadErrorOccured?.Invoke(this, new UploadErrorOccuredEventArgs(Resources.GenericError_UnexpectedException));
                    Logging.LogException(ex);
                }
            });
        }

        public event EventHandler<UploadFinishedEventArgs> UploadFinished;
        public void OnUploadFinished(DTOCoZoneContainer dTOCoZoneContainer)
        {
            ThreadPool.QueueUserWorkItem((data) =>
            {
                try
                {
                    if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "UploadFinished";
                    if (UploadFinished != null)
                    {
                        UploadFinished(this, new UploadFinishedEventArgs(dTOCoZoneContainer));
                    }
                }
                catch (Exception ex)
                {
                    UploadErrorOccured?.Invoke(this, new UploadErrorOccuredEventArgs(Resources.GenericError_UnexpectedException));
                    Logging.LogException(ex);
                }
            });
        }

        public event EventHandler<UploadCredentialValidationEventArgs> UploadCredentialWrong;
        /// <summary>
        /// The two flags report separately whether the username and the password were judged valid,
        /// for example false and true when only the username is wrong.
        /// </summary>
        public void OnUploadCredentialWrong(bool isUsernameValid, bool isPassValid)
        {
            ThreadPool.QueueUserWorkItem((data) =>
            {
                try
                {
                    if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "UploadCredentialWrong";
                    if (UploadCredentialWrong != null)
                    {
                        UploadCredentialWrong(this, new UploadCredentialValidationEventArgs(isUsernameValid, isPassValid));
                    }
                }
                catch (Exception ex)
                {
                    UploadErrorOccured?.Invoke(this, new UploadErrorOccuredEventArgs(Resources.GenericError_UnexpectedException));
                    Logging.LogException(ex);
                }
            });
        }

        /// <summary>
        /// Runs on whatever thread the collector raises the event on. It redoes the same settings
        /// overrides as Init and pushes them into the existing session instead of replacing it.
        /// updateIDs and fullRefresh are ignored. Any exception, including a null settings object
        /// or a session cleared by Dispose, is only logged.
        /// </summary>
        private void _updateCollector_UpdatesInfoDetailsEvent(UpdateItem[] updateIDs, bool fullRefresh)
        {
            try
            {
                CoZoneSettings settings = GetCoZoneSettings();
                settings.CoZoneSettingsSaver = null;
                settings.CoZoneServerName = settings.CoZoneContainerServerName;
                settings.CoZoneConnectionEnabled = true;
                _virtualSession.ResetSettings(settings);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }

        /// <summary>
        /// Queues the actual container upload after validation, carrying the selection, dependency
        /// graph, owner and credentials on the task for the controller to use.
        /// </summary>
        public void SendUploadValidationPassed(List<DTOCoZoneContainer> markedForUpload, List<GraphItem> itemsGraph, Guid ownerId, string uploadUsername, string uploadPassword)
        {
            CzUploadContainerController controller = new CzUploadContainerController();
            controller.Init(this);
            var task = new CzUploadContainerTask(controller);
            task.MarkedForUpload = markedForUpload;
            task.UserName = uploadUsername;
            task.Password = uploadPassword;
            task.OwnerId = ownerId;
            task.ItemsGraph = itemsGraph;

            // Upload, credential and request tasks go through AddTask, while transfer,
            // ticket-state and import tasks go through RegisterTask.
            _dispatcher.AddTask(task);
        }

        /// <summary>
        /// Identical to CheckEntityChangeCredentials except for the Context value, which tells the
        /// check which flow it serves.
        /// </summary>
        public void CheckUploadCredentials(string uploadUsername, string uploadPassword)
        {
            CzUploadCredentialCheckController checkController = new CzUploadCredentialCheckController();
            checkController.Init(this);
            var checkTask = new CzUploadCredentialCheckTask(checkController);
            checkTask.UploadUserName = uploadUsername;
            checkTask.UploadPassword = uploadPassword;
            // EntityUpload marks this check as part of the upload flow; the entity-change path
            // sets EntityChange instead.
            checkTask.Context = CredentialCheckContext.EntityUpload;

            _dispatcher.AddTask(checkTask);
        }
        public void CheckEntityChangeCredentials(string uploadUsername, string uploadPassword)
        {
            CzUploadCredentialCheckController checkController = new CzUploadCredentialCheckController();
            checkController.Init(this);
            var checkTask = new CzUploadCredentialCheckTask(checkController);
            checkTask.UploadUserName = uploadUsername;
            checkTask.UploadPassword = uploadPassword;
            checkTask.Context = CredentialCheckContext.EntityChange;

            _dispatcher.AddTask(checkTask);
        }

        /// <summary>
        /// First step of an upload: it queues only a request task with the user's selection and
        /// credentials and uploads nothing itself.
        /// </summary>
        public void StartContainersUpload(List<DTOCoZoneContainer> uploadSelection, string uploadUsername, string uploadPassword)
        {
            CzUploadRequestController uploadRequestController = new CzUploadRequestController();
            uploadRequestController.Init(this);
            var uploadRequestTask = new CzUploadRequestTask(uploadRequestController);
            uploadRequestTask.UploadUserName = uploadUsername;
            uploadRequestTask.UploadPassword = uploadPassword;
            uploadRequestTask.UploadSelection = uploadSelection;

            _dispatcher.AddTask(uploadRequestTask);
        }

        /// <summary>
        /// The file-load environment rides on the task here, whereas StartContainerRegistration
        /// passes its environment to the controller constructor.
        /// </summary>
        public void StartContainersDownload(Guid downloadId, IFileLoadServiceEnv env)
        {
            CzContainerRequestController containerRequestController = new CzContainerRequestController();
            containerRequestController.Init(this);
            var containerRequestTask = new CzContainerRequestTask(containerRequestController);
            containerRequestTask.DownloadId = downloadId;
            containerRequestTask.Environment = env;

            _dispatcher.AddTask(containerRequestTask);
        }

        /// <summary>
        /// A null ticket is dropped silently: nothing is queued and no event is raised, so the
        /// caller gets no error.
        /// </summary>
        public void StartContainerDownload(DTOCoZoneContainerTicket containerTicket)
        {
            // validate
            if (containerTicket == null)
            {
                return;
            }

            CzContainerDownloadController containerDownloadController = new CzContainerDownloadController();
            containerDownloadController.Init(this);
            // The same CzContainerStateTask type serves downloads and status changes; the
            // controller passed in decides which work runs.
            var containerDownloadTask = new CzContainerStateTask(containerDownloadController);
            containerDownloadTask.ContainerTicket = containerTicket;
            _dispatcher.RegisterTask(containerDownloadTask);
        }

        /// <summary>
        /// Queues a status update for the ticket; newState and message are only carried on the task
        /// for the status controller to use.
        /// </summary>
        public void SetTicketState(DTOCoZoneContainerTicket containerTicket, JobTicketState newState, string message)
        {
            // validate
            if (containerTicket == null)
            {
                return;
            }
            var containerStatusController = new CzContainerStatusController();
            containerStatusController.Init(this);
            var containerStatusTask = new CzContainerStateTask(containerStatusController);
            containerStatusTask.ContainerTicket = containerTicket;
            containerStatusTask.ContainerTicketNewState = newState;
            containerStatusTask.Message = message;
            _dispatcher.RegisterTask(containerStatusTask);
        }

        /// <summary>
        /// Registration and installation both use CzContainerImportTask and differ only in their
        /// controller. A null ticket is ignored here as well.
        /// </summary>
        public void StartContainerRegistration(DTOCoZoneContainerTicket containerTicket, IFileLoadServiceEnv fileLoadServiceEnv)
        {
            // validate
            if (containerTicket == null)
            {
                return;
            }
            var containerRegistrationController = new CzContainerRegistrationController(fileLoadServiceEnv);
            containerRegistrationController.Init(this);
            var containerRegistrationTask = new CzContainerImportTask(containerRegistrationController);
            containerRegistrationTask.ContainerTicket = containerTicket;
            _dispatcher.RegisterTask(containerRegistrationTask);
        }
        /// <summary>
        /// Queues the closing installation step for a ticket; like the other ticket methods it
        /// silently ignores a null ticket.
        /// </summary>
        public void FinishContainerInstallation(DTOCoZoneContainerTicket containerTicket)
        {
            // validate
            if (containerTicket == null)
            {
                return;
            }
            var containerInstallationController = new CzContainerInstallationController();
            containerInstallationController.Init(this);
            var containerInstallationTask = new CzContainerImportTask(containerInstallationController);
            containerInstallationTask.ContainerTicket = containerTicket;
            _dispatcher.RegisterTask(containerInstallationTask);
        }

        #endregion
    }
}
