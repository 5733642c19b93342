// Stand-in for the Unity engine: the colliders. Each keeps its shape and answers its world bounds
// (an axis-aligned box) for the queries of Physics; nothing is simulated.
namespace UnityEngine
{
	public class Collider : Component
	{
		internal override void InitClone(GameObject go)
		{
			base.InitClone(go);
			Physics.Register(this);
		}

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>The Rigidbody on this object or the nearest parent holding one.</summary>
		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}

		public Bounds bounds
		{
			get { return WorldBounds(); }
		}

		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		/// <summary>Whether the queries of Physics see this collider now.</summary>
		internal bool IsLive
		{
			get { return !isDestroyed && enabled && gameObject.activeInHierarchy; }
		}

		internal static float MaxScale(Transform t)
		{
			Vector3 s = t.lossyScale;
			return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds WorldBounds()
		{
			Vector3 half = size * 0.5f;
			var result = new Bounds(transform.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				var corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
				result.Encapsulate(transform.TransformPoint(center + corner));
			}
			return result;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		internal override Bounds WorldBounds()
		{
			float r = radius * MaxScale(transform);
			return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		/// <summary>The capsule's axis: 0 for X, 1 for Y, 2 for Z.</summary>
		public int direction { get; set; } = 1;

		internal override Bounds WorldBounds()
		{
			Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			Vector3 halfSegment = axis * Mathf.Max(0f, height * 0.5f - radius);
			float r = radius * MaxScale(transform);
			var result = new Bounds(transform.TransformPoint(center + halfSegment), Vector3.zero);
			result.Encapsulate(transform.TransformPoint(center - halfSegment));
			result.Expand(2f * r);
			return result;
		}
	}
}
