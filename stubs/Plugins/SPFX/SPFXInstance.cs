// Stand-in for SPFX (an effect player): an effect instance that plays for its Duration of game
// time, may be bound to a target transform, and answers the triggers listed in HandledTriggers
// (a handled trigger ends the play, as a stop trigger fades the effect out). Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace SPFX
{
	public class SPFXInstance : MonoBehaviour
	{
		/// <summary>How long one play lasts, in seconds.</summary>
		public float Duration = 1f;

		/// <summary>Whether enabling the object starts a play.</summary>
		public bool PlayOnEnable = true;

		/// <summary>The triggers this effect answers (KickTrigger returns true for them).</summary>
		public List<int> HandledTriggers = new List<int>();

		float elapsed;

		public bool Playing { get; private set; }

		/// <summary>Whether the last play has come to its end (or none was started).</summary>
		public bool PlayEnded
		{
			get { return !Playing; }
		}

		public Transform TargetTransform { get; set; }
		public Vector3 TargetTransformOffset { get; set; }

		public void Play()
		{
			elapsed = 0f;
			Playing = true;
		}

		public void Stop()
		{
			Playing = false;
		}

		/// <summary>Sends a trigger to the effect; answers whether the effect handles it.</summary>
		public bool KickTrigger(int trigger)
		{
			if (!HandledTriggers.Contains(trigger))
				return false;
			Playing = false;
			return true;
		}

		void OnEnable()
		{
			if (PlayOnEnable)
				Play();
		}

		void OnDisable()
		{
			Playing = false;
		}

		void Update()
		{
			if (!Playing)
				return;
			if (TargetTransform != null)
				transform.position = TargetTransform.position + TargetTransformOffset;
			elapsed += Time.deltaTime;
			if (elapsed >= Duration)
				Playing = false;
		}
	}
}
