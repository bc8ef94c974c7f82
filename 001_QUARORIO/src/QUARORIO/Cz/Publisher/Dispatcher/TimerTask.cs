/*
 * A task that runs only once its interval has passed since it was created or last ran, so the
 * dispatcher timer can call Process on every tick.
 */
using System;
using System.Runtime.InteropServices;

using BasicTools;

namespace QUARORIO.Cz.Publisher.Dispatcher
{
    [ComVisible(false)]
    public class TimerTask : Task
    {
        #region member

        private double _baseInterval;
        private DateTime _currentTime;
        #endregion


        #region TimerTask
        public TimerTask(double interval)
        {
            _baseInterval = interval;
            _currentTime = DateTime.Now;
        }
        #endregion

        #region Properties


        public double Interval
        {
            get { return _baseInterval; }
        }

        public double CurrentTime
        {
            // Milliseconds since creation or the last run.
            get { return (DateTime.Now - _currentTime).TotalMilliseconds; }
        }
        #endregion

        #region Methods

        public override void Process()
        {
            // Example: with an interval of 5000 and ticks every 1000, the ticks at about 1000 to
            // 4000 return early, and the one at about 5000 runs the task and restarts the count.
            if (CurrentTime < _baseInterval)
            {
                return;
            }
            base.Process();
            _currentTime = DateTime.Now;
        } 
        #endregion
    }
}
