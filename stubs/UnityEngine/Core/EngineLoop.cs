// Stand-in for the Unity engine: the player loop. It keeps the live objects, sends the messages
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy) by reflection in
// Unity's order, runs coroutines and Invoke timers, steps the rigidbodies after FixedUpdate,
// destroys objects at the end of the frame and advances Time by a fixed virtual step. The Player
// and the tests drive it with Step/RunFrames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Keeps all of its state in static fields: live GameObjects, components awaiting Start,
	/// coroutines, Invoke entries, destroy queues and end-of-frame actions. Every caller shares one
	/// loop until Reset. Each Step runs the phases in a fixed order, and coroutines are resumed
	/// only in the phase their yield waits for. Unlike Unity, a frame also waits in real time for
	/// network requests marked with BeginIO and EndIO.
	/// </summary>
	public static class EngineLoop
	{
		class InvokeEntry
		{
			public MonoBehaviour target;
			public string methodName;
			public float time;
			public float repeatRate;
		}

		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<Component> pendingStart = new List<Component>();
		/// <summary>The same components as pendingStart, for the per-frame lookups.</summary>
		static readonly HashSet<Component> pendingStartSet = new HashSet<Component>(ReferenceEqualityComparer.Instance);
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> delayedDestroy = new List<KeyValuePair<float, Object>>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static readonly List<Action> endOfFrameActions = new List<Action>();
		static int pendingIO;
		static readonly object ioLock = new object();

		/// <summary>Longest real time a frame waits for outstanding network I/O.</summary>
		public static int IOTimeoutMilliseconds = 30000;

		/// <summary>Called once per frame after LateUpdate (the immediate-mode GUI hooks here).</summary>
		public static event Action OnFrameEnd;

		#region Registry

		internal static void Register(GameObject go)
		{
			gameObjects.Add(go);
		}

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			return gameObjects.Where(g => !g.isDestroyed).ToList();
		}

		/// <summary>Destroys every object and clears the loop, time, input and scenes (a fresh player).</summary>
		public static void Reset()
		{
			foreach (GameObject go in gameObjects.ToList())
				if (!go.isDestroyed && go.transform.parent == null)
					DestroyNow(go);
			gameObjects.Clear();
			pendingStart.Clear();
			pendingStartSet.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			delayedDestroy.Clear();
			endOfFrameActions.Clear();
			OnFrameEnd = null;
			Time.Reset();
			Input.Reset();
			GUIRecord.Reset();
			SceneManager.Reset();
			// pendingIO is left as it is: a request still in flight from before the reset ends with
			// its EndIO, and zeroing the count here would leave it one short from then on.
		}

		#endregion

		#region Messages

		internal static MethodInfo FindMethod(Type type, string methodName)
		{
			string key = type.FullName + ":" + methodName;
			MethodInfo method;
			if (methodCache.TryGetValue(key, out method))
				return method;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
					.OrderBy(m => m.GetParameters().Length)
					.FirstOrDefault();
				if (method != null)
					break;
			}
			methodCache[key] = method;
			return method;
		}

		/// <summary>
		/// In Unity only Start may be a coroutine. Here an Awake or OnEnable that returns an
		/// IEnumerator is started as one too.
		/// </summary>
		static object Call(Component target, string methodName, object argument = null)
		{
			MethodInfo method = FindMethod(target.GetType(), methodName);
			if (method == null)
				return null;
			try
			{
				object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
				if (result is IEnumerator && target is MonoBehaviour && (methodName == "Start" || methodName == "OnEnable" || methodName == "Awake"))
					StartCoroutine((MonoBehaviour)target, (IEnumerator)result, methodName);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		/// <summary>
		/// Takes no SendMessageOptions, so a component without the method is passed over silently.
		/// With RequireReceiver, Unity logs an error when nothing receives the message.
		/// </summary>
		internal static void SendMessage(GameObject go, string methodName, object value, bool broadcast)
		{
			foreach (Component c in go.components.ToList())
				if (c is MonoBehaviour && !c.isDestroyed)
					Call(c, methodName, value);
			if (broadcast)
				foreach (Transform child in go.transform.children.ToList())
					SendMessage(child.gameObject, methodName, value, true);
		}

		/// <summary>Sends a message to every live MonoBehaviour (OnApplicationPause, OnApplicationQuit...).</summary>
		public static void SendToAll(string methodName, object value = null)
		{
			foreach (GameObject go in AllGameObjects())
				if (go.activeInHierarchy)
					SendMessage(go, methodName, value, false);
		}

		internal static void Awaken(Component component)
		{
			if (SceneManager.Building || !component.gameObject.activeInHierarchy)
				return;
			if (!component.awoken)
			{
				component.awoken = true;
				if (component is MonoBehaviour)
				{
					pendingStart.Add(component);
					pendingStartSet.Add(component);
					Call(component, "Awake");
				}
			}
			var behaviour = component as Behaviour;
			if (behaviour != null && !component.isDestroyed && behaviour.isActiveAndEnabled && !component.enableSent)
			{
				component.enableSent = true;
				if (behaviour is MonoBehaviour)
					Call(component, "OnEnable");
			}
		}

		internal static void RefreshEnabled(Behaviour behaviour)
		{
			if (SceneManager.Building)
				return;
			if (behaviour.isActiveAndEnabled)
				Awaken(behaviour);
			else if (behaviour.enableSent)
			{
				behaviour.enableSent = false;
				if (behaviour is MonoBehaviour)
					Call(behaviour, "OnDisable");
			}
		}

		internal static void ActivateHierarchy(GameObject go)
		{
			RefreshActivation(go);
		}

		internal static void RefreshActivation(GameObject go)
		{
			if (SceneManager.Building || go.isDestroyed)
				return;
			bool active = go.activeInHierarchy;
			if (active == go.isActiveInHierarchyCache && !active)
				return;
			go.isActiveInHierarchyCache = active;
			foreach (Component c in go.components.ToList())
			{
				if (c.isDestroyed)
					continue;
				if (active)
					Awaken(c);
				else
				{
					if (c.enableSent)
					{
						c.enableSent = false;
						if (c is MonoBehaviour)
							Call(c, "OnDisable");
					}
					if (c is MonoBehaviour)
						StopAllCoroutines((MonoBehaviour)c);
				}
			}
			foreach (Transform child in go.transform.children.ToList())
				RefreshActivation(child.gameObject);
		}

		#endregion

		#region Destroy

		internal static void DestroyAtEndOfFrame(Object obj)
		{
			if (!destroyQueue.Contains(obj))
				destroyQueue.Add(obj);
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			delayedDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.isDestroyed)
				return;
			var go = obj as GameObject;
			if (go != null)
			{
				// As in the engine, the whole hierarchy is disabled before any of it is destroyed.
				Disable(go);
				foreach (Transform child in go.transform.children.ToList())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList())
					DestroyComponent(c);
				go.isDestroyed = true;
				if (go.transform.parentTransform != null)
					go.transform.parentTransform.children.Remove(go.transform);
				gameObjects.Remove(go);
				return;
			}
			var component = obj as Component;
			if (component != null)
			{
				if (component is Transform)
				{
					DestroyNow(component.gameObject);
					return;
				}
				DestroyComponent(component);
				component.gameObject.components.Remove(component);
				return;
			}
			obj.isDestroyed = true;
		}

		static void Disable(GameObject go)
		{
			foreach (Component c in go.components.ToList())
				if (c.enableSent && !c.isDestroyed)
				{
					c.enableSent = false;
					if (c is MonoBehaviour)
						Call(c, "OnDisable");
				}
			foreach (Transform child in go.transform.children.ToList())
				Disable(child.gameObject);
		}

		static void DestroyComponent(Component c)
		{
			if (c.isDestroyed)
				return;
			if (c.enableSent)
			{
				c.enableSent = false;
				if (c is MonoBehaviour)
					Call(c, "OnDisable");
			}
			if (c is MonoBehaviour)
			{
				StopAllCoroutines((MonoBehaviour)c);
				CancelInvoke((MonoBehaviour)c, null);
				if (c.awoken)
					Call(c, "OnDestroy");
			}
			c.isDestroyed = true;
			pendingStart.Remove(c);
			pendingStartSet.Remove(c);
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutine.stack.Push(routine);
			coroutines.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		internal static void StopCoroutine(Coroutine coroutine)
		{
			coroutine.finished = true;
			coroutines.Remove(coroutine);
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == owner && c.routine == routine).ToList())
				StopCoroutine(c);
		}

		internal static void StopCoroutine(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == owner && c.methodName == methodName).ToList())
				StopCoroutine(c);
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList())
				StopCoroutine(c);
		}

		/// <summary>Runs the coroutine until it yields something that is not yet done.</summary>
		static void Advance(Coroutine coroutine)
		{
			while (!coroutine.finished)
			{
				if (coroutine.waitingOn != null && IsWaiting(coroutine))
					return;
				coroutine.waitingOn = null;
				if (coroutine.stack.Count == 0)
				{
					StopCoroutine(coroutine);
					return;
				}
				IEnumerator top = coroutine.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					StopCoroutine(coroutine);
					return;
				}
				if (coroutine.finished)
					return;
				if (!moved)
				{
					coroutine.stack.Pop();
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator && !(yielded is CustomYieldInstruction))
				{
					coroutine.stack.Push((IEnumerator)yielded);
					continue;
				}
				coroutine.waitingOn = yielded ?? (object)NextFrame;
				coroutine.yieldFrame = Time.frameCount;
				if (yielded is WaitForSeconds)
					coroutine.resumeTime = Time.time + ((WaitForSeconds)yielded).seconds;
				if (yielded is Coroutine && ((Coroutine)yielded).finished)
				{
					coroutine.waitingOn = null;
					continue;
				}
				if (yielded is AsyncOperation || yielded is CustomYieldInstruction)
				{
					if (!IsWaiting(coroutine))
						continue;
				}
				return;
			}
		}

		static readonly object NextFrame = new object();
		static readonly object EndOfFramePhase = new object();
		static object currentPhase;

		/// <summary>
		/// For a yield of null or a WaitForSeconds, the yieldFrame check keeps the coroutine from
		/// resuming in the same frame it yielded. For example, a yield made during frame 5's Update
		/// phase resumes no earlier than frame 6.
		/// </summary>
		static bool IsWaiting(Coroutine coroutine)
		{
			object w = coroutine.waitingOn;
			if (w == NextFrame)
				return currentPhase != NextFrame || coroutine.yieldFrame >= Time.frameCount;
			if (w is WaitForSeconds)
				return currentPhase != NextFrame || coroutine.yieldFrame >= Time.frameCount || Time.time < coroutine.resumeTime;
			if (w is WaitForEndOfFrame)
				return currentPhase != EndOfFramePhase;
			if (w is WaitForFixedUpdate)
				return !(currentPhase is WaitForFixedUpdate);
			if (w is Coroutine)
				return !((Coroutine)w).finished;
			if (w is AsyncOperation)
				return !((AsyncOperation)w).isDone;
			if (w is CustomYieldInstruction)
				return ((CustomYieldInstruction)w).keepWaiting;
			return currentPhase != NextFrame;
		}

		static void RunCoroutines(object phase)
		{
			currentPhase = phase;
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.finished || c.waitingOn == null)
					continue;
				if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
					continue;
				if (!IsWaiting(c))
					Advance(c);
			}
			currentPhase = null;
		}

		#endregion

		#region Invoke

		internal static void AddInvoke(MonoBehaviour target, string methodName, float time, float repeatRate)
		{
			invokes.Add(new InvokeEntry { target = target, methodName = methodName, time = Time.time + time, repeatRate = repeatRate });
		}

		internal static void CancelInvoke(MonoBehaviour target, string methodName)
		{
			invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (methodName == null || i.methodName == methodName));
		}

		internal static bool IsInvoking(MonoBehaviour target, string methodName)
		{
			return invokes.Any(i => ReferenceEquals(i.target, target) && (methodName == null || i.methodName == methodName));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry entry in invokes.ToList())
			{
				if (entry.time > Time.time || !invokes.Contains(entry))
					continue;
				if (entry.repeatRate > 0f)
					entry.time += entry.repeatRate;
				else
					invokes.Remove(entry);
				if (entry.target != null && entry.target.isActiveAndEnabled)
					Call(entry.target, entry.methodName);
			}
		}

		#endregion

		#region Network I/O

		/// <summary>Marks one request in flight: a frame waits (in real time) until it is done.</summary>
		public static void BeginIO()
		{
			Interlocked.Increment(ref pendingIO);
		}

		public static void EndIO()
		{
			lock (ioLock)
			{
				Interlocked.Decrement(ref pendingIO);
				Monitor.PulseAll(ioLock);
			}
		}

		/// <summary>
		/// Unity has no such wait. Here the frame blocks until the in-flight count reaches zero or
		/// IOTimeoutMilliseconds of real time has passed, whichever comes first. It rechecks every
		/// 50 ms and also whenever EndIO pulses.
		/// </summary>
		static void WaitForIO()
		{
			DateTime limit = DateTime.UtcNow.AddMilliseconds(IOTimeoutMilliseconds);
			lock (ioLock)
			{
				while (Volatile.Read(ref pendingIO) > 0 && DateTime.UtcNow < limit)
					Monitor.Wait(ioLock, 50);
			}
		}

		#endregion

		#region Frames

		/// <summary>Runs the given action at the end of the current frame.</summary>
		public static void AtEndOfFrame(Action action)
		{
			endOfFrameActions.Add(action);
		}

		public static void Step()
		{
			WaitForIO();
			Time.Advance();
			foreach (Component c in pendingStart.ToList())
			{
				if (!c.isDestroyed && ((Behaviour)c).isActiveAndEnabled)
				{
					pendingStart.Remove(c);
					pendingStartSet.Remove(c);
					Call(c, "Start");
				}
			}

			foreach (GameObject go in AllGameObjects())
				foreach (Component c in go.components.ToList())
					if (c is MonoBehaviour && ((MonoBehaviour)c).isActiveAndEnabled && !pendingStartSet.Contains(c) && c.awoken)
						Call(c, "FixedUpdate");
			// Unlike Unity, FixedUpdate and this physics step happen exactly once per frame, using
			// the frame's deltaTime. Unity runs them zero or more times per frame at a fixed
			// timestep.
			Rigidbody.Integrate(Time.deltaTime);
			RunCoroutines(new WaitForFixedUpdate());

			ForEachEnabled("Update");
			RunCoroutines(NextFrame);
			RunInvokes();
			ForEachEnabled("LateUpdate");
			if (OnFrameEnd != null)
				OnFrameEnd();
			// OnGUI runs once per frame here, while Unity calls it once per GUI event, which is
			// usually several times a frame.
			GUIRecord.RunPass(() => ForEachEnabled("OnGUI"));
			RunCoroutines(EndOfFramePhase);
			foreach (Action action in endOfFrameActions.ToList())
			{
				endOfFrameActions.Remove(action);
				action();
			}

			foreach (KeyValuePair<float, Object> entry in delayedDestroy.ToList())
			{
				if (entry.Key <= Time.time)
				{
					delayedDestroy.Remove(entry);
					DestroyAtEndOfFrame(entry.Value);
				}
			}
			while (destroyQueue.Count > 0)
			{
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
			Input.EndFrame();
			SceneManager.ProcessPendingLoads();
		}

		static void ForEachEnabled(string message)
		{
			foreach (GameObject go in AllGameObjects())
				foreach (Component c in go.components.ToList())
					if (c is MonoBehaviour && !c.isDestroyed && ((MonoBehaviour)c).isActiveAndEnabled && !pendingStartSet.Contains(c) && c.awoken)
						Call(c, message);
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
				Step();
		}

		/// <summary>Runs frames until the given virtual time has passed.</summary>
		public static void RunSeconds(float seconds)
		{
			float end = Time.unscaledTime + seconds;
			while (Time.unscaledTime < end)
				Step();
		}

		/// <summary>Runs frames until the condition holds, at most maxFrames; answers whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 6000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
					return true;
				Step();
			}
			return condition();
		}

		#endregion
	}
}
