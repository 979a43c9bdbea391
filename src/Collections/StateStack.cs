using System.Collections.Generic;

namespace Collections
{
    /// <summary>
    ///     History of states holding at most its capacity; when full, the oldest state is dropped.
    /// </summary>
    public class StateStack<T>
    {
        private readonly int myCapacity;
        private readonly LinkedList<T> myStates = new LinkedList<T>();

        public StateStack(int capacity)
        {
            myCapacity = capacity;
        }

        public void add(T state)
        {
            myStates.AddLast(state);
            // With capacity 3, the fourth add drops the first state; with capacity 0 or less,
            // every add is dropped at once.
            if (myStates.Count > myCapacity)
                myStates.RemoveFirst();
        }

        /// <summary>The last added state, or the default value when there is none.</summary>
        public T peek()
        {
            return myStates.Count == 0 ? default(T) : myStates.Last.Value;
        }

        public void clear()
        {
            myStates.Clear();
        }
    }
}
