/*
 * Base unit of work for TasksDispatcher and DispatcherTimer: Process runs ProcessInternal, stores
 * its TaskResult and marks the task InProgress meanwhile; subclasses override ProcessInternal, and
 * the dispatcher reads Result to decide whether to retry.
 */
using System;
using System.Runtime.InteropServices;
using BasicTools;
using BasicTools.Logging;

namespace QUARORIO.Cloud.Publisher.Dispatcher
{
    [ComVisible(false)]
    [Log("Task")]
    public class Task : TraceBase<Task>
    {
        /// <summary>
        /// Delay in milliseconds the dispatcher waits after this task succeeds; ErrorWaitingTime is
        /// the wait after a failed or throwing run.
        /// </summary>
        internal int _waitingInterval = 500;

        private int _errorWaitingTime = 1000;
        private bool _inProgress;

        private TaskResult _result;

        public Task()
        {
            
        }

        public bool InProgress
        {
            get
            {
                return _inProgress;
            }
        }

        public TaskResult Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
            }
        }

        public int WaitingInterval
        {
            get
            {
                return _waitingInterval;
            }
            set
            {
                _waitingInterval = value;
            }
        }

        public int ErrorWaitingTime
        {
            get
            {
                return _errorWaitingTime;
            }
            set
            {
                _errorWaitingTime = value;
            }
        }

        /// <summary>
        /// Process the task. If an exception is thrown,
        /// it will be logged and ignored
        /// </summary>
        public virtual void Process()
        {
            _inProgress = true;

            try
            {
                _result = ProcessInternal();
            }
            catch (Exception ex)
            {
                // An exception leaves Result at its previous value, so a task queued through
                // RegisterTask stays Failed and the dispatcher retries it.
                Logging.Log(ex, ColorProofProductThread.DISPATCHER, ToString());
                _inProgress = false;
                return;
            }

            _inProgress = false;
        }

        protected virtual TaskResult ProcessInternal()
        {
            return TaskResult.Succeeded;
        }

        public override bool Equals(object other)
        {
            //one should override when override is used
            if (GetType() != other.GetType())
            {
                return false;
            }

            var task = other as Task;

            if (task == null)
            {
                return false;
            }

            // Two tasks of the same runtime type count as equal when neither or both are in
            // progress; TasksDispatcher and DispatcherTimer use this to find duplicates.
            if (task.InProgress != _inProgress)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
