// Stand-in for the Unity engine: Skybox, the component holding a camera's sky material.
namespace UnityEngine
{
	public sealed class Skybox : Behaviour
	{
		public Material material { get; set; }
	}
}
