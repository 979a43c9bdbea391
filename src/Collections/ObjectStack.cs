using System.Collections.Generic;

namespace Collections
{
    public class ObjectStack<T>
    {
        private readonly Stack<T> myItems = new Stack<T>();

        public void push(T item)
        {
            myItems.Push(item);
        }

        public T pop()
        {
            // Throws InvalidOperationException on an empty stack, unlike value().
            return myItems.Pop();
        }

        /// <summary>The top item, or the default value when the stack is empty.</summary>
        public T value()
        {
            return myItems.Count == 0 ? default(T) : myItems.Peek();
        }
    }
}
