using System;

namespace ni.algo.cache
{
    /// <summary>The arguments of a cache event: the element created, popped from the pool or pushed into it.</summary>
    public class ObjectCacheEventArgs : EventArgs
    {
    }
}
