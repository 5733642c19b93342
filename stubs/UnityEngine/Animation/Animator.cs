// Stand-in for the Unity engine: Animator. The current state's time grows each frame (by
// Time.deltaTime x speed, or Time.unscaledDeltaTime in the UnscaledTime update mode, which runs on
// while the game is paused) while the animator is enabled and its object active; enabling it again
// goes back to the default state. A controller without states (scene data) has only the state last
// played, lasting as long as the controller's clip of the same name, else 1 s, and its transitions
// go to a state as soon as a parameter takes their value. A controller with states (a model's data,
// see RuntimeAnimatorController.Read) runs them as Unity's state machine does, once a frame after
// LateUpdate: its parameters' defaults on enabling; the transitions whose conditions hold (from any
// state first, into the current state only where allowed; triggers used up) and exit times; each
// state's clip with its length and loop; the clip's events sent at their times to the Animator
// object's scripts by name; the states' and sub-state machines' StateMachineBehaviours (one
// instance per Animator); the root motion: deltaPosition from the clip's averageSpeed, handed to
// OnAnimatorMove on the object's scripts, else applied to the transform when applyRootMotion is set.
// No blending: a transition switches at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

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

		internal int m_Tag;

		/// <summary>The hash of the state's tag (0 for none).</summary>
		public int tagHash
		{
			get { return m_Tag; }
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

		internal class State
		{
			public string name;
			public int tag;
			public AnimationClip clip;
			/// <summary>The float parameter that scales the root motion (a blend from a still clip to this one), or 0.</summary>
			public int blendParameter;
			/// <summary>The float parameter the state's speed is multiplied by, or 0.</summary>
			public int speedParameter;
			/// <summary>The sub-state machine holding the state, or null.</summary>
			public string machine;
			public string[] behaviours = new string[0];
		}

		internal class Condition
		{
			public int parameter;
			/// <summary>"trigger", "true", "false", "=", "!=", ">" or "<".</summary>
			public string mode;
			public float threshold;
		}

		internal class Transition
		{
			/// <summary>The states it leaves, or null for any state.</summary>
			public string[] from;
			/// <summary>From any state, whether it may go into the current state again.</summary>
			public bool toSelf;
			public string to;
			/// <summary>The normalized time after which it may be taken, or NaN for none.</summary>
			public float exitTime = float.NaN;
			public Condition[] conditions = new Condition[0];
		}

		internal readonly Dictionary<string, State> states = new Dictionary<string, State>();
		internal readonly Dictionary<string, string[]> machineBehaviours = new Dictionary<string, string[]>();
		internal readonly List<Transition> stateTransitions = new List<Transition>();
		internal readonly Dictionary<int, object> defaultParameters = new Dictionary<int, object>();
		internal string defaultState;

		/// <summary>
		/// Stand-in: a controller from a model's data:
		/// {"default": "State", "parameters": {"Name": default value (number or bool)}, "states": {"State": {"clip": {"length": s, "loop": bool, "rootSpeed": [x, y, z],
		/// "events": [{"time": s, "function": "Name", "int": n, "float": f, "string": "..."}]}, "tag": "Tag",
		/// "blend": "FloatParameter", "speed": "FloatParameter", "machine": "SubStateMachine",
		/// "behaviours": ["StateMachineBehaviourType"]}}, "machines": {"SubStateMachine": ["StateMachineBehaviourType"]},
		/// "transitions": [{"from": ["State"] (none: any state), "to": "State", "exit": normalizedTime, "self": bool,
		/// "when": [["Trigger"], ["Bool", true], ["Int", "=", n], ["Float", ">", f]]}]}.
		/// </summary>
		internal static RuntimeAnimatorController Read(JsonElement json)
		{
			var controller = new RuntimeAnimatorController();
			JsonElement value;
			var clips = new List<AnimationClip>();
			foreach (JsonProperty entry in json.GetProperty("states").EnumerateObject())
			{
				var state = new State { name = entry.Name };
				JsonElement data = entry.Value;
				if (data.TryGetProperty("tag", out value))
					state.tag = Animator.StringToHash(value.GetString());
				if (data.TryGetProperty("blend", out value))
					state.blendParameter = Animator.StringToHash(value.GetString());
				if (data.TryGetProperty("speed", out value))
					state.speedParameter = Animator.StringToHash(value.GetString());
				if (data.TryGetProperty("machine", out value))
					state.machine = value.GetString();
				if (data.TryGetProperty("behaviours", out value))
					state.behaviours = value.EnumerateArray().Select(b => b.GetString()).ToArray();
				if (data.TryGetProperty("clip", out value))
				{
					state.clip = ReadClip(value);
					state.clip.name = entry.Name;
					clips.Add(state.clip);
				}
				controller.states[entry.Name] = state;
				if (controller.defaultState == null)
					controller.defaultState = entry.Name;
			}
			controller.animationClips = clips.ToArray();
			if (json.TryGetProperty("default", out value))
				controller.defaultState = value.GetString();
			if (json.TryGetProperty("parameters", out value))
				foreach (JsonProperty parameter in value.EnumerateObject())
					controller.defaultParameters[Animator.StringToHash(parameter.Name)] = parameter.Value.ValueKind == JsonValueKind.Number
						? (parameter.Value.TryGetInt32(out int number) ? (object)number : parameter.Value.GetSingle())
						: parameter.Value.GetBoolean();
			if (json.TryGetProperty("machines", out value))
				foreach (JsonProperty machine in value.EnumerateObject())
					controller.machineBehaviours[machine.Name] = machine.Value.EnumerateArray().Select(b => b.GetString()).ToArray();
			if (json.TryGetProperty("transitions", out value))
				foreach (JsonElement data in value.EnumerateArray())
				{
					JsonElement field;
					var transition = new Transition { to = data.GetProperty("to").GetString() };
					if (data.TryGetProperty("from", out field))
						transition.from = field.EnumerateArray().Select(f => f.GetString()).ToArray();
					if (data.TryGetProperty("self", out field))
						transition.toSelf = field.GetBoolean();
					if (data.TryGetProperty("exit", out field))
						transition.exitTime = field.GetSingle();
					if (data.TryGetProperty("when", out field))
						transition.conditions = field.EnumerateArray().Select(ReadCondition).ToArray();
					controller.stateTransitions.Add(transition);
				}
			return controller;
		}

		static AnimationClip ReadClip(JsonElement json)
		{
			var clip = new AnimationClip();
			JsonElement value;
			if (json.TryGetProperty("length", out value))
				clip.length = value.GetSingle();
			if (json.TryGetProperty("loop", out value))
				clip.isLooping = value.GetBoolean();
			if (json.TryGetProperty("rootSpeed", out value))
				clip.averageSpeed = new Vector3(value[0].GetSingle(), value[1].GetSingle(), value[2].GetSingle());
			if (json.TryGetProperty("events", out value))
				foreach (JsonElement data in value.EnumerateArray())
				{
					JsonElement field;
					var evt = new AnimationEvent { time = data.GetProperty("time").GetSingle(), functionName = data.GetProperty("function").GetString() };
					if (data.TryGetProperty("int", out field))
						evt.intParameter = field.GetInt32();
					if (data.TryGetProperty("float", out field))
						evt.floatParameter = field.GetSingle();
					if (data.TryGetProperty("string", out field))
						evt.stringParameter = field.GetString();
					clip.AddEvent(evt);
				}
			return clip;
		}

		static Condition ReadCondition(JsonElement json)
		{
			var condition = new Condition { parameter = Animator.StringToHash(json[0].GetString()), mode = "trigger" };
			if (json.GetArrayLength() == 2)
				condition.mode = json[1].GetBoolean() ? "true" : "false";
			else if (json.GetArrayLength() == 3)
			{
				condition.mode = json[1].GetString();
				condition.threshold = json[2].GetSingle();
			}
			return condition;
		}
	}

	/// <summary>The time an Animator runs on: scaled game time, or real time (it runs on while Time.timeScale is 0).</summary>
	public enum AnimatorUpdateMode
	{
		Normal = 0,
		UnscaledTime = 2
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

		RuntimeAnimatorController.State state;
		Dictionary<string, StateMachineBehaviour[]> behaviours = new Dictionary<string, StateMachineBehaviour[]>();
		Vector3 rootDelta;

		internal override void InitClone(GameObject go)
		{
			base.InitClone(go);
			parameters = new Dictionary<int, object>(parameters);
			behaviours = new Dictionary<string, StateMachineBehaviour[]>();
			state = null;
			wasLive = false;
			FrameUpdates.Add(this);
		}

		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }
		public bool applyRootMotion { get; set; }
		public bool logWarnings { get; set; } = true;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public bool isInitialized
		{
			get { return isActiveAndEnabled; }
		}

		/// <summary>Root motion of the last frame, in world space.</summary>
		public Vector3 deltaPosition
		{
			get { return rootDelta; }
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

		#region Frame update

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
				state = null;
				wasLive = true;
				if (HasStates)
					foreach (KeyValuePair<int, object> parameter in runtimeAnimatorController.defaultParameters)
						parameters[parameter.Key] = parameter.Value;
				if (HasStates && runtimeAnimatorController.defaultState != null)
					Enter(runtimeAnimatorController.defaultState, 0f);
			}
			wasLive = live;
		}

		bool HasStates
		{
			get { return runtimeAnimatorController != null && runtimeAnimatorController.states.Count > 0; }
		}

		void IFrameUpdated.FrameUpdate()
		{
			Update(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
		}

		/// <summary>Steps the state machine by deltaTime now (the frame loop steps it once a frame).</summary>
		public void Update(float deltaTime)
		{
			Refresh();
			rootDelta = Vector3.zero;
			if (!wasLive || stopped)
				return;
			if (!HasStates)
			{
				stateTime += deltaTime * speed;
				return;
			}
			TakeTransition();
			if (state == null)
				return;
			float previous = stateTime;
			float step = deltaTime * speed * (state.speedParameter != 0 ? GetFloat(state.speedParameter) : 1f);
			stateTime += step;
			SendEvents(state, previous, stateTime);
			if (state.clip != null)
			{
				float blend = state.blendParameter != 0 ? Mathf.Clamp01(Mathf.Abs(GetFloat(state.blendParameter))) : 1f;
				rootDelta = transform.rotation * (state.clip.averageSpeed * (blend * step));
			}
			MoveRoot();
		}

		#endregion

		#region State machine

		/// <summary>Goes to the state, sending the exits and entries of the behaviours of the states and sub-state machines.</summary>
		void Enter(string name, float normalizedTime)
		{
			RuntimeAnimatorController.State next;
			if (!runtimeAnimatorController.states.TryGetValue(name, out next))
				return;
			RuntimeAnimatorController.State previous = state;
			AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
			if (previous != null)
				foreach (StateMachineBehaviour behaviour in Behaviours("state:" + previous.name, previous.behaviours))
					behaviour.OnStateExit(this, info, 0);
			if (previous != null && previous.machine != null && previous.machine != next.machine)
				foreach (StateMachineBehaviour behaviour in Behaviours("machine:" + previous.machine, MachineBehaviours(previous.machine)))
					behaviour.OnStateMachineExit(this, StringToHash(BaseLayer + previous.machine));
			state = next;
			stateName = next.name;
			stateHash = StringToHash(next.name);
			stateFullPathHash = StringToHash(BaseLayer + (next.machine != null ? next.machine + "." : "") + next.name);
			stateTime = normalizedTime * StateLength;
			if (next.machine != null && (previous == null || previous.machine != next.machine))
				foreach (StateMachineBehaviour behaviour in Behaviours("machine:" + next.machine, MachineBehaviours(next.machine)))
					behaviour.OnStateMachineEnter(this, StringToHash(BaseLayer + next.machine));
			foreach (StateMachineBehaviour behaviour in Behaviours("state:" + next.name, next.behaviours))
				behaviour.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
		}

		string[] MachineBehaviours(string machine)
		{
			string[] names;
			return runtimeAnimatorController.machineBehaviours.TryGetValue(machine, out names) ? names : new string[0];
		}

		/// <summary>This Animator's own instances of the behaviours of a state or sub-state machine.</summary>
		StateMachineBehaviour[] Behaviours(string key, string[] typeNames)
		{
			StateMachineBehaviour[] made;
			if (!behaviours.TryGetValue(key, out made))
			{
				made = typeNames.Select(n => (StateMachineBehaviour)Activator.CreateInstance(FindType(n))).ToArray();
				behaviours[key] = made;
			}
			return made;
		}

		static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
				.First(t => t.Name == name && typeof(StateMachineBehaviour).IsAssignableFrom(t));
		}

		/// <summary>Takes the first transition that may be taken now: from any state first, then from the current one.</summary>
		void TakeTransition()
		{
			float normalized = GetCurrentAnimatorStateInfo(0).normalizedTime;
			foreach (bool fromAny in new[] { true, false })
				foreach (RuntimeAnimatorController.Transition transition in runtimeAnimatorController.stateTransitions)
				{
					if (fromAny != (transition.from == null) || (!fromAny && (state == null || !transition.from.Contains(state.name))))
						continue;
					if (fromAny && state != null && transition.to == state.name && !transition.toSelf)
						continue;
					if (!float.IsNaN(transition.exitTime) && normalized < transition.exitTime)
						continue;
					if (!transition.conditions.All(Holds))
						continue;
					foreach (RuntimeAnimatorController.Condition condition in transition.conditions)
						if (condition.mode == "trigger")
							parameters[condition.parameter] = false;
					Enter(transition.to, 0f);
					return;
				}
		}

		bool Holds(RuntimeAnimatorController.Condition condition)
		{
			object value;
			parameters.TryGetValue(condition.parameter, out value);
			float number = value is int ? (int)value : value is float ? (float)value : 0f;
			switch (condition.mode)
			{
				case "trigger":
				case "true": return value is bool && (bool)value;
				case "false": return !(value is bool && (bool)value);
				case "=": return number == condition.threshold;
				case "!=": return number != condition.threshold;
				case ">": return number > condition.threshold;
				case "<": return number < condition.threshold;
				default: return false;
			}
		}

		/// <summary>Sends the clip's events whose times fall in (from, to] of the state's time (from 0 included), looping clips on each pass.</summary>
		void SendEvents(RuntimeAnimatorController.State current, float from, float to)
		{
			AnimationClip clip = current.clip;
			if (clip == null || clip.length <= 0f)
				return;
			float pass = clip.isLooping ? Mathf.Floor(from / clip.length) * clip.length : 0f;
			for (; pass <= to; pass += clip.length)
			{
				foreach (AnimationEvent evt in clip.events)
				{
					float at = pass + evt.time;
					if ((at > from || (from == 0f && at == 0f)) && at <= to && state == current)
						SendEvent(evt);
				}
				if (!clip.isLooping)
					break;
			}
		}

		/// <summary>Calls the method of the event's name on each script of this object, with the event or the parameter of its type.</summary>
		void SendEvent(AnimationEvent evt)
		{
			foreach (Component c in gameObject.GetComponents<MonoBehaviour>())
			{
				var behaviour = c as MonoBehaviour;
				MethodInfo method = behaviour != null && behaviour.isActiveAndEnabled ? EngineLoop.FindMethod(c.GetType(), evt.functionName) : null;
				if (method == null)
					continue;
				ParameterInfo[] parameterInfos = method.GetParameters();
				object argument = null;
				if (parameterInfos.Length == 1)
				{
					Type type = parameterInfos[0].ParameterType;
					argument = type == typeof(int) ? evt.intParameter : type == typeof(float) ? evt.floatParameter : type == typeof(string) ? (object)evt.stringParameter : evt;
				}
				try
				{
					method.Invoke(c, parameterInfos.Length == 0 ? null : new[] { argument });
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
			}
		}

		/// <summary>OnAnimatorMove on this object's scripts; with none, applyRootMotion moves the transform.</summary>
		void MoveRoot()
		{
			bool handled = false;
			foreach (MonoBehaviour c in gameObject.GetComponents<MonoBehaviour>())
			{
				MethodInfo method = c.isActiveAndEnabled ? EngineLoop.FindMethod(c.GetType(), "OnAnimatorMove") : null;
				if (method == null)
					continue;
				handled = true;
				try
				{
					method.Invoke(c, null);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
			}
			if (!handled && applyRootMotion)
				transform.position += rootDelta;
		}

		#endregion

		#region States

		float StateLength
		{
			get
			{
				if (state != null)
					return state.clip != null && state.clip.length > 0f ? state.clip.length : DefaultStateLength;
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
			if (HasStates && name != null)
			{
				Enter(name.Substring(name.LastIndexOf('.') + 1), normalizedTime);
				return;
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
			return new AnimatorStateInfo { m_Name = stateHash, m_FullPath = stateFullPathHash, m_NormalizedTime = stateTime / StateLength, m_Tag = state != null ? state.tag : 0 };
		}

		#endregion

		#region Parameters

		T GetParameter<T>(int id)
		{
			object value;
			return parameters.TryGetValue(id, out value) && value is T ? (T)value : default(T);
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Refresh(); parameters[id] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }

		/// <summary>Moves the value toward the target, reaching it after about dampTime.</summary>
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			Refresh();
			float current = GetFloat(id);
			parameters[id] = dampTime > 0f ? current + (value - current) * Mathf.Clamp01(deltaTime / dampTime) : value;
		}

		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { return GetParameter<float>(id); }

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Refresh(); parameters[id] = value; FollowTransition(id, value); }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { return GetParameter<bool>(id); }

		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Refresh(); parameters[id] = value; FollowTransition(id, value); }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { return GetParameter<int>(id); }

		/// <summary>A trigger stays set (GetBool answers true) until reset or used up by a state machine's transition.</summary>
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { Refresh(); parameters[id] = true; FollowTransition(id, true); }

		void FollowTransition(int id, object value)
		{
			if (runtimeAnimatorController == null || HasStates)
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
