using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using QUARORIO.Tools.ControlUtilties;

namespace QUARORIO.Tools.Misc
{
    /// <summary>
    /// Marks a printer model class whose class data (what its static constructor builds) is to be
    /// prepared ahead of its first use. One background thread prepares the enqueued classes, the
    /// highest priority first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PrerequisiteAttribute : Attribute
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<Type, int> _pending = new Dictionary<Type, int>();
        private static Thread _thread;

        /// <summary>
        /// Queues the class, or raises its priority when it waits already.
        /// </summary>
        public static void EnqueuePrerequisiteFor(Type printerClass, int priority)
        {
            lock (_lock)
            {
                int queued;
                if (!_pending.TryGetValue(printerClass, out queued) || queued < priority)
                    _pending[printerClass] = priority;
                if (_thread == null)
                {
                    _thread = new Thread(PrepareAll);
                    _thread.IsBackground = true;
                    _thread.Start();
                }
            }
        }

        /// <summary>
        /// Drops what still waits; with WaitIndefinitely, also waits for the class in preparation.
        /// </summary>
        public static void StopPrerequisiteThread(ShutdownBehaviour behaviour)
        {
            Thread thread;
            lock (_lock)
            {
                _pending.Clear();
                thread = _thread;
            }
            if (thread != null && behaviour == ShutdownBehaviour.WaitIndefinitely)
                thread.Join();
        }

        private static void PrepareAll()
        {
            while (true)
            {
                Type next = null;
                lock (_lock)
                {
                    foreach (KeyValuePair<Type, int> entry in _pending)
                    {
                        if (next == null || entry.Value > _pending[next])
                            next = entry.Key;
                    }
                    if (next == null)
                    {
                        _thread = null;
                        return;
                    }
                    _pending.Remove(next);
                }
                RuntimeHelpers.RunClassConstructor(next.TypeHandle);
            }
        }
    }
}
