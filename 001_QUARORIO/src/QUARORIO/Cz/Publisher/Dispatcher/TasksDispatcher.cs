/*
 * Runs queued tasks one at a time on a single background thread and hands timer tasks to its
 * DispatcherTimer. A task stays at the head of the queue, retried after its error wait, until its
 * Result is Succeeded. Only then is it dequeued, and the worker waits the task's own
 * WaitingInterval before the next one. The worker ends when it finds the queue empty or the
 * dispatcher disabled, and AddTask starts a new one as needed. Enable must be called before
 * anything is queued; Stop disables the dispatcher, stops the timer and the thread, and empties
 * the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using BasicTools;
using BasicTools.Logging;

using System.Runtime.InteropServices;

namespace QUARORIO.Cz.Publisher.Dispatcher
{
    [ComVisible(false)]
    [Log("Dispatcher")]
    public class TasksDispatcher : TraceBase<TasksDispatcher>
    {
        #region Members
        private object _workingThreadLock = new object();
        private object _workingQueueLock = new object();
        /// <summary>
        /// Guarded by _workingQueueLock; the head is the task being processed, and it stays queued
        /// until it succeeds.
        /// </summary>
        private Queue<Task> _workingQueue;
        private Thread _workingThread;
        /// <summary>
        /// Signalled by StopThread; the worker waits on it between tasks, so setting it cuts any
        /// pending wait short.
        /// </summary>
        private ManualResetEvent _stopThreadEvent = new ManualResetEvent(false);
        private bool _enabled;
        // Set by the worker, under the queue lock, when it finds the queue empty and ends, so a
        // task added while that thread is still alive starts a new worker.
        private bool _workingThreadLeaving;
               
        private DispatcherTimer _timer;
       

        /// <summary>
        /// Used as the pause only after a failed or throwing attempt, on top of that task's
        /// ErrorWaitingTime; after a success the task's own WaitingInterval is used instead.
        /// </summary>
        private int _waitingTime = 500;



        #endregion


        #region TasksDispatcher
        public TasksDispatcher()
        {
            _workingQueue = new Queue<Task>();
            _timer = new DispatcherTimer(this);
        }
        #endregion

        #region Properties


        public bool Enabled
        {
            get { return _enabled; }
        }

        public int WaitingTime
        {
            get { return _waitingTime; }
            set { _waitingTime = value; }
        }

        public DispatcherTimer Timer
        {
            get { return _timer; }
            set { _timer = value; }
        }


        #endregion


        #region Methods
        public void RegisterTask(Task task)
        {
            // Timer tasks never enter the queue; they run on the timer's ticks instead.
            if (task is TimerTask)
            {
                Timer.RegisterTimerTask(task as TimerTask);
                return;
            }
            // Marking it Failed makes a reused task count as pending: the worker dequeues only on
            // Succeeded, and AddTask never merges into a queued task that has succeeded.
            task.Result = TaskResult.Failed;
            AddTask(task);
        }

        /// <summary>
        /// Dropped with an error trace while disabled. A waiting CollectorTask that equals the new
        /// one takes over its items instead of queuing it. Tasks in progress, or already processed
        /// and waiting to be dequeued, are never merged.
        /// </summary>
        public void AddTask(Task task)
        {
            if (!_enabled)
            {
                Trace(TraceLevels.Errors, "Task not added: " + task.GetType());
                return;
            }

            lock (_workingQueueLock)
            {
                bool exists = false;
                foreach (Task t in _workingQueue)
                {
                    // Example: a new CollectorTask equal to a queued one that is neither running
                    // nor succeeded gets its items appended to the queued one and is itself
                    // discarded. Merge always returns true, so the first match ends the search.
                    if (!task.InProgress && !t.InProgress && t.Result != TaskResult.Succeeded && t.Equals(task) && t is CollectorTask)
                    {

                        if ((t as CollectorTask).Merge(task as CollectorTask))
                        {
                            exists = true;
                            Trace(TraceLevels.Debug, "Task exists " + task.GetType());
                            break;
                        }
                    }
                }

                if (!exists)
                {
                    Trace(TraceLevels.Debug, "Add Task " + task.GetType()+" "+_waitingTime);
                    _workingQueue.Enqueue(task);
                }
            }
            // Called even after a merge, so a worker that has ended or is ending is replaced.
            InitWorkingThread();
        }

        public override string ToString()
        {
            return "Tasks";
        }

        /// <summary>
        /// Uses the queue's Contains, so equality is decided by the task's Equals, as for merging.
        /// </summary>
        public bool Contains(Task task)
        {
            bool result;
            lock (_workingQueueLock)
            {
                result = _workingQueue.Contains(task);
            }
            return result;
        }

        /// <summary>
        /// Clears only the queue; a task the worker is processing finishes and is not dequeued
        /// afterwards.
        /// </summary>
        public void Reset()
        {
            Trace(TraceLevels.Debug, "Reset");
            lock (_workingQueueLock)
            {
                _workingQueue.Clear();
            }
        }

        /// <summary>
        /// Sets only the flag; no worker starts until the next AddTask.
        /// </summary>
        public void Enable()
        {
            Trace(TraceLevels.Debug, "Enable");
            _enabled = true;
        }

        /// <summary>
        /// Queued tasks stay; the worker stops at its next loop check, and AddTask refuses new
        /// tasks until Enable is called.
        /// </summary>
        public void Disable()
        {
            Trace(TraceLevels.Debug, "Disable");
            _enabled = false;
        }

        /// <summary>
        /// Disabling first makes AddTask refuse tasks and the worker exit before the thread is
        /// stopped and the queue cleared.
        /// </summary>
        public virtual void Stop()
        {
            Trace(TraceLevels.Debug, "Stop");
            _enabled = false;
            _timer.Stop();
            StopThread();
            Reset();
        }
        #endregion


        #region Internal

        private void InitWorkingThread()
        {
            lock (_workingThreadLock)
            {
                // A live worker that has already decided to leave is not reused, since it will no
                // longer look at the queue.
                if (_workingThread != null && _workingThread.IsAlive && !_workingThreadLeaving)
                {
                    return;
                }
                // Reset so a stop signal left from an earlier StopThread doesn't end the new
                // worker at once.
                _stopThreadEvent.Reset();
                _workingThreadLeaving = false;
                _workingThread = new Thread(RunWorkingThread);
                // The worker takes the caller's culture, so culture-dependent formatting and
                // resources match the caller's.
                _workingThread.CurrentCulture = Thread.CurrentThread.CurrentCulture; 
                _workingThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                _workingThread.Name = "Dispatcher";
                _workingThread.Start();
            }

        }

        private void StopThread()
        {
            Trace(TraceLevels.Debug, "StopThread");
            // Signalled before taking the lock, so a waiting worker wakes and can finish within
            // the join.
            _stopThreadEvent.Set();
            lock (_workingThreadLock)
            {
                if (_workingThread == null)
                {
                    return;
                }
                // Waits up to 1000 ms for the worker; if it is still running, it is aborted.
                if (_workingThread.IsAlive && !_workingThread.Join(1000))
                {
                    Trace(TraceLevels.Debug, "KillThread");
                    _workingThread.Abort();
                }
                _workingThread = null;
            }
        }

        private void RunWorkingThread()
        {
            int nextWaitingTime = 0;
            do
            {
                try
                {
                    // Reset each round so a failed attempt is followed by _waitingTime; a success
                    // overrides it below.
                    nextWaitingTime = _waitingTime;
                    if (!_enabled)
                    {
                        break;
                    }

                    Task task = null;
                    lock (_workingQueueLock)
                    {
                        if (_workingQueue.Count == 0)
                        {
                            Trace(TraceLevels.Debug, "Queue empty");
                            _workingThreadLeaving = true;
                            break;
                        }
                        // Peeked, not dequeued, so the task stays at the head while it runs and
                        // after a failure.
                        task = _workingQueue.Peek();
                    }

                    Trace(TraceLevels.Debug, "Process task: " + task.ToString());
                    try
                    {
                        task.Process();
                    }
                    catch (Exception e)
                    {
                        Logging.LogException(e);
                        // Waits on the stop event, so a Stop cuts the error wait short; continue
                        // then evaluates the loop condition, which returns at once when stopped.
                        _stopThreadEvent.WaitOne(task.ErrorWaitingTime);
                        continue;
                    }
                    // Example: with ErrorWaitingTime 2000 and WaitingTime 500, the head is retried
                    // about 2500 later. A failing head blocks every task behind it until it
                    // succeeds or the queue is reset.
                    if (task.Result != TaskResult.Succeeded)
                    {
                        _stopThreadEvent.WaitOne(task.ErrorWaitingTime);
                        continue;
                    }
                    lock (_workingQueueLock)
                    {
                        // An empty queue here means a Reset cleared it while the task ran.
                        if (_workingQueue.Count == 0)
                        {
                            Trace(TraceLevels.Debug, "Queue empty");
                            _workingThreadLeaving = true;
                            break;
                        }
                        // After a Reset the head can be a task added since; that one still runs.
                        if (_workingQueue.Peek() == task)
                        {
                            _workingQueue.Dequeue();
                        }
                    }
                    // After a success, the task decides how long to wait before the next one.
                    nextWaitingTime = task.WaitingInterval;
                }
                catch (Exception e)
                {
                    // Any other error ends the worker without setting the leaving flag; the dead
                    // thread is replaced on the next AddTask.
                    Logging.LogException(e);
                    break;
                }
            }
            while (!_stopThreadEvent.WaitOne(nextWaitingTime));
        } 

        #endregion
    }
}
