// Stand-in for the Unity engine: GameObject, a named holder of components in a scene's hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform transformCache;
		internal Scene sceneOf;
		bool activeSelfValue = true;
		internal bool isActiveInHierarchyCache;

		public GameObject() : this("New Game Object") {}

		public GameObject(string name) : this(name, new Type[0]) {}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			sceneOf = SceneManager.LoadingScene ?? SceneManager.GetActiveScene();
			// Every object starts with a RectTransform in this stub, while Unity gives a plain
			// Transform unless RectTransform is among the listed types.
			transformCache = (Transform)CreateComponent(typeof(RectTransform));
			EngineLoop.Register(this);
			isActiveInHierarchyCache = true;
			foreach (Type type in components)
				AddComponent(type);
		}

		internal void InitClone(Scene scene)
		{
			components = new List<Component>();
			sceneOf = scene;
			isActiveInHierarchyCache = false;
			EngineLoop.Register(this);
		}

		internal void MoveToScene(Scene scene)
		{
			sceneOf = scene;
			foreach (Transform child in transform.children)
				child.gameObject.MoveToScene(scene);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return transformCache; }
		}

		public Scene scene
		{
			get { return sceneOf; }
		}

		/// <summary>
		/// Any int is kept here, while Unity only accepts layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public string tag { get; set; } = "Untagged";

		public bool CompareTag(string value)
		{
			return tag == value;
		}

		public bool activeSelf
		{
			get { return activeSelfValue; }
		}

		public bool activeInHierarchy
		{
			get { return !isDestroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value)
				return;
			activeSelfValue = value;
			EngineLoop.RefreshActivation(this);
		}

		#region Components

		Component CreateComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			component.InitClone(this);
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
				return transform;
			if (type.IsAbstract)
				throw new ArgumentException("Cannot add an abstract component: " + type.Name);
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
					if (required != null && GetComponent(required) == null && !required.IsAbstract)
						AddComponent(required);
			Component component = CreateComponent(type);
			if (activeInHierarchy)
				EngineLoop.Awaken(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => !c.isDestroyed && type.IsInstanceOfType(c));
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => !c.isDestroyed && c.GetType().Name == type);
		}

		public T[] GetComponents<T>()
		{
			return GetComponents(typeof(T)).Cast<T>().ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			result.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			found.AddRange(GetComponents(type));
			foreach (Transform child in transform.children.ToList())
				child.gameObject.CollectInChildren(type, includeInactive, found);
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			return GetComponentsInParent(type, false).FirstOrDefault();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
		{
			var found = new List<Component>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					found.AddRange(t.gameObject.GetComponents(type));
			return found.ToArray();
		}

		#endregion

		#region Messages

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// options is not passed on, so no error is raised when nothing receives the message,
			// unlike Unity under RequireReceiver.
			EngineLoop.SendMessage(this, methodName, value, false);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// As in SendMessage, options is dropped here.
			EngineLoop.SendMessage(this, methodName, parameter, true);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		#endregion

		#region Find

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject root in EngineLoop.AllGameObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
				{
					Transform found = root.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1)
						return root;
					if (found != null && found.gameObject.activeInHierarchy)
						return found.gameObject;
				}
				return null;
			}
			return EngineLoop.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return EngineLoop.AllGameObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		#endregion
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
