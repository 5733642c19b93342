// Stand-in for the Unity engine: Animator. There is no state machine here: the current state is
// the one last played, and its time grows each frame (by Time.deltaTime x speed) while the
// animator is enabled and its object active; enabling it again goes back to the default state
// (which has no name). A state lasts as long as the controller's clip of the same name, else 1 s.
// Parameters only keep their values.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int m_Name;
		internal int m_FullPath;
		internal float m_NormalizedTime;

		/// <summary>Whether this is the state of that name, short ("Idle") or with its layer ("Base Layer.Idle").</summary>
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_Name || hash == m_FullPath;
		}

		/// <summary>Time in the state, in state lengths: 1 is one full pass.</summary>
		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}

		/// <summary>The state's tag: states have no tags here.</summary>
		public int tagHash
		{
			get { return 0; }
		}
	}

	public class RuntimeAnimatorController : Object
	{
		/// <summary>
		/// Stand-in: a controller is its clips, which give the length of the states named like them,
		/// and the transitions that a parameter's value starts (scene data the Player registers).
		/// </summary>
		public RuntimeAnimatorController()
		{
			name = "";
		}

		/// <summary>Stand-in: settable.</summary>
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

		internal readonly List<KeyValuePair<KeyValuePair<int, object>, string>> transitions = new List<KeyValuePair<KeyValuePair<int, object>, string>>();

		/// <summary>Stand-in: setting the parameter to the value goes to the state.</summary>
		public void AddTransition(string parameter, object value, string state)
		{
			transitions.Add(new KeyValuePair<KeyValuePair<int, object>, string>(new KeyValuePair<int, object>(Animator.StringToHash(parameter), value), state));
		}
	}

	public class Animator : Behaviour, IFrameUpdated
	{
		const string BaseLayer = "Base Layer.";
		const float DefaultStateLength = 1f;

		static readonly Dictionary<int, string> hashedNames = new Dictionary<int, string>();
		static uint[] crcTable;

		Dictionary<int, object> parameters = new Dictionary<int, object>();
		string stateName;
		int stateHash;
		int stateFullPathHash;
		float stateTime;
		bool stopped;
		bool wasLive;

		internal override void InitClone(GameObject go)
		{
			base.InitClone(go);
			parameters = new Dictionary<int, object>(parameters);
			wasLive = false;
			FrameUpdates.Add(this);
		}

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public bool logWarnings { get; set; } = true;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public bool isInitialized
		{
			get { return isActiveAndEnabled; }
		}

		/// <summary>Root motion of the last frame: none here.</summary>
		public Vector3 deltaPosition
		{
			get { return Vector3.zero; }
		}

		/// <summary>The CRC-32 of the name's UTF-8 bytes.</summary>
		public static int StringToHash(string name)
		{
			if (crcTable == null)
			{
				var table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
				crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			int hash = unchecked((int)(crc ^ 0xFFFFFFFFu));
			hashedNames[hash] = name;
			return hash;
		}

		#region States

		/// <summary>Notices the animator being enabled again, which sends it back to the default state.</summary>
		void Refresh()
		{
			bool live = isActiveAndEnabled;
			if (live && !wasLive)
			{
				stateName = null;
				stateHash = stateFullPathHash = 0;
				stateTime = 0f;
				stopped = false;
			}
			wasLive = live;
		}

		void IFrameUpdated.FrameUpdate()
		{
			Refresh();
			if (wasLive && !stopped)
				stateTime += Time.deltaTime * speed;
		}

		float StateLength
		{
			get
			{
				if (runtimeAnimatorController != null && stateName != null)
					foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
						if (clip != null && clip.name == stateName && clip.length > 0f)
							return clip.length;
				return DefaultStateLength;
			}
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			PlayState(stateName, StringToHash(stateName), normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			string name;
			hashedNames.TryGetValue(stateNameHash, out name);
			PlayState(name, stateNameHash, normalizedTime);
		}

		/// <summary>
		/// Goes to the state at the given normalized time; with none given, a state already
		/// current goes on where it is. An animator that is not enabled and active ignores it.
		/// </summary>
		void PlayState(string name, int hash, float normalizedTime)
		{
			Refresh();
			if (!wasLive)
				return;
			stopped = false;
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (hash == stateHash || hash == stateFullPathHash)
					return;
				normalizedTime = 0f;
			}
			if (name != null)
			{
				int dot = name.LastIndexOf('.');
				stateName = dot >= 0 ? name.Substring(dot + 1) : name;
				stateHash = StringToHash(stateName);
				stateFullPathHash = dot >= 0 ? hash : StringToHash(BaseLayer + name);
			}
			else
			{
				stateName = null;
				stateHash = stateFullPathHash = hash;
			}
			stateTime = normalizedTime * StateLength;
		}

		/// <summary>Holds the current state where it is until the next Play.</summary>
		public void Stop()
		{
			stopped = true;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Refresh();
			return new AnimatorStateInfo { m_Name = stateHash, m_FullPath = stateFullPathHash, m_NormalizedTime = stateTime / StateLength };
		}

		#endregion

		#region Parameters

		T GetParameter<T>(int id)
		{
			object value;
			return parameters.TryGetValue(id, out value) && value is T ? (T)value : default(T);
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { parameters[id] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }

		/// <summary>Moves the value toward the target, reaching it after about dampTime.</summary>
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(id);
			parameters[id] = dampTime > 0f ? current + (value - current) * Mathf.Clamp01(deltaTime / dampTime) : value;
		}

		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { return GetParameter<float>(id); }

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { parameters[id] = value; FollowTransition(id, value); }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { return GetParameter<bool>(id); }

		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { parameters[id] = value; FollowTransition(id, value); }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { return GetParameter<int>(id); }

		/// <summary>A trigger stays set (GetBool answers true) until reset, as no transition uses it up.</summary>
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { parameters[id] = true; FollowTransition(id, true); }

		void FollowTransition(int id, object value)
		{
			if (runtimeAnimatorController == null)
				return;
			foreach (var transition in runtimeAnimatorController.transitions)
				if (transition.Key.Key == id && Equals(transition.Key.Value, value))
					Play(transition.Value);
		}
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { parameters[id] = false; }

		#endregion
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {}
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) {}
	}
}
