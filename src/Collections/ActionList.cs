using System.Collections.Generic;

namespace Collections
{
    /// <summary>
    ///     Indexed list. Reading past the end gives the default value, and setting past the end grows the list,
    ///     so it also serves as a sparse table (ShortcutManager indexes it by key code).
    /// </summary>
    public class ActionList<T> : IGenericIndexed<T>
    {
        private readonly List<T> myItems;

        public ActionList(int capacity)
        {
            myItems = new List<T>(capacity);
        }

        public int size()
        {
            return myItems.Count;
        }

        public bool isEmpty()
        {
            return myItems.Count == 0;
        }

        public T get(int index)
        {
            // Negative indexes also read as the default.
            return index >= 0 && index < myItems.Count ? myItems[index] : default(T);
        }

        public void set(int index, T item)
        {
            // Pads with defaults: set(3, x) on an empty list gives size 4, with 0 to 2 left
            // default.
            while (myItems.Count <= index)
                myItems.Add(default(T));
            myItems[index] = item;
        }

        public void add(T item)
        {
            myItems.Add(item);
        }

        /// <summary>Inserts the item at the index, moving the later items up.</summary>
        public void add(int index, T item)
        {
            // Unlike set, an index past the end throws.
            myItems.Insert(index, item);
        }

        public bool remove(T item)
        {
            return myItems.Remove(item);
        }

        public T removeAt(int index)
        {
            // Unlike get, an out-of-range index throws.
            T item = myItems[index];
            myItems.RemoveAt(index);
            return item;
        }

        public int indexOf(T item)
        {
            return myItems.IndexOf(item);
        }

        public void clear()
        {
            myItems.Clear();
        }

        public void sort(IComparer<T> comparer)
        {
            myItems.Sort(comparer);
        }

        public T[] toArray()
        {
            return myItems.ToArray();
        }

        bool IGenericIndexed<T>.Contains(T item) => myItems.Contains(item);

        int IGenericIndexed<T>.IndexOf(T item) => myItems.IndexOf(item);

        int IGenericIndexed<T>.Capacity() => myItems.Capacity;

        bool IGenericIndexed<T>.HasIndex(int index) => index >= 0 && index < myItems.Count;

        bool IGenericIndexed<T>.IsEmpty() => myItems.Count == 0;

        /// <summary>
        /// Unlike get, an index past the end throws.
        /// </summary>
        T IGenericIndexed<T>.this[int index] => myItems[index];

        List<T> IGenericIndexed<T>.CopyTo(List<T> target)
        {
            // Appends to the target without clearing it.
            target.AddRange(myItems);
            return target;
        }
    }
}
