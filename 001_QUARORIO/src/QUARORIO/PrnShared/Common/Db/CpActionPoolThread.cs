/*
 * Runs DoRegularWork on one background thread in a loop, waiting up to 50 ms on _wake after each
 * round. Stop sets _wake so the loop ends without waiting out the interval, and a handler's
 * exception is logged while the loop goes on.
 */
using System;
using System.Threading;
using BasicTools.Logging;

namespace QUARORIO.PrnShared.Common.Db
{
    /// <summary>
    /// The thread of the action pool: it raises DoRegularWork again and again, a short interval
    /// apart, from Start until Stop.
    /// </summary>
    public class CpActionPoolThread
    {
        private const int IntervalMilliseconds = 50;

        private readonly AutoResetEvent _wake = new AutoResetEvent(false);

        private Thread _thread;

        /// <summary>
        /// Volatile so the loop on the pool thread sees the value Stop writes from another thread.
        /// </summary>
        private volatile bool _stop;

        public event EventHandler DoRegularWork;

        public bool IsRunning
        {
            get { return _thread != null && _thread.IsAlive; }
        }

        public void Start()
        {
            // A second Start while the thread lives does nothing, so only one loop runs at a time.
            if (IsRunning)
                return;

            _stop = false;
            _thread = new Thread(Run) { IsBackground = true, Name = "CpActionPool" };
            _thread.Start();
        }

        /// <summary>
        /// Returns when the thread has ended.
        /// </summary>
        public void Stop()
        {
            _stop = true;
            _wake.Set();
            if (_thread != null)
                _thread.Join();
            _thread = null;
        }

        private void Run()
        {
            while (!_stop)
            {
                // Without this catch, one failing round would end the thread and no later changes
                // would be handled.
                try
                {
                    EventHandler work = DoRegularWork;
                    if (work != null)
                        work(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Logging.LogException(ex);
                }
                _wake.WaitOne(IntervalMilliseconds);
            }
        }
    }
}
