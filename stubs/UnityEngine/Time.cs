// Stands in for Unity's UnityEngine.Time: game time and real time both advanced by the player loop, by the frame time the host gives,
// so that a run of frames takes the same time however fast the host plays it.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>No scene is ever loaded from the build here, so this runs from the start.</summary>
        public static float timeSinceLevelLoad => time;
        public static float realtimeSinceStartup { get; private set; }

        internal static void advance(float delta)
        {
            deltaTime = delta;
            time += delta;
            realtimeSinceStartup += delta;
        }
    }
}
