// Stands in for Unity's UnityEngine.Profiling.Profiler: there is no graphics driver here, so the memory it reports is the
// process's own working set.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetAllocatedMemoryForGraphicsDriver() => System.Environment.WorkingSet;
    }
}
