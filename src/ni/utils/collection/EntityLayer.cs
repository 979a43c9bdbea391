using System.Collections.Generic;
using Collections;

namespace ni.utils.collection
{
    /// <summary>
    ///     One layer's entities read as a single collection: the items of its lists one after another,
    ///     always as the lists hold them now.
    /// </summary>
    public class EntityLayer<T> : IIndexedCollection<T>
    {
        private readonly List<T>[] myLists;

        public EntityLayer(List<T>[] lists)
        {
            myLists = lists;
        }

        public int size()
        {
            int count = 0;
            for (int i = 0; i < myLists.Length; i++)
                count += myLists[i].Count;
            return count;
        }

        public T get(int index)
        {
            for (int i = 0; i < myLists.Length; i++)
            {
                if (index < myLists[i].Count)
                    return myLists[i][index];
                index -= myLists[i].Count;
            }
            throw new System.ArgumentOutOfRangeException("index");
        }
    }
}
