using System.Runtime.InteropServices;
using BasicTools;
using BasicTools.Logging;
using QUARORIO.Cz.Network.Data;
using QUARORIO.Cz.Publisher.Dispatcher;
using QUARORIO.Cz.Publisher.Interfaces;

namespace QUARORIO.Cz.Publisher.Controller
{
    /// <summary>
    /// One request cycle of a task with the CoZone server: Preprocessing builds _dataObject,
    /// Transmission sends it through the session, Postprocessing consumes the answer. A cycle that
    /// ended with an error the controller has reported is done; one that got no answer, or whose
    /// Postprocessing asks for it, is restarted and fails, so the dispatcher runs it again.
    /// </summary>
    [ComVisible(false)]
    [Log("CoZone")]
    public class CommunicationController<T> : TraceBase<CommunicationController<T>>
    {
        private ICommunicationSession _session;

        protected CpDataObject _dataObject;
        protected bool _isFinishedWithPreprocessingError;
        protected bool _isFinishedWithTransmissionError;

        public void Init(ICommunicationSession session)
        {
            _session = session;
        }

        public TaskResult Process(T task)
        {
            _dataObject = null;
            _isFinishedWithPreprocessingError = false;
            _isFinishedWithTransmissionError = false;

            if (!Preprocessing(task) || _isFinishedWithPreprocessingError)
            {
                Trace(TraceLevels.Warning, "Nothing sent: " + ToString());
                return TaskResult.Succeeded;
            }

            CzResultData result = Transmission(task);
            if (_isFinishedWithTransmissionError)
            {
                return TaskResult.Succeeded;
            }

            if (result == null || !Postprocessing(task, result))
            {
                RestartTask();
                return TaskResult.Failed;
            }
            return TaskResult.Succeeded;
        }

        protected virtual bool Preprocessing(T task)
        {
            return _dataObject != null;
        }

        protected virtual CzResultData Transmission(T task)
        {
            return _session.ExchangeData(_dataObject);
        }

        /// <summary>
        /// True when the cycle is done, false when it must run again.
        /// </summary>
        protected virtual bool Postprocessing(T task, CzResultData result)
        {
            return true;
        }

        protected virtual void RestartTask()
        {
        }
    }
}
