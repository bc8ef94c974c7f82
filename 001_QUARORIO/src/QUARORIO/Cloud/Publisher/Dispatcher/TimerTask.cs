/*
 * Task driven by DispatcherTimer ticks: each tick calls Process, which does the work only once the
 * given interval in milliseconds has passed since the last run, or since construction before the
 * first run, and optionally once on the first tick after registration.
 */
using System;
using System.Runtime.InteropServices;
using BasicTools;
using QUARORIO.CPTypes.System;
using System.Threading;

namespace QUARORIO.Cloud.Publisher.Dispatcher
{
    [ComVisible(false)]
    public class TimerTask : Task
    {
        private double _baseInterval;
        private bool _executeOnStart;
       
        private DateTime _currentTime;
        private bool _firstExecution;
        private readonly object _lock = new object();

        public TimerTask(double interval)
        {
            _baseInterval = interval;
            _currentTime = DateTime.UtcNow;
        }

        public TimerTask ExecuteOnStart()
        {
            _executeOnStart = true;
            return this;
        }

        public void RegisteredAtTimer()
        {
            _firstExecution = true;
        }

        private bool IsOnDuty
        {
            get
            {
                if (_firstExecution)
                {
                    _firstExecution = false;

                    if (_executeOnStart)
                    {
                        return true;
                    }
                }

                return (DateTime.UtcNow - _currentTime).TotalMilliseconds >= _baseInterval;
            }
        }

        public override void Process()
        {
            bool lockTaken = false;
            try
            {
                // A zero timeout makes an overlapping tick skip the task while a previous Process
                // still holds the lock; IsOnDuty, which clears the first-run flag, is evaluated
                // only after the lock is taken.
                Monitor.TryEnter(_lock, 0, ref lockTaken);
                if (lockTaken && IsOnDuty)
                {
                    base.Process();
                    // The time is taken after the work, so with an interval of 5000 and the
                    // default 1000 ms tick the task runs on about every fifth tick.
                    _currentTime = DateTime.UtcNow;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lock);
                }
            }
        }
    }
}
