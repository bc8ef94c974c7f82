/*
 * Runs periodic timer tasks for a TasksDispatcher on a System.Timers.Timer. Registering a task
 * while the dispatcher is enabled adds it once and arms the timer. Each elapsed event calls
 * Process on every registered task under the list lock and then rearms the timer. The first event
 * that finds the list empty discards the timer. Stop empties the list and discards the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

using BasicTools;
using BasicTools.Logging;

using System.Runtime.InteropServices;

namespace QUARORIO.Cz.Publisher.Dispatcher
{
    [ComVisible(false)]
    [Log("Dispatcher")]
    public class DispatcherTimer : TraceBase<DispatcherTimer>
    {
        #region Members

        private List<TimerTask> _registeredTimerTasks = new List<TimerTask>();
        private System.Timers.Timer _aliveTimer;
        private TasksDispatcher _dispatcher;
        /// <summary>
        /// Applied to the timer only when it is armed, so a change takes effect at the next
        /// registration or tick.
        /// </summary>
        private int _timerInterval;
                 

        #endregion

      
        #region DispatcherTimer
        public DispatcherTimer(TasksDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            _timerInterval = 1000;

        } 
        #endregion

        #region Properties

        public int Interval
        {
            get { return _timerInterval; }
            set { _timerInterval = value; }
        }

        #endregion

        #region ToString
        public override string ToString()
        {
            return "Timer";
        } 
        #endregion

        #region Methods

        public bool IsRunning
        {
            get { return _aliveTimer != null; }
        }

        public void RegisterTimerTask(TimerTask task)
        {
            Trace(TraceLevels.Debug, "RegisterTimerTask " + task.ToString());

            // While the dispatcher is disabled the task is dropped, not kept for later.
            if (! _dispatcher.Enabled)
            {
                return;
            }

            lock (_registeredTimerTasks)
            {
                // A task equal to one already registered is ignored, so each task runs once per
                // tick.
                if (_registeredTimerTasks.Contains(task))
                {
                    return;
                }
                _registeredTimerTasks.Add(task);
            }
            InitAliveTimer();
        }

        public void Stop()
        {
            lock (_registeredTimerTasks)
            {
                _registeredTimerTasks.Clear(); 
            }
            StopTimer();
        }

        #endregion

        #region Internal

        /// <summary>
        /// Creates the timer and hooks the handler only once; later calls just reapply Interval and
        /// enable it, which is how ticking resumes after the elapsed handler.
        /// </summary>
        private void InitAliveTimer()
        {
            if (_aliveTimer == null)
            {
                _aliveTimer = new System.Timers.Timer();
                _aliveTimer.Elapsed += new ElapsedEventHandler(_aliveTimer_Elapsed);
            }
            _aliveTimer.Interval = _timerInterval;
            _aliveTimer.Enabled = true;
        }

        /// <summary>
        /// Dropping the reference makes IsRunning false and lets the next registration build a new
        /// timer.
        /// </summary>
        private void StopTimer()
        {
            if (_aliveTimer != null)
            {
                _aliveTimer.Elapsed -= new ElapsedEventHandler(_aliveTimer_Elapsed);
                _aliveTimer.Enabled = false;
                _aliveTimer = null;
            }
        }

        private void _aliveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_registeredTimerTasks)
            {
                if (_registeredTimerTasks.Count == 0)
                {
                    StopTimer();
                    return;
                }
                // Tasks run one after another on the timer's thread while the lock is held, so
                // registering or stopping waits until the whole tick is done.
                foreach (TimerTask task in _registeredTimerTasks)
                {
                    Trace(TraceLevels.Debug, task.ToString()+" Tick "+_aliveTimer.Interval);
                    task.Process();
                }
            }
            InitAliveTimer();
        } 
        #endregion
    }



}
