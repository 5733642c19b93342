// Stand-in for the Unity engine: the scene queries of Physics, tested against the world bounds
// (axis-aligned boxes) of the live colliders. A collider is known from the moment it is added;
// the queries see it while it is enabled and its object active. No simulation runs, but at the end
// of each frame the trigger contacts are found: a pair of live colliders whose bounds overlap, at
// least one a trigger and at least one with a Rigidbody (not the same one), touches. A pair that
// starts touching gets OnTriggerEnter, one that stops OnTriggerExit (none when a collider is
// disabled or destroyed, as in Unity); each collider's object, and its Rigidbody's object, is sent
// the message with the other collider.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal,
		Ignore,
		Collide
	}

	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
		public Collider collider { get { return m_Collider; } }
		/// <summary>As in Unity, the transform of the collider's rigidbody when it has one.</summary>
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : m_Collider != null ? m_Collider.transform : null; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~(1 << IgnoreRaycastLayer);
		public const int AllLayers = -1;

		static readonly List<Collider> colliders = new List<Collider>();
		static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

		/// <summary>Whether queries see trigger colliders when they ask UseGlobal (the default).</summary>
		public static bool queriesHitTriggers { get; set; } = true;

		internal static void Register(Collider collider)
		{
			colliders.Add(collider);
			// The loop's frame-end hook is cleared when the loop resets, so a collider renews it.
			EngineLoop.OnFrameEnd -= UpdateTriggers;
			EngineLoop.OnFrameEnd += UpdateTriggers;
		}

		#region Triggers

		static void UpdateTriggers()
		{
			colliders.RemoveAll(c => c.isDestroyed);
			var live = new List<Collider>();
			var bodies = new List<Rigidbody>();
			var boxes = new List<Bounds>();
			foreach (Collider c in colliders)
			{
				if (!c.IsLive)
					continue;
				Rigidbody body = c.attachedRigidbody;
				if (body != null && !body.detectCollisions)
					continue;
				live.Add(c);
				bodies.Add(body);
				boxes.Add(c.bounds);
			}
			var now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					if (!live[i].isTrigger && !live[j].isTrigger)
						continue;
					if (bodies[i] == null ? bodies[j] == null : bodies[i] == bodies[j])
						continue;
					if (boxes[i].Intersects(boxes[j]))
						now[PairKey(live[i], live[j])] = new[] { live[i], live[j] };
				}
			}
			Dictionary<long, Collider[]> before = touching;
			touching = now;
			foreach (KeyValuePair<long, Collider[]> pair in now)
				if (!before.ContainsKey(pair.Key))
					SendTrigger("OnTriggerEnter", pair.Value[0], pair.Value[1]);
			foreach (KeyValuePair<long, Collider[]> pair in before)
				if (!now.ContainsKey(pair.Key) && pair.Value[0].IsLive && pair.Value[1].IsLive)
					SendTrigger("OnTriggerExit", pair.Value[0], pair.Value[1]);
		}

		static long PairKey(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		static void SendTrigger(string message, Collider a, Collider b)
		{
			SendTriggerTo(message, a, b);
			SendTriggerTo(message, b, a);
		}

		static void SendTriggerTo(string message, Collider self, Collider other)
		{
			if (self.isDestroyed || other.isDestroyed)
				return;
			EngineLoop.SendMessage(self.gameObject, message, other, false);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject)
				EngineLoop.SendMessage(body.gameObject, message, other, false);
		}

		#endregion

		/// <summary>
		/// Whether moving the body by move would bring one of its solid (non-trigger) colliders into
		/// a solid collider of another body that it does not touch yet: bodies stop against each
		/// other rather than pass through (those already overlapping may move apart, or on).
		/// </summary>
		internal static bool WouldCollide(Rigidbody body, Vector3 move)
		{
			if (!body.detectCollisions)
				return false;
			colliders.RemoveAll(c => c.isDestroyed);
			foreach (Collider own in colliders)
			{
				if (!own.IsLive || own.isTrigger || own.attachedRigidbody != body)
					continue;
				Bounds box = own.bounds;
				var moved = new Bounds(box.center + move, box.size);
				foreach (Collider other in colliders)
				{
					if (!other.IsLive || other.isTrigger)
						continue;
					Rigidbody otherBody = other.attachedRigidbody;
					if (otherBody == null || otherBody == body || !otherBody.detectCollisions)
						continue;
					if (moved.Intersects(other.bounds) && !box.Intersects(other.bounds))
						return true;
				}
			}
			return false;
		}

		/// <summary>The colliders a query with this mask and trigger rule sees (under UseGlobal, triggers count while queriesHitTriggers).</summary>
		static List<Collider> Candidates(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			colliders.RemoveAll(c => c.isDestroyed);
			var found = new List<Collider>();
			foreach (Collider c in colliders)
			{
				if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				if (c.isTrigger && (queryTriggerInteraction == QueryTriggerInteraction.Ignore || queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers))
					continue;
				found.Add(c);
			}
			return found;
		}

		/// <summary>
		/// Slab test of a ray (unit direction) against a box: the distance and the normal of the
		/// face it enters by. A ray starting inside the box does not hit it, as in Unity.
		/// </summary>
		static bool RayHitsBox(Ray ray, Bounds box, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int enterAxis = -1;
			Vector3 origin = ray.origin, direction = ray.direction, min = box.min, max = box.max;
			for (int axis = 0; axis < 3; axis++)
			{
				if (Mathf.Abs(direction[axis]) < 1e-8f)
				{
					if (origin[axis] < min[axis] || origin[axis] > max[axis])
						return false;
					continue;
				}
				float t1 = (min[axis] - origin[axis]) / direction[axis];
				float t2 = (max[axis] - origin[axis]) / direction[axis];
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > enter)
				{
					enter = t1;
					enterAxis = axis;
				}
				exit = Mathf.Min(exit, t2);
			}
			if (enterAxis < 0 || enter < 0f || enter > exit || enter > maxDistance)
				return false;
			distance = enter;
			normal[enterAxis] = direction[enterAxis] > 0f ? -1f : 1f;
			return true;
		}

		static RaycastHit MakeHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			return new RaycastHit { m_Collider = collider, m_Point = point, m_Normal = normal, m_Distance = distance };
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			bool hit = false;
			foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
			{
				float distance;
				Vector3 normal;
				if (RayHitsBox(ray, c.bounds, maxDistance, out distance, out normal) && (!hit || distance < hitInfo.m_Distance))
				{
					hitInfo = MakeHit(c, ray.GetPoint(distance), normal, distance);
					hit = true;
				}
			}
			return hit;
		}

		/// <summary>Sweeps a box along the direction; colliders it overlaps at the start are not hit, as in Unity.</summary>
		public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			// The swept box's own world bounds, added to each collider's, turn the sweep into a ray test.
			var sweptBox = new Bounds(center, Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				var corner = new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z);
				sweptBox.Encapsulate(center + orientation * corner);
			}
			var ray = new Ray(center, direction);
			int count = 0;
			foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
			{
				if (count >= results.Length)
					break;
				Bounds box = c.bounds;
				var grown = new Bounds(box.center, box.size + sweptBox.size);
				float distance;
				Vector3 normal;
				if (RayHitsBox(ray, grown, maxDistance, out distance, out normal))
					results[count++] = MakeHit(c, box.ClosestPoint(ray.GetPoint(distance)), normal, distance);
			}
			return count;
		}

		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			int count = 0;
			foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
			{
				if (count >= results.Length)
					break;
				if (c.bounds.SqrDistance(position) <= radius * radius)
					results[count++] = c;
			}
			return count;
		}
	}
}
