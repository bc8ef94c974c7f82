/*
 * Runs queued Task objects one at a time on a single background thread, oldest first, while
 * TimerTask instances are handed to DispatcherTimer instead. A queued task stays at the head and
 * is retried until its Result is Succeeded, with the task's ErrorWaitingTime and the dispatcher's
 * WaitingTime between tries, and is dequeued only after success. The worker thread ends when it
 * finds the queue empty or the dispatcher disabled, and AddTask starts a new one when needed.
 * Enable must be called before tasks are accepted; Stop disables, stops the timer, ends the thread
 * and empties the queue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using BasicTools;
using BasicTools.Logging;
using CPTools.Pools.Interfaces;


namespace QUARORIO.Cloud.Publisher.Dispatcher
{
    [ComVisible(false)]
    [Log("Dispatcher")]
    public class TasksDispatcher: TraceBase<TasksDispatcher>, ITasksDispatcher, IDisposable
    {
        private readonly Queue<Task> _workingQueue;

        private Thread _workingThread;
        private readonly object _workingThreadLock = new object();
        private object _workingQueueLock = new object();
        private readonly ManualResetEvent _stopThreadEvent = new ManualResetEvent(false);
        // Set by the worker, under the queue lock, when it finds the queue empty and ends, so a
        // task added while that thread is still alive starts a new worker.
        private bool _workingThreadLeaving;

        /// <summary>
        /// When true, an equal idle task already queued makes a new one be dropped; when false,
        /// only CollectorTask instances are combined through Merge, and other equal tasks are
        /// queued again.
        /// </summary>
        private bool _deleteDuplicateTasks;

        private bool _enabled;

        /// <summary>
        /// Default pause in milliseconds between loop passes; after a failure it adds to the task's
        /// ErrorWaitingTime.
        /// </summary>
        private int _waitingTime = 500;

        private DispatcherTimer _timer;
       
       
       
        public TasksDispatcher(bool deleteDuplicateTasks):
            this()
        {
            _deleteDuplicateTasks = deleteDuplicateTasks;
        }
			
        public TasksDispatcher()
        {
              
            _workingQueue = new Queue<Task>();

            _timer = new DispatcherTimer(this);
        }

        public void Dispose()
        {
            Stop();
        }

        // Working queue functions

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
        }

        public int WaitingTime
        {
            get 
            {
                return _waitingTime;
            }
            set
            {
                _waitingTime = value;
            }
        }

        public DispatcherTimer Timer
        {
            get
            {
                return _timer;
            }
            set
            {
                _timer = value;
            }
        }

        public void RegisterTask(Task task)
        {
            if (task is TimerTask)
            {
                Timer.RegisterTimerTask(task as TimerTask);
            }
            else
            {
                // Marking the task as not yet succeeded lets later equal tasks be merged into or
                // dropped against it once it is queued; AddTask called directly keeps whatever
                // Result the task already has.
                task.Result = TaskResult.Failed;
                AddTask(task);
            }
        }

        public void UnregisterTask(Task task)
        {
            if (task is TimerTask)
            {
                Timer.UnregisterTimerTask(task as TimerTask);
            }
        }

        public void AddTasks(List<Task> tasks)
        {
            tasks.ForEach(t=>AddTask(t));
        }

        public void AddTask(Task task)
        {
            // A disabled dispatcher drops the task with only a warning trace; nothing is kept for
            // later.
            if (!_enabled)
            {
                //do nothing
                Trace(TraceLevels.Warning, "Task not added: " + task.GetType());
                return;
            }

            lock (_workingQueueLock)
            {
                bool exists = false;
                foreach (Task t in _workingQueue)
                {
                    // Only idle tasks are compared, so the task being processed, or one that has
                    // succeeded and waits to be dequeued, is never merged into and never causes a
                    // drop.
                    if (!task.InProgress && !t.InProgress && t.Result != TaskResult.Succeeded &&  t.Equals(task))
                    {
                        if (_deleteDuplicateTasks)
                        {
                            exists = true;
                            Trace(TraceLevels.Debug, "Task exists " + task.GetType());
                            break;
                        }
                        else
                        {
                            var colTask = t as CollectorTask;
                            if (colTask != null && colTask.Merge(task as CollectorTask))
                            {
                                exists = true;
                                Trace(TraceLevels.Debug, "Task exists " + task.GetType());
                                break;
                            }
                        }
                    }
                }
                    

                if (!exists)
                {
                        
                    Trace(TraceLevels.Debug, "Add Task " + task.GetType() + " " + _waitingTime);

                    _workingQueue.Enqueue(task);
                }
            }

            // Called even when the task was dropped or merged; it returns at once while a worker
            // is alive and not leaving.
            InitWorkingThread();
        }

        public override string ToString()
        {
            return "Tasks";
        }

        public bool Contains(Task task)
        {
            lock (_workingQueueLock)
            {
                return _workingQueue.Contains(task);
            }
        }

        /// <summary>
        /// True while any task is queued, including the one being processed, since the worker
        /// dequeues only after success.
        /// </summary>
        public bool IsProcessing
        {
            get
            {
                lock (_workingQueueLock)
                {
                    return _workingQueue.Count != 0;
                }
            }
        }

        public void Reset()
        {
            Trace(TraceLevels.Debug, "Reset");

            lock (_workingQueueLock)
            {
                _workingQueue.Clear();
            }
        }

        public void Enable()
        {
            Trace(TraceLevels.Debug, "Enable");
            _enabled = true;
        }

        public void Disable()
        {
            Trace(TraceLevels.Debug, "Disable");
            _enabled = false;
        }

        public virtual void Stop()
        {
            Trace(TraceLevels.Debug, "Stop");
            _enabled = false;

            _timer.Stop();

            StopThread();
            Reset();
        }

        private void InitWorkingThread()
        {

            lock (_workingThreadLock)
            {
                // A live worker is reused unless it has already decided to leave, in which case a
                // new thread starts alongside the ending one.
                if (_workingThread != null && _workingThread.IsAlive && !_workingThreadLeaving)
                    return;

                // The stop event must be cleared, since a previous StopThread leaves it set and
                // the new worker's first wait would end its loop at once.
                _stopThreadEvent.Reset();
                _workingThreadLeaving = false;
                _workingThread = new Thread(RunWorkingThread)
                                     {
                                         CurrentCulture = Thread.CurrentThread.CurrentCulture,
                                         CurrentUICulture = Thread.CurrentThread.CurrentUICulture,
                                         Name = "Dispatcher"
                                     };
                
                _workingThread.Start();
            }
        }

        private void StopThread()
        {
            Trace(TraceLevels.Debug, "StopThread");
            
            // Signalling before taking the lock wakes a worker waiting between tasks, so the join
            // below usually completes within its one second; a worker still busy after that is
            // aborted.
            _stopThreadEvent.Set();
            
            lock (_workingThreadLock)
            {
                
                if (_workingThread == null)
                    return;

                if (_workingThread.IsAlive && !_workingThread.Join(1000))
                {
                    Trace(TraceLevels.Debug, "KillThread");
                    _workingThread.Abort();
                }

                _workingThread = null;
                
                return;
            }
        }

        private void RunWorkingThread()
        {

            int waitingTime = 0;

            do
            {
                try
                {
                    // Reset on every pass, so a failed or throwing task also ends with this wait:
                    // with defaults a failure waits 1000 ms for ErrorWaitingTime, then 500 ms in
                    // the loop condition, so the retry comes about 1500 ms later.
                    waitingTime = _waitingTime;

                    if (!_enabled)
                    {
                        
                        // Leaves without setting _workingThreadLeaving; the next AddTask, which
                        // needs the dispatcher enabled again, starts a new worker once this thread
                        // has ended.
                        break;
                    }


                    Task currentTask = null;
                    //get first task
                    lock (_workingQueueLock)
                    {
                        if (_workingQueue.Count == 0)
                        {
                            Trace(TraceLevels.Debug, "Queue empty");
                            _workingThreadLeaving = true;
                            break;
                        }

                        // The task is only peeked, so it stays in the queue while it runs and
                        // Contains and IsProcessing still see it.
                        currentTask = _workingQueue.Peek();
                    }


                    Trace(TraceLevels.Debug, "Process task: " + currentTask);


                    try
                    {
                        currentTask.Process();
                    }
                    catch(Exception ex)
                    {
                        Logging.LogException(ex);
                        // Waiting on the stop event rather than sleeping lets Stop end the wait
                        // early; continue then reaches the loop condition, whose wait on the
                        // still-set event returns at once and ends the loop.
                        _stopThreadEvent.WaitOne(currentTask.ErrorWaitingTime);
                        continue;
                    }

                    if (currentTask.Result != TaskResult.Succeeded)
                    {
                        _stopThreadEvent.WaitOne(currentTask.ErrorWaitingTime);
                        continue;
                    }


                    //remove current task
                    lock (_workingQueueLock)
                    {
                        if (_workingQueue.Count == 0)
                        {
                            Trace(TraceLevels.Debug, "Queue empty");
                            _workingThreadLeaving = true;
                            break;
                        }

                        // After a Reset the head can be a task added since; that one still runs.
                        if (_workingQueue.Peek() == currentTask)
                        {
                            _workingQueue.Dequeue();
                        }
                    }

                    // After success the next pass waits the task's own WaitingInterval instead of
                    // the dispatcher's WaitingTime.
                    waitingTime = currentTask.WaitingInterval;
                    
                }
                catch (Exception ex)
                {
                    // Any other exception ends the worker without setting _workingThreadLeaving; a
                    // new worker starts on a later AddTask once this thread is no longer alive.
                    Logging.LogException(ex);
                    break;
                }
            }
            while(!_stopThreadEvent.WaitOne(waitingTime));

        }
    }
}
