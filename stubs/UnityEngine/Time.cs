// Stands in for Unity's UnityEngine.Time: game time advanced by the player loop, real time from a stopwatch.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch ourClock = Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>No scene is ever loaded from the build here, so this runs from the start.</summary>
        public static float timeSinceLevelLoad => time;
        public static float realtimeSinceStartup => (float)ourClock.Elapsed.TotalSeconds;

        internal static void advance(float delta)
        {
            deltaTime = delta;
            time += delta;
            frameCount++;
        }
    }
}
