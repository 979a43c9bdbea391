// Stands in for Unity's UnityEngine.Random: uniform random numbers.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random myRandom = new System.Random();

        /// <summary>In [0, 1].</summary>
        public static float value => (float)myRandom.NextDouble();
        /// <summary>In [min, max].</summary>
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
