/*
 * A pool whose entries are lists of T, one list per Guid.
 */
using System.Collections.Generic;

namespace CPTools.Pools.Base
{
    public class PoolListBase<T> : PoolBase<List<T>>, IPool<List<T>>
    {
        public PoolListBase()
            : base()
        {

        }
    }
}
