// Stand-in for the Unity engine: Time on a fixed virtual frame step (1/60 s a frame).
namespace UnityEngine
{
	public static class Time
	{
		public const float FrameStep = 1f / 60f;

		static float scale = 1f;

		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Equal to deltaTime in this stub, unlike Unity, which smooths deltaTime over recent
		/// frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return time; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; private set; }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		internal static float levelLoadTime;

		/// <summary>
		/// Virtual frame time in this stub, unlike Unity's real clock.
		/// </summary>
		public static float realtimeSinceStartup
		{
			get { return unscaledTime; }
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = FrameStep;
			unscaledTime += FrameStep;
			deltaTime = FrameStep * scale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			scale = 1f;
			time = unscaledTime = deltaTime = unscaledDeltaTime = levelLoadTime = 0f;
			frameCount = 0;
		}
	}
}
