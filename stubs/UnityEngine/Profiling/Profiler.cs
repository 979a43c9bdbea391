// Stands in for Unity's UnityEngine.Profiling.Profiler: there is no graphics driver here, so it holds no memory.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetAllocatedMemoryForGraphicsDriver() => 0;
    }
}
