// Stand-in for the Unity engine: AudioClip, which holds no samples here, only a length.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip()
		{
			name = "";
		}

		/// <summary>In seconds. Stand-in: settable, as there are no samples to measure.</summary>
		public float length { get; set; }
	}
}
