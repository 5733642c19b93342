// Stand-in for the Unity engine: ParticleSystem, which emits nothing but keeps its values and its
// time. Its time grows each frame (by Time.deltaTime) while playing; activating its object plays
// it (play on awake) and deactivating stops and clears it. Stand-in default: one 5 s pass, not
// looping, so that a placeholder effect comes to an end.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component, IFrameUpdated
	{
		/// <summary>The main settings, read and written through to the system as in Unity.</summary>
		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system)
			{
				this.system = system;
			}

			public float duration
			{
				get { return system.durationValue; }
				set { system.durationValue = value; }
			}

			public bool loop
			{
				get { return system.loopValue; }
				set { system.loopValue = value; }
			}
		}

		float durationValue = 5f;
		bool loopValue;
		bool playing;
		bool paused;
		bool wasLive;

		internal override void InitClone(GameObject go)
		{
			base.InitClone(go);
			wasLive = false;
			FrameUpdates.Add(this);
		}

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		/// <summary>Seconds since the system started its current pass.</summary>
		public float time { get; set; }

		public bool isPlaying
		{
			get
			{
				Refresh();
				return playing && !paused;
			}
		}

		/// <summary>Plays on activation, stops and clears on deactivation.</summary>
		void Refresh()
		{
			bool live = gameObject.activeInHierarchy;
			if (live && !wasLive)
				Start();
			else if (!live && wasLive)
			{
				playing = paused = false;
				time = 0f;
			}
			wasLive = live;
		}

		void IFrameUpdated.FrameUpdate()
		{
			Refresh();
			if (playing && !paused)
				Advance(Time.deltaTime);
		}

		void Advance(float seconds)
		{
			time += seconds;
			if (time < durationValue)
				return;
			if (loopValue && durationValue > 0f)
				time %= durationValue;
			else
			{
				time = durationValue;
				playing = false;
			}
		}

		void Start()
		{
			if (!playing)
				time = 0f;
			playing = true;
			paused = false;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}

		/// <summary>Starts the system (a playing one goes on); one on an inactive object does nothing.</summary>
		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.Refresh();
				if (system.wasLive)
					system.Start();
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.Refresh();
				system.playing = system.paused = false;
			}
		}

		/// <summary>Whether the system, or with children any of them, is still playing (paused counts).</summary>
		public bool IsAlive(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.Refresh();
				if (system.playing)
					return true;
			}
			return false;
		}

		/// <summary>Moves the time on by t (from 0 when restart), then leaves the system paused.</summary>
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.Refresh();
				if (restart)
					system.time = 0f;
				system.playing = true;
				system.paused = true;
				system.Advance(t);
			}
		}
	}
}
