/*
 * Runs registered TimerTask objects from one System.Timers.Timer: each tick calls Process on every
 * registered task, and each task decides for itself whether it is due. Registering starts or
 * restarts the timer, and a tick that finds no tasks stops it, so the timer runs only while tasks
 * exist. Registration is refused while the owning TasksDispatcher is disabled.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using BasicTools;
using BasicTools.Logging;

namespace QUARORIO.Cloud.Publisher.Dispatcher
{
    [ComVisible(false)]
    [Log("Dispatcher")]
    public class DispatcherTimer : TraceBase<DispatcherTimer>
    {
        private System.Timers.Timer _aliveTimer;
        private TasksDispatcher _dispatcher;
        private int _timerInterval;

        private List<TimerTask> _registeredTimerTasks = new List<TimerTask>();


        public DispatcherTimer(TasksDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            // Tick period in milliseconds; a changed Interval takes effect at the next
            // registration, when InitAliveTimer applies it.
            _timerInterval = 1000;
        }

        public int Interval
        {
            get
            {
                return _timerInterval;
            }
            set
            {
                _timerInterval = value;
            }
        }

        public override string ToString()
        {
            return "Timer";
        }

        public bool IsRunning
        {
            get
            {
                return _aliveTimer != null;
            }
        }

        //
        // -> Timer Task
        //

        public void RegisterTimerTask(TimerTask task)
        {
            Trace(TraceLevels.Debug, "RegisterTimerTask " + task.ToString());

            if (!_dispatcher.Enabled)
            {
                //do nothing
                return;
            }

            lock (_registeredTimerTasks)
            {
                // Contains uses Task.Equals, which, unless a subclass overrides it, treats any
                // task of the same runtime type and in-progress state as already registered.
                if (_registeredTimerTasks.Contains(task))
                {
                    return;
                }

                _registeredTimerTasks.Add(task);

                // Flags the first check after registration, so a task set to ExecuteOnStart runs
                // on the next tick.
                task.RegisteredAtTimer();

                InitAliveTimer();
            }
        }

        public void UnregisterTimerTask(TimerTask task)
        {
            Trace(TraceLevels.Debug, "UnregisterTimerTask " + task.ToString());

            lock (_registeredTimerTasks)
            {
                _registeredTimerTasks.Remove(task);
            } 
        }

        public void Stop()
        {
            lock (_registeredTimerTasks)
            {
                _registeredTimerTasks.Clear();

                StopTimer();
            }
        }

        //
        // -> Private members
        //

        private void InitAliveTimer()
        {
            // The timer and its handler are created once; later calls only reapply the interval,
            // which on a running System.Timers.Timer restarts the countdown, so each registration
            // delays the next tick by a full interval.
            if (_aliveTimer == null)
            {
                _aliveTimer = new System.Timers.Timer();
                _aliveTimer.Elapsed += new System.Timers.ElapsedEventHandler(_aliveTimer_Elapsed);

            }

            //reset Interval
            _aliveTimer.Interval = _timerInterval;

            _aliveTimer.Enabled = true;
        }

        private void StopTimer()
        {
            if (_aliveTimer != null)
            {
                _aliveTimer.Elapsed -= new System.Timers.ElapsedEventHandler(_aliveTimer_Elapsed);
                _aliveTimer.Enabled = false;
                _aliveTimer = null;
            }
        }

        private void _aliveTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            List<TimerTask> tasks;

            lock (_registeredTimerTasks)
            {
                // Tasks run from a copy taken under the lock, so registering from other threads is
                // not blocked while tasks run, and the list can change during the loop.
                tasks = new List<TimerTask>(_registeredTimerTasks);

                if (tasks.Count == 0)
                {
                    StopTimer();
                    return;
                }
            }

            foreach (TimerTask task in tasks)
            {
                string interval = "-";
                // StopTimer may have cleared the field from another tick or from Stop, so the
                // interval is read only for the trace line.
                if (_aliveTimer != null)
                {
                    interval = _aliveTimer.Interval.ToString();
                }

                Trace(TraceLevels.Debug, task.ToString() + " Tick " + interval);

                task.Process();
            }
        }
    }
}
