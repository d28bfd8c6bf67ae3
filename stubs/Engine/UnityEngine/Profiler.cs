// Stand-in for the engine's UnityEngine.Profiler (the older, UnityEngine-namespace one): the switches are kept as state
// (no profile is recorded) and the memory getters answer from the runtime's garbage collector.
using System;

namespace UnityEngine
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static bool enableBinaryLog { get; set; }
        public static string logFile { get; set; } = "";

        /// <summary>Bytes held by live managed objects.</summary>
        public static long GetTotalAllocatedMemory() => GC.GetTotalMemory(false);

        /// <summary>Bytes the collector has committed for its heap.</summary>
        public static long GetTotalReservedMemory() => Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GetTotalAllocatedMemory());

        public static long GetTotalUnusedReservedMemory() => Math.Max(0L, GetTotalReservedMemory() - GetTotalAllocatedMemory());

        /// <summary>Size of the managed heap.</summary>
        public static long GetMonoHeapSize() => Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GetTotalAllocatedMemory());
    }
}
