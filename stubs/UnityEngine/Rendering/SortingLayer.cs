// Stand-in for the Unity engine: SortingLayer (src only declares a field of it).
namespace UnityEngine
{
	public struct SortingLayer
	{
	}
}
