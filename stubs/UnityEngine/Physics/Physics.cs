// Stand-in for the Unity engine: the scene queries of Physics, tested against the world bounds
// (axis-aligned boxes) of the live colliders. A collider is known from the moment it is added;
// the queries see it while it is enabled and its object active. No simulation runs.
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
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~(1 << IgnoreRaycastLayer);
		public const int AllLayers = -1;

		static readonly List<Collider> colliders = new List<Collider>();

		internal static void Register(Collider collider)
		{
			colliders.Add(collider);
		}

		/// <summary>The colliders a query with this mask and trigger rule sees (triggers count under UseGlobal, as by default).</summary>
		static List<Collider> Candidates(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			colliders.RemoveAll(c => c.isDestroyed);
			var found = new List<Collider>();
			foreach (Collider c in colliders)
			{
				if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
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
