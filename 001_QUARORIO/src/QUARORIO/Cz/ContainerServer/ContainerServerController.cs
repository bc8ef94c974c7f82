/*
 * Turns Container Server replies into notifications on a shared controller system, for a family of
 * task controllers. ContainerServerControllerBase wraps the inherited Transmission. After the
 * exchange it looks at the result, picks a download or an upload error path by the concrete
 * controller type, reports a user-facing message through the system object, traces the code and
 * sets the inherited transmission-error flag. Subclasses build their request in Preprocessing,
 * store it in _dataObject and then defer to the base, and their Postprocessing reacts to the
 * result. Init must run before any task, because every handler dereferences the stored system.
 */
using BasicTools;
using BasicTools.Logging;
using QUARORIO.Cz.ContainerServer.Tasks;
using QUARORIO.Cz.Network;
using QUARORIO.Cz.Network.Data;
using QUARORIO.Cz.Network.Data.Container;
using QUARORIO.Cz.Publisher.Controller;
using QUARORIO.Localized.Resources.Properties;
using System;

namespace QUARORIO.Cz.ContainerServer
{
    /// <summary>
    /// Base for the Container Server controllers here. It adds the mapping from result to
    /// notification on top of CommunicationController, plus shared exception handlers for the
    /// subclasses' catch blocks.
    /// </summary>
    [Log("ContainerServer")]
    public class ContainerServerControllerBase : CommunicationController<ContainerServerTask>
    {
        /// <summary>
        /// Set only by Init and null until then, so a transmission or a Handle* call made before
        /// Init fails with NullReferenceException.
        /// </summary>
        private CPTools.Pools.ContainerServer.System.ICzContainerServerControllerSystem
            _system;
        /// <summary>
        /// Exposes the same object as _system to subclasses; the class itself uses both spellings
        /// for the same calls.
        /// </summary>
        protected CPTools.Pools.ContainerServer.System.ICzContainerServerControllerSystem
        System
        {
            get
            {
                return _system;
            }
        }

        public ContainerServerControllerBase()
        {

        }

        /// <summary>
        /// Stores the system first, then passes its Session to the inherited Init overload, so the
        /// notification target and the communication session both come from one object.
        /// </summary>
        public void Init(
            CPTools.Pools.ContainerServer.System.ICzContainerServerControllerSystem system)
        {
            _system = system;
            Init(system.Session);
        }

        /// <summary>
        /// Runs the inherited exchange, then hands the same result to both error processors. Each
        /// one first checks the concrete controller type, and the upload and download lists share
        /// no type, so at most one of them reacts. A controller on neither list gets the result
        /// back with no notification. The result itself is returned unchanged.
        /// </summary>
        protected override CzResultData Transmission(ContainerServerTask czDispatcherTask)
        {
            var resultData = base.Transmission(czDispatcherTask);
            ProcessTransmissionErrorsForDownloadCase(resultData);
            ProcessTransmissionErrorsForUploadCase(resultData);

            return resultData;
        }

        /// <summary>
        /// Restarting duty cycle
        /// </summary>
        protected override void RestartTask()
        {
            //nothing to do
        }

        /// <summary>
        /// Upload-side dispatch, for the three upload controllers only. All three processors run,
        /// but each one matches a single exact result type through GetType: plain CzResultData,
        /// CzUserVerification or CzDetailedResult. So a given result is handled by at most one of
        /// them, and a subclass of those types matches none.
        /// </summary>
        private void ProcessTransmissionErrorsForUploadCase(CzResultData result)
        {
            if (this is CzUploadRequestController
                || this is CzUploadCredentialCheckController
                || this is CzUploadContainerController)
            {
                ProcessRegularCommunicationErrors(result);
                ProcessUploadUserValidationErrors(result);
                ProcessServerValidationErrors(result);
            }
        }

