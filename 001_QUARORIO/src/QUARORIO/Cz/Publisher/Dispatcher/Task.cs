/*
 * Base unit of work for the dispatcher: Process marks the task as in progress, runs the
 * overridable ProcessInternal, stores its TaskResult, and clears the flag. Exceptions from
 * ProcessInternal are logged and swallowed, so Result keeps its earlier value. WaitingInterval,
 * default 500, and ErrorWaitingTime, default 1000, are only stored here; subclasses such as
 * ContainerServerTask change the first. Equals treats tasks of the same runtime type and
 * InProgress state as equal.
 */
using System;
using BasicTools.Logging;
using System.Runtime.InteropServices;

namespace QUARORIO.Cz.Publisher.Dispatcher
{
    [ComVisible(false)]
    [Log("Task")]
    public class Task : global::BasicTools.TraceBase<Task>
    {
        #region Attributes

        /// <summary>
        /// Internal rather than private, so subclasses in the assembly such as ContainerServerTask
        /// can set it from their constructors.
        /// </summary>
        internal int _waitingInterval = 500;
        private int _errorWaitingTime = 1000;

        private bool _inProgress;
        private TaskResult _result;

        #endregion

        #region Properties

        public bool InProgress { get { return _inProgress; } }
        public TaskResult Result { get { return _result; } set { _result = value; } }
        public int WaitingInterval { get { return _waitingInterval; } set { _waitingInterval = value; } }
        public int ErrorWaitingTime { get { return _errorWaitingTime; } set { _errorWaitingTime = value; } }

        #endregion

        #region Interface***

        public virtual void Process()
        {
            _inProgress = true;
            try
            {
                _result = ProcessInternal();
            }
            catch (System.Exception ex)
            {
                Logging.Log(ex, ColorProofProductThread.Main, ToString());
                // The flag is cleared on the error path too; otherwise the task would stay
                // reported as in progress.
                _inProgress = false;
                return;
            }

            _inProgress = false;
        }

        /// <summary>
        /// The base version does no work and returns Succeeded. Subclasses override it with the
        /// real action.
        /// </summary>
        protected virtual TaskResult ProcessInternal()
        {
            return TaskResult.Succeeded;
        }

        #endregion

        /// <summary>
        /// Only the runtime type and InProgress are compared, so two idle tasks of the same class
        /// compare equal even when their data differs. Subclasses such as CzContainerStateTask add
        /// their own checks before this one.
        /// </summary>
        public override bool Equals(object other)
        {
            if (GetType() != other.GetType())
            {
                return false;
            }

            Task task = other as Task;

            if (task == null)
            {
                return false;
            }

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
