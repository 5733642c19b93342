// Stand-in for the Unity engine: Camera, with a plain pinhole (or orthographic) projection onto
// Screen.width x Screen.height; nothing is drawn.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		const float DefaultFieldOfView = 60f;

		public float fieldOfView { get; set; } = DefaultFieldOfView;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;

		/// <summary>The viewport on the screen, from 0 to 1.</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (!camera.enabled)
						continue;
					if (camera.CompareTag("MainCamera"))
						return camera;
					// Unlike Unity, where Camera.main is null when no enabled camera is tagged
					// MainCamera, the first enabled untagged camera is returned here.
					if (first == null)
						first = camera;
				}
				return first;
			}
		}

		public void ResetFieldOfView()
		{
			fieldOfView = DefaultFieldOfView;
		}

		Rect PixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		internal float Aspect
		{
			get
			{
				Rect pixels = PixelRect;
				return pixels.height > 0f ? pixels.width / pixels.height : 1f;
			}
		}

		/// <summary>Half the view's height at the given depth.</summary>
		internal float HalfHeightAt(float depth)
		{
			return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeightAt(local.z);
			float halfWidth = halfHeight * Aspect;
			return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeightAt(position.z);
			float halfWidth = halfHeight * Aspect;
			var local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect pixels = PixelRect;
			return new Vector3((position.x - pixels.x) / pixels.width, (position.y - pixels.y) / pixels.height, position.z);
		}

		/// <summary>A ray from the near plane through the screen point.</summary>
		public Ray ScreenPointToRay(Vector3 pos)
		{
			Vector3 viewport = ScreenToViewportPoint(pos);
			Vector3 origin = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}
	}

	public static class GeometryUtility
	{
		/// <summary>The six planes of the camera's view (left, right, bottom, top, near, far), facing inward.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 position = t.position, forward = t.forward, right = t.right, up = t.up;
			Vector3 near = position + forward * camera.nearClipPlane;
			Vector3 far = position + forward * camera.farClipPlane;
			var planes = new Plane[6];
			if (camera.orthographic)
			{
				float halfHeight = camera.orthographicSize;
				float halfWidth = halfHeight * camera.Aspect;
				planes[0] = new Plane(right, position - right * halfWidth);
				planes[1] = new Plane(-right, position + right * halfWidth);
				planes[2] = new Plane(up, position - up * halfHeight);
				planes[3] = new Plane(-up, position + up * halfHeight);
			}
			else
			{
				float tanHeight = camera.HalfHeightAt(1f);
				float tanWidth = tanHeight * camera.Aspect;
				planes[0] = new Plane((right + forward * tanWidth).normalized, position);
				planes[1] = new Plane((-right + forward * tanWidth).normalized, position);
				planes[2] = new Plane((up + forward * tanHeight).normalized, position);
				planes[3] = new Plane((-up + forward * tanHeight).normalized, position);
			}
			planes[4] = new Plane(forward, near);
			planes[5] = new Plane(-forward, far);
			return planes;
		}
	}
}
