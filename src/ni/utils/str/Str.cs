/*
 * Keeps one shared instance per distinct text in a process-wide table guarded by a single lock, so
 * equal texts can be compared and hashed by reference. create is the only path that makes
 * instances: it looks the text up ordinally and adds it on a miss, updating running totals of
 * characters and the longest length. get only looks up and never adds. split and toLower pass
 * their results back through create, so derived texts are interned too.
 */
using System;
using System.Collections.Generic;

namespace ni.utils.str
{
    /// <summary>
    ///     Interned string: one instance per text, so that equal texts compare and hash by reference.
    /// </summary>
    public sealed class Str : IComparable<Str>, IComparable
    {
        /// <summary>
        /// Ordinal comparer, so texts that differ only in case or culture get separate instances.
        /// </summary>
        private static readonly Dictionary<string, Str> myStrings = new Dictionary<string, Str>(StringComparer.Ordinal);
        private static readonly object myLock = new object();
        /// <summary>
        /// Sum of the lengths of every text interned so far; the getter reads it without taking the
        /// lock.
        /// </summary>
        private static int mySymbolsCount;
        private static int myMaxStrLength;

        /// <summary>
        /// Static field initializers run in textual order, so myStrings and myLock already exist
        /// when create runs here.
        /// </summary>
        public static readonly Str Empty = create(string.Empty);

        public readonly string String;
        private readonly int myHash;

        private Str(string text)
        {
            String = text;
            // Cached once, and equal to the string's own hash of the text.
            myHash = text.GetHashCode();
        }

        public static int StrCount
        {
            get { lock (myLock) return myStrings.Count; }
        }

        public static int SymbolsCount => mySymbolsCount;

        public static int MaxStrLength => myMaxStrLength;

        public static Str create(string text)
        {
            // A null text gives null rather than an instance, so callers must handle null.
            if (text == null)
                return null;
            lock (myLock)
            {
                Str str;
                if (!myStrings.TryGetValue(text, out str))
                {
                    str = new Str(text);
                    myStrings.Add(text, str);
                    // The totals grow only on first insertion, so creating the same text again
                    // leaves them unchanged.
                    mySymbolsCount += text.Length;
                    if (text.Length > myMaxStrLength)
                        myMaxStrLength = text.Length;
                }
                return str;
            }
        }

        /// <summary>The interned instance of a text, or null when none was created.</summary>
        public static Str get(string text)
        {
            if (text == null)
                return null;
            lock (myLock)
            {
                Str str;
                return myStrings.TryGetValue(text, out str) ? str : null;
            }
        }

        public static bool isNullOrEmpty(Str str) => str == null || str.String.Length == 0;

        public Str[] split(params char[] separators)
        {
            // String.Split keeps empty parts: "a;;b" gives three results, the middle one being the
            // interned empty text.
            string[] parts = String.Split(separators);
            var result = new Str[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                result[i] = create(parts[i]);
            return result;
        }

        public Str toLower() => create(String.ToLowerInvariant());

        public bool isValidLocalizationKey() => StringUtils.isValidLocalizationKey(String);

        public string Substring(int startIndex) => String.Substring(startIndex);

        /// <summary>
        /// Ordinal order; any instance sorts after null.
        /// </summary>
        public int CompareTo(Str other) => other == null ? 1 : string.CompareOrdinal(String, other.String);

        public int CompareTo(object obj) => CompareTo(obj as Str);

        /// <summary>
        /// Reference equality is enough because create never makes two instances for the same text.
        /// </summary>
        public override bool Equals(object obj) => ReferenceEquals(this, obj);

        public override int GetHashCode() => myHash;

        public override string ToString() => String;
    }
}
