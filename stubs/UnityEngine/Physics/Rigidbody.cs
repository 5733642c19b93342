// Stand-in for the Unity engine: Rigidbody, which keeps its values; nothing is simulated.
using System;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public bool detectCollisions { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }

		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set
			{
				if (value)
					constraints |= RigidbodyConstraints.FreezeRotation;
				else
					constraints &= ~RigidbodyConstraints.FreezeRotation;
			}
		}

		/// <summary>The position of the body, which is its transform's here.</summary>
		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}
	}
}
