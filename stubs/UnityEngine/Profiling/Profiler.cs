// Stand-in for the Unity engine: the memory figures of UnityEngine.Profiling.Profiler, taken from
// the .NET runtime's heap (a texture counts its pixels at 4 bytes).
using System;

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static uint GetTotalAllocatedMemory()
		{
			return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));
		}

		public static uint GetTotalReservedMemory()
		{
			return (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().TotalCommittedBytes);
		}

		public static int GetRuntimeMemorySize(Object o)
		{
			var texture = o as Texture;
			return texture != null ? texture.width * texture.height * 4 : 0;
		}
	}
}
