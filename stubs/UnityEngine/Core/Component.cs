// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke, messages).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Forwards lookups, tags and messages to the owning GameObject. Coroutines, Invoke timers and
	/// enable changes go to EngineLoop, which sends OnEnable and OnDisable and runs the routines on
	/// its own frames.
	/// </summary>
	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;
		internal bool enableSent;

		internal virtual void InitClone(GameObject go)
		{
			owner = go;
			awoken = false;
			enableSent = false;
		}

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public override string name
		{
			get { return owner != null ? owner.name : base.name; }
			set { if (owner != null) owner.name = value; else base.name = value; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag(string value)
		{
			return owner.CompareTag(value);
		}

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
		public void GetComponents<T>(List<T> results) { owner.GetComponents(results); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { owner.GetComponentsInChildren(includeInactive, result); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return owner.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.BroadcastMessage(methodName, parameter, options);
		}
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value)
					return;
				enabledValue = value;
				if (owner != null)
					EngineLoop.RefreshEnabled(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledValue && owner != null && owner.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		#region Coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (owner == null || !owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var method = EngineLoop.FindMethod(GetType(), methodName);
			var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? new object[0] : new[] { value });
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				EngineLoop.StopCoroutine(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			EngineLoop.StopCoroutine(this, routine);
		}

		public void StopCoroutine(string methodName)
		{
			EngineLoop.StopCoroutine(this, methodName);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopAllCoroutines(this);
		}

		#endregion

		#region Invoke

		public void Invoke(string methodName, float time)
		{
			EngineLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EngineLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.CancelInvoke(this, methodName);
		}

		public bool IsInvoking()
		{
			return EngineLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineLoop.IsInvoking(this, methodName);
		}

		#endregion
	}
}
