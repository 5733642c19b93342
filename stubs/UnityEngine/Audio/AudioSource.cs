// Stand-in for the Unity engine: AudioSource, which plays nothing but keeps its values and its
// play position. Like Unity's audio it runs on unscaled time (Time.timeScale does not slow it).
namespace UnityEngine
{
	public class AudioBehaviour : Behaviour
	{
	}

	public sealed class AudioSource : AudioBehaviour
	{
		bool started;
		bool paused;
		float position;
		float positionStamp;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float spatialBlend { get; set; }

		float ClipLength
		{
			get { return clip != null ? clip.length : 0f; }
		}

		float Position
		{
			get { return started && !paused ? position + (Time.unscaledTime - positionStamp) : position; }
		}

		/// <summary>A clip that has played to its end stops, back at the start.</summary>
		void StopIfFinished()
		{
			if (started && !paused && !loop && ClipLength > 0f && Position >= ClipLength)
				Stop();
		}

		/// <summary>From Play until Stop or Pause, or until the clip's length has passed (a clip of no length plays until stopped).</summary>
		public bool isPlaying
		{
			get
			{
				StopIfFinished();
				return started && !paused && clip != null && isActiveAndEnabled;
			}
		}

		/// <summary>The play position in seconds.</summary>
		public float time
		{
			get
			{
				StopIfFinished();
				float length = ClipLength;
				return loop && length > 0f ? Position % length : Position;
			}
			set
			{
				StopIfFinished();
				position = Mathf.Max(0f, value);
				positionStamp = Time.unscaledTime;
			}
		}

		/// <summary>Plays from the time set while stopped, else from the start.</summary>
		public void Play()
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			StopIfFinished();
			if (started)
				position = 0f;
			started = true;
			paused = false;
			positionStamp = Time.unscaledTime;
		}

		public void Stop()
		{
			started = false;
			paused = false;
			position = 0f;
		}

		public void Pause()
		{
			if (!started || paused)
				return;
			position = Position;
			paused = true;
		}

		public void UnPause()
		{
			if (!paused)
				return;
			paused = false;
			positionStamp = Time.unscaledTime;
		}
	}
}
