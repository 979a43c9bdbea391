using System.Collections;
using System.Collections.Generic;

namespace Collections
{
    /// <summary>
    ///     Map that keeps its entries in the order they were first set; a missing key reads as the default value.
    /// </summary>
    public class KeyValueMap<K, V> : IEnumerable<KeyValueMap<K, V>.MapEntry>
    {
        /// <summary>
        /// One entry object is shared by the dictionary and the order list, so updating Value in
        /// place keeps both in step.
        /// </summary>
        public class MapEntry
        {
            public readonly K Key;
            public V Value;

            public MapEntry(K key, V value)
            {
                Key = key;
                Value = value;
            }
        }

        /// <summary>
        /// The dictionary gives lookup, and myOrder gives the order; both must hold the same
        /// entries.
        /// </summary>
        private readonly Dictionary<K, MapEntry> myEntries = new Dictionary<K, MapEntry>();
        private readonly List<MapEntry> myOrder = new List<MapEntry>();

        public V get(K key)
        {
            MapEntry entry;
            return myEntries.TryGetValue(key, out entry) ? entry.Value : default(V);
        }

        /// <summary>The value as a T, or T's default when the key is missing or holds another type.</summary>
        public T getValue<T>(K key)
        {
            object value = get(key);
            // `is` is false for null, so a stored null also reads as T's default.
            return value is T ? (T)value : default(T);
        }

        public void set(K key, V value)
        {
            MapEntry entry;
            // An existing key keeps its first position; only its value changes.
            if (myEntries.TryGetValue(key, out entry))
            {
                entry.Value = value;
                return;
            }
            entry = new MapEntry(key, value);
            myEntries.Add(key, entry);
            myOrder.Add(entry);
        }

        /// <summary>The form C# collection initializers call; same as set.</summary>
        public void Add(K key, V value)
        {
            set(key, value);
        }

        public bool containsKey(K key)
        {
            return myEntries.ContainsKey(key);
        }

        public bool remove(K key)
        {
            MapEntry entry;
            if (!myEntries.TryGetValue(key, out entry))
                return false;
            myEntries.Remove(key);
            // Removal from the order list is linear in size.
            myOrder.Remove(entry);
            return true;
        }

        public void clear()
        {
            myEntries.Clear();
            myOrder.Clear();
        }

        public int size()
        {
            return myOrder.Count;
        }

        /// <summary>
        /// set on a new key or remove during enumeration makes the List enumerator throw; updating
        /// an existing key does not.
        /// </summary>
        public IEnumerator<MapEntry> GetEnumerator()
        {
            return myOrder.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