        /// <summary>
        /// Handles credential failures reported in a CzUserVerification. WrongUsername calls
        /// OnUploadCredentialWrong with (false, true) and WrongPassword calls it with (true,
        /// false). Unauthorized and every other non-success code show a generic upload error
        /// message instead. Every non-success branch sets the transmission-error flag.
        /// </summary>
        private void ProcessUploadUserValidationErrors(CzResultData result)
        {
            if (result.GetType() == typeof(CzUserVerification)) //This code are processeded during upload process
                if (result.Result != CzResult.Success)
                {
                    switch (result.Result)
                    {
                        case CzResult.WrongUsername:
                            _system.OnUploadCredentialWrong(false, true);
                            Trace(TraceLevels.Minimal, "WrongUsername for Upload returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                        case CzResult.WrongPassword:
                            _system.OnUploadCredentialWrong(true, false);
                            Trace(TraceLevels.Minimal, "WrongPassword for Upload user returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                        case CzResult.Unauthorized:
                            System.OnUploadErrorOccured(Resources.ContainerServerUploadCase_Unauthorized);
                            Trace(TraceLevels.Minimal, "Unauthorized for Upload user returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                        default:
                            _system.OnUploadErrorOccured(Resources.ContainerServerUploadCase_ServerError);
                            Trace(TraceLevels.Minimal, "UnspecifiedError returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                    }
                }
        }

        /// <summary>
        /// Maps a non-success plain CzResultData to an upload error message. ConnectionFailed,
        /// ServiceNotAvailable and Timeout share one message, while the trace text still tells them
        /// apart. There is no default branch, so a code outside the nine listed gives no
        /// notification and leaves the transmission-error flag untouched.
        /// </summary>
        private void ProcessRegularCommunicationErrors(CzResultData result)
        {
            if (result.GetType() == typeof(CzResultData))//This code are processeded during other processes such as download
                if (result.Result != CzResult.Success)
                {
                    switch (result.Result)
                    {
                        case CzResult.Unauthorized:                            
                            _system.OnUploadErrorOccured(Resources.ContainerServerUploadCase_Unauthorized);
                            Trace(TraceLevels.Minimal, "Unauthorized returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                        case CzResult.UnspecifiedError:
                            _system.OnUploadErrorOccured(Resources.ContainerServerUploadCase_ServerError);
                            Trace(TraceLevels.Minimal, "UnspecifiedError returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                        case CzResult.ConnectionFailed:
                            _system.OnUploadErrorOccured(Resources.ContainerServerUploadCase_ConnectionFailed);
                            Trace(TraceLevels.Minimal, "ConnectionFailed returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                        case CzResult.ServiceNotAvailable:
                            _system.OnUploadErrorOccured(Resources.ContainerServerUploadCase_ConnectionFailed);
                            Trace(TraceLevels.Minimal, "ServiceNotAvailable returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                        case CzResult.Timeout:
                            _system.OnUploadErrorOccured(Resources.ContainerServerUploadCase_ConnectionFailed);
                            Trace(TraceLevels.Minimal, "Timeout returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                        case CzResult.UriAddressEmpty:
                            _system.OnUploadErrorOccured(Resources.ContainerServerUploadCase_UriEmpty);
                            Trace(TraceLevels.Minimal, "UriAddressEmpty returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                        case CzResult.UriAddressWrong:
                            _system.OnUploadErrorOccured(Resources.ContainerServerUploadCase_UriWrong);
                            Trace(TraceLevels.Minimal, "UriAddressWrong returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                        case CzResult.WrongPassword:
                            _system.OnUploadErrorOccured(Resources.ContainerServerUploadCase_PasswordWrong);
                            Trace(TraceLevels.Minimal, "WrongPassword returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                        case CzResult.WrongUsername:
                            _system.OnUploadErrorOccured(Resources.ContainerServerUploadCase_UsernameWrong);
                            Trace(TraceLevels.Minimal, "WrongUsername returned from Container Server");
                            _isFinishedWithTransmissionError = true;
                            break;
                    }
                }
        }

        /// <summary>
        /// Handles a failed CzDetailedResult. The server's ErrorDetails text goes only into the
        /// trace; the user sees the fixed ServerValidationError resource text.
        /// </summary>
        private void ProcessServerValidationErrors(CzResultData result)
        {
            if (result.GetType() == typeof(CzDetailedResult))
                if (result.Result != CzResult.Success)
                {
                    CzDetailedResult detailedResult = (CzDetailedResult)result;
                    string detailedErrorMessage = detailedResult.ErrorDetails;
                   
                    // The same message is shown whatever ErrorDetails holds, so any detail needed
                    // for diagnosis is in the trace line below.
                    _system.OnUploadServerValidationErrors(Resources.ContainerServerControllerBase_ServerValidationError);
                    Trace(TraceLevels.Minimal, "Container Server Validation error: " + detailedErrorMessage);
                    _isFinishedWithTransmissionError = true;
                }
        }

        /// <summary>
        /// Download-side counterpart of the regular processor, for the five listed controllers;
        /// CzContainerRegistrationController would also match through its
        /// CzContainerStatusController base. Only an exact CzResultData is examined. The same nine
        /// codes map to the same resource messages, but they are sent through
        /// OnDownloadErrorOccured. Any other non-success code passes with no notification and no
        /// flag.
        /// </summary>
        private void ProcessTransmissionErrorsForDownloadCase(CzResultData result)
        {
            if (this is CzContainerRegistrationController
                || this is CzContainerRequestController
                || this is CzContainerDownloadController
                || this is CzContainerInstallationController || this is CzContainerStatusController)
                if (result.GetType() == typeof(CzResultData))
                    if (result.Result != CzResult.Success)
                        switch (result.Result)
                        {
                            case CzResult.Unauthorized:
                                _system.OnDownloadErrorOccured(Resources.ContainerServerUploadCase_Unauthorized);
                                Trace(TraceLevels.Minimal, "Unauthorized returned from Container Server");
                                _isFinishedWithTransmissionError = true;
                                break;
                            case CzResult.UnspecifiedError:
                                _system.OnDownloadErrorOccured(Resources.ContainerServerUploadCase_ServerError);
                                Trace(TraceLevels.Minimal, "UnspecifiedError returned from Container Server");
                                _isFinishedWithTransmissionError = true;
                                break;
                            case CzResult.ConnectionFailed:
                                _system.OnDownloadErrorOccured(Resources.ContainerServerUploadCase_ConnectionFailed);
                                Trace(TraceLevels.Minimal, "ConnectionFailed returned from Container Server");
                                _isFinishedWithTransmissionError = true;
                                break;
                            case CzResult.ServiceNotAvailable:
                                _system.OnDownloadErrorOccured(Resources.ContainerServerUploadCase_ConnectionFailed);
                                Trace(TraceLevels.Minimal, "ServiceNotAvailable returned from Container Server");
                                _isFinishedWithTransmissionError = true;
                                break;
                            case CzResult.Timeout:
                                _system.OnDownloadErrorOccured(Resources.ContainerServerUploadCase_ConnectionFailed);
                                Trace(TraceLevels.Minimal, "Timeout returned from Container Server");
                                _isFinishedWithTransmissionError = true;
                                break;
                            case CzResult.UriAddressEmpty:
                                _system.OnDownloadErrorOccured(Resources.ContainerServerUploadCase_UriEmpty);
                                Trace(TraceLevels.Minimal, "UriAddressEmpty returned from Container Server");
                                _isFinishedWithTransmissionError = true;
                                break;
                            case CzResult.UriAddressWrong:
                                _system.OnDownloadErrorOccured(Resources.ContainerServerUploadCase_UriWrong);
                                Trace(TraceLevels.Minimal, "UriAddressWrong returned from Container Server");
                                _isFinishedWithTransmissionError = true;
                                break;
                            case CzResult.WrongPassword:
                                _system.OnDownloadErrorOccured(Resources.ContainerServerUploadCase_PasswordWrong);
                                Trace(TraceLevels.Minimal, "WrongPassword returned from Container Server");
                                _isFinishedWithTransmissionError = true;
                                break;
                            case CzResult.WrongUsername:
                                _system.OnDownloadErrorOccured(Resources.ContainerServerUploadCase_UsernameWrong);
                                Trace(TraceLevels.Minimal, "WrongUsername returned from Container Server");
                                _isFinishedWithTransmissionError = true;
                                break;
                        }
        }

        /// <summary>
        /// Called from a download controller's Preprocessing catch block. It shows the generic
        /// technical-error message, sets the preprocessing-error flag and logs the exception, and
        /// the caller then returns false.
        /// </summary>
        internal void HandleDownloadPreprocessingUnexpectedException(Exception exc)
        {
            _system.OnDownloadErrorOccured(Resources.ErrMsg_TechnicalErrorWithRelatedTechnicalLog);
            _isFinishedWithPreprocessingError = true;
            Logging.LogException(exc);
        }

        /// <summary>
        /// Postprocessing variant, with the same message and log but no flag set. Callers return
        /// true right after it.
        /// </summary>
        internal void HandleDownloadPostprocessingUnexpectedException(Exception exc)
        {
            _system.OnDownloadErrorOccured(Resources.ErrMsg_TechnicalErrorWithRelatedTechnicalLog);
            Logging.LogException(exc);
        }

        /// <summary>
        /// Upload counterpart of the download preprocessing handler; only the notification channel
        /// differs.
        /// </summary>
        internal void HandleUploadPreprocessingUnexpectedException(Exception exc)
        {
            _system.OnUploadErrorOccured(Resources.ErrMsg_TechnicalErrorWithRelatedTechnicalLog);
            _isFinishedWithPreprocessingError = true;
            Logging.LogException(exc);
        }

        /// <summary>
        /// Upload counterpart of the postprocessing handler; like that one, it sets no flag.
        /// </summary>
        internal void HandleUploadPostprocessingUnexpectedException(Exception exc)
        {
            _system.OnUploadErrorOccured(Resources.ErrMsg_TechnicalErrorWithRelatedTechnicalLog);
            Logging.LogException(exc);
        }
    }

    /// <summary>
    /// Checks upload credentials with the server and routes the confirmed owner id to a callback
    /// chosen by the task's context.
    /// </summary>
    public class CzUploadCredentialCheckController : ContainerServerControllerBase
    {
        protected override bool Preprocessing(ContainerServerTask czDispatcherTask)
        {
            try
            {
                // The cast throws InvalidCastException for any other task type. The catch turns
                // that into an upload error and returns false before the base Preprocessing runs.
                CzUploadCredentialCheckTask currentTask = (CzUploadCredentialCheckTask)czDispatcherTask;

                CpContainerUploadRequest dataObject = new CpContainerUploadRequest();

                // Sends the client's serial number and product version along with the user's
                // credentials.
                dataObject.ColorProofSerialNumber = System.ProductInfo.UintSerNumber.ToString();
                dataObject.ColorProofVersion = new global::BasicTools.Version.VersionReader().ProductVersionStr;

                dataObject.UploadUsername = currentTask.UploadUserName;
                dataObject.UploadPassword = currentTask.UploadPassword;

                Trace(TraceLevels.Detailed, "User " + currentTask.UploadUserName + " started Upload.");
                // Hands the request to the base class through the inherited _dataObject, which
                // must be set before base.Preprocessing runs.
                _dataObject = dataObject;
            }
            catch (Exception exc)
            {
                HandleUploadPreprocessingUnexpectedException(exc);
                return false;
            }
            return base.Preprocessing(czDispatcherTask);
        }

        /// <summary>
        /// The casts and callbacks are wrapped so that any exception becomes an upload error
        /// message plus a log entry, instead of escaping the controller.
        /// </summary>
        protected override bool Postprocessing(ContainerServerTask czDispatcherTask, CzResultData result)
        {
            try
            {
                CzUploadCredentialCheckTask currentTask =
                    (CzUploadCredentialCheckTask)czDispatcherTask;

                // Only a CzUserVerification carries OwnerId and AccountName. Any other result type
                // is traced at level None and nothing is confirmed.
                if (result is CzUserVerification)
                {
                    var res = (CzUserVerification)result;
                    Trace(TraceLevels.Detailed, "Recived owner id " + res.OwnerId.ToString());
                    // EntityChange and EntityUpload go to separate confirmation callbacks; any
                    // other context value leaves only the trace line above.
                    switch (currentTask.Context)
                    {
                        case CredentialCheckContext.EntityChange:
                            System.OnEntityChangeOwnerIdConfirmed(res.OwnerId, res.AccountName);
                            break;
                        case CredentialCheckContext.EntityUpload:
                            System.OnUploadOwnerIdConfirmed(res.OwnerId, res.AccountName);
                            break;
                    }
                }
                else
                {
                    Trace(TraceLevels.None, "Wrong type returned by protocol");
                }
            }
            catch (Exception exc)
            {
                HandleUploadPostprocessingUnexpectedException(exc);

                //In case of error disable further processing
                return true;
            }
            return base.Postprocessing(czDispatcherTask, result);
        }
    }

    /// <summary>
    /// Reports a container ticket's new state to the server and, after the exchange, writes that
    /// state into the local database.
    /// </summary>
    public class CzContainerStatusController : ContainerServerControllerBase
    {
        public override string ToString()
        {
            return "ContainerStatus";
        }

        /// <summary>
        /// Reads the target state and message from the task; callers, including the registration
        /// subclass, must set ContainerTicketNewState and Message before this runs.
        /// </summary>
        protected override bool Preprocessing(ContainerServerTask czDispatcherTask)
        {
            try
            {
                CzContainerStateTask currentTask = (CzContainerStateTask)czDispatcherTask;
                CpContainerStatus dataObject = new CpContainerStatus();

                // ContainerTicket.Version is a string parsed as int. A non-numeric value throws
                // FormatException, which the catch reports as a download preprocessing error,
                // returning false.
                dataObject.ID = currentTask.ContainerTicket.ID;
                dataObject.Version = int.Parse(currentTask.ContainerTicket.Version);
                dataObject.ContainerStatus = GetContainerStatus(currentTask.ContainerTicketNewState);
                dataObject.Message = currentTask.Message;

                CpItemCollection dataCollection = new CpItemCollection();
                // adding dataObject to a collection
                dataCollection.DataCollection.Add(dataObject);

                // The payload sent is the collection holding the single status object, not the
                // object itself.
                _dataObject = dataCollection;                

                Trace(TraceLevels.Detailed, "Sending " + currentTask.ContainerTicketNewState.ToString() + " state change to container server");
            }
            catch (Exception exc)
            {
                HandleDownloadPreprocessingUnexpectedException(exc);
                return false;
            }
            return base.Preprocessing(czDispatcherTask);
        }

        /// <summary>
        /// The result is not examined here, so the ticket is saved with the new state whichever
        /// result arrived.
        /// </summary>
        protected override bool Postprocessing(ContainerServerTask czDispatcherTask, CzResultData result)
        {
            try
            {
                CzContainerStateTask currentTask =
                    (CzContainerStateTask)czDispatcherTask;
                
                // Copies the new state and message onto the task's own ticket object, then
                // AddOrUpdateCoZoneTicket stores it. An exception from the database goes to the
                // download postprocessing handler.
                QUARORIO.CPTypes.CoZone.DTO.DTOCoZoneContainerTicket containerTicket = currentTask.ContainerTicket;
                containerTicket.State = currentTask.ContainerTicketNewState;
                containerTicket.Message = currentTask.Message;

                System.Db.AddOrUpdateCoZoneTicket(containerTicket);

                Trace(TraceLevels.Detailed, "State " + currentTask.ContainerTicketNewState.ToString() + " saved in database.");
            }
            catch (Exception exc)
            {
                HandleDownloadPostprocessingUnexpectedException(exc);

                //In case of error disable further processing
                return true;
            }
            return base.Postprocessing(czDispatcherTask, result);
        }

        /// <summary>
        /// Translates the local ticket state into the server's status enum, folding several local
        /// states into one server status.
        /// </summary>
        private ContainerStatusEnum GetContainerStatus(QUARORIO.CPTypes.CoZone.JobTicketState jobTicketState)
        {
            // Starts at the enum's zero value, but every branch, default included, overwrites it
            // before the return.
            ContainerStatusEnum outState = new ContainerStatusEnum();

            // Downloaded, Importing and Imported keep their own names; for example, a ticket
            // moving to Imported is sent as ContainerStatusEnum.Imported.
            switch (jobTicketState)
            {
                case QUARORIO.CPTypes.CoZone.JobTicketState.New:
                    outState = ContainerStatusEnum.New;
                    break;
                case QUARORIO.CPTypes.CoZone.JobTicketState.Downloading:
                case QUARORIO.CPTypes.CoZone.JobTicketState.Ready:
                    outState = ContainerStatusEnum.Downloading;
                    break;
                case QUARORIO.CPTypes.CoZone.JobTicketState.Downloaded:
                    outState = ContainerStatusEnum.Downloaded;
                    break;
                case QUARORIO.CPTypes.CoZone.JobTicketState.Importing:
                    outState = ContainerStatusEnum.Importing;
                    break;
                case QUARORIO.CPTypes.CoZone.JobTicketState.Imported:
                    outState = ContainerStatusEnum.Imported;
                    break;
                // Ready (queued for download) is reported to the server as Downloading, Installing
                // and Installed as Finished, Failed and Error as Error; Removed and any unlisted
                // state both go out as InActive.
                case QUARORIO.CPTypes.CoZone.JobTicketState.Installed:
                case QUARORIO.CPTypes.CoZone.JobTicketState.Installing:
                    outState = ContainerStatusEnum.Finished;
                    break;
                case QUARORIO.CPTypes.CoZone.JobTicketState.Failed:
                case QUARORIO.CPTypes.CoZone.JobTicketState.Error:
                    outState = ContainerStatusEnum.Error;
                    break;
                case QUARORIO.CPTypes.CoZone.JobTicketState.Removed:
                    outState = ContainerStatusEnum.InActive;
                    break;
                default:
                    outState = ContainerStatusEnum.InActive;
                    break;
            }
            return outState;
        }
    }
}
