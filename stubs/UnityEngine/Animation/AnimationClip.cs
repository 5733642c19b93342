// Stand-in for the Unity engine: AnimationClip, which holds no curves here, only a length, its
// events, whether it loops and its root's speed; and AnimationEvent, the call a clip makes at a time.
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

		/// <summary>Stand-in: settable (the clip's loop setting).</summary>
		public bool isLooping { get; set; }

		/// <summary>
		/// The root's speed in the model's space, in units a second. Stand-in: settable, and the
		/// root moves at this speed all through the clip (the Animator's deltaPosition).
		/// </summary>
		public Vector3 averageSpeed { get; set; }

		/// <summary>The events, in time order once set.</summary>
		public AnimationEvent[] events
		{
			get { return clipEvents.ToArray(); }
			set { clipEvents = new System.Collections.Generic.List<AnimationEvent>(value); clipEvents.Sort((a, b) => a.time.CompareTo(b.time)); }
		}

		System.Collections.Generic.List<AnimationEvent> clipEvents = new System.Collections.Generic.List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt)
		{
			clipEvents.Add(evt);
			clipEvents.Sort((a, b) => a.time.CompareTo(b.time));
		}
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
