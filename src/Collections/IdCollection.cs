using System;
using System.Collections.Generic;

namespace Collections
{
    /// <summary>
    ///     Resource IDs in ascending order: callers insert at the place <c>BinarySearch</c> gives.
    /// </summary>
    public class IdCollection : List<int>, ICloneable
    {
        public IdCollection()
        {
        }

        /// <summary>
        /// Used only by Clone to copy the IDs.
        /// </summary>
        private IdCollection(IEnumerable<int> ids) : base(ids)
        {
        }

        public object Clone()
        {
            return new IdCollection(this);
        }

        /// <summary>The IDs of both lists, in ascending order, each once.</summary>
        public static IdCollection MergeSorted(IdCollection first, IdCollection second)
        {
            // first must already be ascending; its duplicates are kept.
            IdCollection result = new IdCollection(first);
            foreach (int id in second)
            {
                // IDs already present are skipped: {1,3} merged with {2,3} gives {1,2,3}.
                int index = result.BinarySearch(id);
                if (index < 0)
                {
                    result.Insert(~index, id);
                }
            }
            return result;
        }
    }
}
