// Stand-in for the Unity engine: AnimationClip, which holds no curves here, only a length; and
// AnimationEvent, the call a clip makes at a time.
namespace UnityEngine
{
	public class Motion : Object
	{
	}

	public sealed class AnimationClip : Motion
	{
		public AnimationClip()
		{
			name = "";
		}

		/// <summary>In seconds. Stand-in: settable, as there are no curves to measure.</summary>
		public float length { get; set; }
	}

	public sealed class AnimationEvent
	{
		public string functionName { get; set; } = "";
		public string stringParameter { get; set; } = "";
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public float time { get; set; }
	}
}
