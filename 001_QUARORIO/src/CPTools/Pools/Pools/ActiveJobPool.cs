/*
 * Wraps a tracked print action so that a job list can show its progress, and announces newly
 * started extended print jobs. ActiveJob listens to the action's response and state events. It
 * turns each response into localized status, phase, repetition and copy strings, which
 * GetColumnValue reads back, and raises Changed. Once the action reaches an end state it detaches
 * and raises Completed. ActiveJobPoolFrontend is one shared instance that looks up tracked print
 * actions by job id in the global action pool; its static handlers turn an attached extended print
 * job's first state change into an ActiveJobAdded event.
 */
using System;
using System.Windows.Forms;
using QUARORIO.PrnShared.Common.CpAction;
using QUARORIO.Caching.JobListView;
using QUARORIO.CPTypes.JobList;
using QUARORIO.PrnShared.Api.CpAction;
using QUARORIO.Tools.Attributes;
using QUARORIO.Localized.Resources.Properties;

namespace CPTools.Pools.Pools
{
    #region ActiveJob

    internal class ActiveJob : IActiveJob, IListProperties
    {
        private IcpAction _action;
        private string _localizedStatusString;
        private string _localizedCopyString = string.Empty;
        private string _localizedRepetitionsString;
        private string _phasenMessage = string.Empty;
    
        /// <summary>
        /// A null action throws; otherwise both handlers stay attached until Action_StateChanged
        /// sees an end state.
        /// </summary>
        public ActiveJob(IcpAction action)
        {
            if (action == null)
                throw new ArgumentException();

            _action = action;
            _action.StateChanged += Action_StateChanged;
            _action.Response.Changed += Response_Changed;
        }

        public event EventHandler<ChangedEventArgs> Changed;
        public event EventHandler<ChangedEventArgs> Completed;

        #region IListProperties Members

        /// <summary>
        /// Any unknown column id falls back to the status string.
        /// </summary>
        public string GetColumnValue(string columnID)
        {
            switch (columnID)
            {
                case "statusMsgPrnService":
                    return _localizedStatusString;
                
				case "statusMsgPrnCopyNum":
                    return _localizedCopyString;

				case "phasenMsgPrnService":
					return _phasenMessage;

				case "phasenRepetitionPrnService":
                    return _localizedRepetitionsString;

                default:
                    return _localizedStatusString;
            }
        }

        #endregion

        private void Response_Changed(object sender, ChangedEventArgs<IcpResponse> e)
        {
            QUARORIO.PrnShared.Api.IProgress<CpResponsePhases> progress = e.Current.Progress;
            // Only this response type carries copy counts; for other responses the copy string
            // keeps its previous value.
            Cp05PrintJobResponse progressCpXml = e.Current as Cp05PrintJobResponse;

            if (progress != null)
            {
                _localizedStatusString = QUARORIOPropertyItemCollection.GetLabelForEnum(typeof(CpResponsePhases), progress.Phase.ToString());
                _phasenMessage = progress.PhasenMessage;

                int _phase_repetition = progress.PhasenRepetition;
                int _phase_repetitionsPlanned = progress.PhasenRepetitionsPlanned;
                string s = string.Empty;
                // Repetition text is built only when more than one pass is planned or a later pass
                // is running. For example, in the PRINT phase with 3 planned and repetition 1, the
                // rotations text is formatted with 2 and 3. With 0 planned and repetition 2, the
                // unknown-count variant gets 3 and 0. With 1 planned and repetition 0, s stays
                // empty and the format yields an empty string.
                if ((_phase_repetitionsPlanned > 1) || (_phase_repetition > 0))
                {
                    if (progress.Phase == CpResponsePhases.PRINT)
                        s = _phase_repetitionsPlanned > 0 ?
                            Resources.JobMsg_NumberofRotations : Resources.JobMsg_NumberofRotationsUnknown;
                    else
                        s = _phase_repetitionsPlanned > 0 ?
                            Resources.JobMsg_NumberofLayers : Resources.JobMsg_NumberofLayersUnknown;
                }

                _localizedRepetitionsString = string.Format(s, _phase_repetition + 1, _phase_repetitionsPlanned);
            }

            if (progressCpXml != null)
            {
                //prepare display string with copy number:
                int itemCount = progressCpXml.TotalCopies;
                int itemNr = progressCpXml.CurrentCopy;

                // A single-copy response leaves the copy string as it was, which is empty unless
                // an earlier response had several copies.
                if (itemCount > 1)
                    _localizedCopyString = string.Format(Resources.JobMsg_NumberofCopies, itemNr, itemCount);
            }
            
            // Raised after every response, even one with neither progress nor copy data.
            if (Changed != null)
                Changed(this, new ChangedEventArgs(this));
        }

