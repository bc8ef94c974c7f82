/*
 * Lookup contract for pools: fetch one item by Guid, or all items.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using BasicTools;

namespace CPTools.Pools.Base
{
    public interface IPool<T>
    {
        T Get(Guid id);
        List<T> Get();
    }
}
