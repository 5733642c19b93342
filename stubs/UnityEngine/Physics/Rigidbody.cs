// Stand-in for the Unity engine: Rigidbody. The physics step (once a frame, after FixedUpdate) moves
// each active, non-kinematic body by its velocity over the frame's time, except along the frozen
// position axes, unless the move would bring it into another body (see Physics.WouldCollide): it
// then slides along that body on a free horizontal axis, if one is; there is no gravity, force or
// other collision response.
using System;
using System.Collections.Generic;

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
		static readonly List<Rigidbody> bodies = new List<Rigidbody>();

		internal override void InitClone(GameObject go)
		{
			base.InitClone(go);
			bodies.Add(this);
		}

		/// <summary>The physics step: each body moves by its velocity over deltaTime.</summary>
		internal static void Integrate(float deltaTime)
		{
			bodies.RemoveAll(b => b.isDestroyed);
			foreach (Rigidbody body in bodies.ToArray())
			{
				if (body.isKinematic || !body.gameObject.activeInHierarchy)
					continue;
				Vector3 move = body.velocity * deltaTime;
				if ((body.constraints & RigidbodyConstraints.FreezePositionX) != 0)
					move.x = 0f;
				if ((body.constraints & RigidbodyConstraints.FreezePositionY) != 0)
					move.y = 0f;
				if ((body.constraints & RigidbodyConstraints.FreezePositionZ) != 0)
					move.z = 0f;
				if (move == Vector3.zero)
					continue;
				if (Physics.WouldCollide(body, move))
				{
					// Blocked: it slides along the other body, on the one axis that stays free.
					Vector3 alongX = new Vector3(move.x, 0f, 0f), alongZ = new Vector3(0f, 0f, move.z);
					move = alongX != Vector3.zero && !Physics.WouldCollide(body, alongX) ? alongX : alongZ != Vector3.zero && !Physics.WouldCollide(body, alongZ) ? alongZ : Vector3.zero;
				}
				body.transform.position += move;
			}
		}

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