        private void Action_StateChanged(object sender, StateChangedEventArgs<CpActionState> e)
        {
            // Both handlers are removed and the action reference is dropped before Completed
            // fires, so no Changed follows Completed.
            if (_action.IsInEndState())
            {
                //unregister myself
                _action.Response.Changed -= Response_Changed;
                _action.StateChanged -= Action_StateChanged;
                _action = null;
                if (Completed != null)
                    Completed(this, new ChangedEventArgs(this));
            }
        }
    }

    #endregion


    public class ActiveJobPoolFrontend : IActiveJobPool
    {
        /// <summary>
        /// Built eagerly; Create hands out this instance, and the static handlers raise
        /// ActiveJobAdded on it.
        /// </summary>
        protected static ActiveJobPoolFrontend _singleton = new ActiveJobPoolFrontend();

        protected ActiveJobPoolFrontend()
        {           
        }

        public static IActiveJobPool Create()
        {
            return _singleton;
        }

        public event EventHandler<ActiveJobAddedEventArgs> ActiveJobAdded;

        /// <summary>
        /// The global action pool must already exist. Each hit returns a new wrapper, and an
        /// unknown job id returns null.
        /// </summary>
        public IActiveJob Get(Guid jobId)
        {
            if (QUARORIO.PrnShared.Common.Db.CpActionPoolSingleton.Pool == null)
                throw new InvalidOperationException("Action pool isn't created jet. Call CreateActionPool before.");

            IcpPrintJob prnJob = ((QUARORIO.PrnShared.Common.Db.CpActionClientPool)QUARORIO.PrnShared.Common.Db.CpActionPoolSingleton.Pool).GetTrackedPrintActionByJobId(jobId);
            if (prnJob != null)
                return new ActiveJob(prnJob);
            else
                return null;
        }

        // PrnService + cpXML extended action - wrap it in cp xml property
        internal static void Pool_Attached(object sender, QUARORIO.PrnShared.Common.Db.CpActionPoolBase.NotificationEventArgs e)
        {
			// Attached actions that are not extended print jobs are ignored.
			QUARORIO.PrnShared.Api.CpAction.IcpCp05XmlPrintJob actionPrintJob = e.Action as QUARORIO.PrnShared.Api.CpAction.IcpCp05XmlPrintJob;
            if (actionPrintJob != null)
                actionPrintJob.StateChanged += new EventHandler<StateChangedEventArgs<CpActionState>>(actionPrintJob_StateChanged);
        }

        // PrnService + cpXML extended action
        private static void actionPrintJob_StateChanged(object sender, StateChangedEventArgs<CpActionState> e)
        {
			QUARORIO.PrnShared.Api.CpAction.IcpCp05XmlPrintJob actionPrintJob = sender as QUARORIO.PrnShared.Api.CpAction.IcpCp05XmlPrintJob;
            if (actionPrintJob != null)
            {
                // The handler removes itself first, so each subscription raises ActiveJobAdded
                // once, on the job's first state change.
                actionPrintJob.StateChanged -= actionPrintJob_StateChanged;
                _singleton.OnActiveJobAdded(actionPrintJob.JobId);
            }
        }

        #region Private Methods

        protected void OnActiveJobAdded(Guid jobId)
        {
            if (ActiveJobAdded != null)
                ActiveJobAdded(this, new ActiveJobAddedEventArgs(jobId));
        }

        #endregion
    }
}
