/*
 * Keeps pooled items in a Guid-keyed dictionary that subclasses fill; both readers lock on that
 * dictionary while they access it.
 */
using System;
using System.Collections.Generic;

using BasicTools;

using CPTools.Pools;

namespace CPTools.Pools.Base
{
    public class PoolBase<T> : TraceBase<PoolBase<T>>, IPool<T>
    {
        public virtual void Init()
        {
        }

        /// <summary>
        /// When the id is absent this returns default(T), which is null for reference types, rather
        /// than throwing.
        /// </summary>
        public T Get(Guid id)
        {
            T retValue;

            lock (_pool)
            {
                if (!_pool.ContainsKey(id))
                {
                    retValue = default(T);
                }
                else
                {
                    retValue = _pool[id];
                }
            }

            return retValue;
        }

        /// <summary>
        /// Builds a new list under the lock, so callers can iterate it while the pool changes; the
        /// items themselves are the same objects.
        /// </summary>
        public List<T> Get()
        {
            lock (_pool)
            {
                List<T> retList = new List<T>();
                retList.AddRange(_pool.Values);
                return retList;
            }
        }

        protected Dictionary<Guid, T> _pool = new Dictionary<Guid, T>();
    }
}
