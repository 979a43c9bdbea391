// Stands in for Unity's UnityEngine.PlayerPrefs: preferences kept in memory for the run.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> myInts = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => myInts.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => myInts[key] = value;
    }
}
