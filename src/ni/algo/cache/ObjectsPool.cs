/*
 * Pool backed by a stack of released objects. allocPooledObject pops the most recently released
 * object, or asks the creator for a new one, and then lets the allocator prepare it. dispose runs
 * the disposer and keeps the object only while fewer than the maximum are stored.
 */
using System.Collections.Generic;

namespace ni.algo.cache
{
    /// <summary>
    ///     Keeps up to a given number of released objects for reuse: allocPooledObject takes one back
    ///     (or has the creator make a new one), dispose hands one in.
    /// </summary>
    public class ObjectsPool
    {
        private Stack<object> myPool;
        private string myAllocatorName;
        private int myMaxSize;
        private ICreator myCreator;
        private IAllocator myAllocator;
        private IDisposer myDisposer;

        protected ObjectsPool()
        {
        }

        public ObjectsPool(int size, ICreator creator, IAllocator allocator, IDisposer disposer)
        {
            // The allocator name comes from the creator; the protected constructor lets a subclass
            // call _init with a name of its own.
            _init(creator.getAllocatorName(), size, creator, allocator, disposer);
        }

        protected void _init(string allocatorName, int size, ICreator creator, IAllocator allocator, IDisposer disposer)
        {
            myPool = new Stack<object>(size);
            myAllocatorName = allocatorName;
            myMaxSize = size;
            myCreator = creator;
            myAllocator = allocator;
            myDisposer = disposer;
        }

        public object allocPooledObject()
        {
            // A null or empty allocator name selects the parameterless create.
            object obj = myPool.Count > 0 ? myPool.Pop()
                : string.IsNullOrEmpty(myAllocatorName) ? myCreator.create() : myCreator.create(myAllocatorName);
            myAllocator?.allocate(obj);
            return obj;
        }

        public void dispose(object obj)
        {
            myDisposer?.dispose(obj);
            // With size 2 and two objects already kept, a third still goes through the disposer
            // but is not kept.
            if (myPool.Count < myMaxSize)
                myPool.Push(obj);
        }
    }
}
