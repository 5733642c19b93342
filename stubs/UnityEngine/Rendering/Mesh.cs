// Stand-in for the Unity engine: Mesh, which holds no geometry here.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Mesh()
		{
			name = "";
		}
	}
}
