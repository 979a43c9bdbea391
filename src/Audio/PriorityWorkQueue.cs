using System.Collections;
using System.Collections.Generic;

namespace Audio
{
    /// <summary>
    ///     Items kept sorted by a comparer (by their own order when none is given), smallest first; items
    ///     that compare equal keep the order they were added in. Each item is held by a QueueHandle.
    /// </summary>
    public class PriorityWorkQueue
    {
        private readonly List<QueueHandle> myItems = new List<QueueHandle>();
        private readonly IComparer myComparer;

        public PriorityWorkQueue(IComparer comparer = null)
        {
            // Comparer.Default needs items that implement IComparable, or Compare throws.
            myComparer = comparer ?? Comparer.Default;
        }

        public int count()
        {
            return myItems.Count;
        }

        public void clear()
        {
            myItems.Clear();
        }

        public void add(object item)
        {
            // Inserting after the last equal item keeps equal items in the order they were added.
            myItems.Insert(bound(item, true), new QueueHandle(item));
        }

        /// <summary>The handle of the smallest item, or null when empty; the item stays queued.</summary>
        public QueueHandle iterator()
        {
            return myItems.Count > 0 ? myItems[0] : null;
        }

        /// <summary>The handle that follows the given one, or null after the last.</summary>
        public QueueHandle next(QueueHandle handle)
        {
            // A handle that is not queued gives IndexOf -1, so index 0, which the index > 0 test
            // turns into null.
            int index = myItems.IndexOf(handle) + 1;
            return index > 0 && index < myItems.Count ? myItems[index] : null;
        }

        /// <summary>The first handle whose item compares equal to the given one, or null.</summary>
        public QueueHandle ceilSearch(object item)
        {
            // This is the first item not below the given one, so the head of any equal run. It is
            // returned only if it really compares equal.
            int index = bound(item, false);
            return index < myItems.Count && myComparer.Compare(myItems[index].current(), item) == 0 ? myItems[index] : null;
        }

        public void remove(QueueHandle handle)
        {
            myItems.Remove(handle);
        }

        /// <summary>Removes the item itself (not another one that merely compares equal to it).</summary>
        public void remove(object item)
        {
            // Equals is used, not the comparer, so a different item of equal rank is left alone.
            // Only the first match is removed.
            int index = myItems.FindIndex(handle => Equals(handle.current(), item));
            if (index >= 0)
                myItems.RemoveAt(index);
        }

        /// <summary>The index of the first item above the given one (after: true) or not below it.</summary>
        private int bound(object item, bool after)
        {
            // This is a binary search over [low, high). For items 1, 2, 2, 3 and item 2, after
            // false gives 1 and after true gives 3.
            int low = 0, high = myItems.Count;
            while (low < high)
            {
                int middle = (low + high) / 2;
                int order = myComparer.Compare(myItems[middle].current(), item);
                if (order < 0 || after && order == 0)
                    low = middle + 1;
                else
                    high = middle;
            }
            return low;
        }
    }
}
