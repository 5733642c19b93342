// Stand-in for the Unity engine: scenes and SceneManager. A scene's content stands in a table that
// the Player registers (scene name -> its root components); loading one makes a GameObject per root,
// fills each root's serialized fields with blank objects of their types (named after the field),
// then sends Awake/OnEnable, as the engine does after reading a scene file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		internal int handle;
		internal string sceneName;
		internal int index;

		public string name { get { return sceneName; } }
		public int buildIndex { get { return index; } }
		/// <summary>
		/// Unlike Unity, where a scene's path is its asset path (such as Assets/Scenes/Name.unity),
		/// the path here is only the scene's name.
		/// </summary>
		public string path { get { return sceneName; } }
		public bool isLoaded { get { return handle != 0 && SceneManager.IsLoaded(handle); } }

		public bool IsValid()
		{
			return handle != 0;
		}

		public GameObject[] GetRootGameObjects()
		{
			int h = handle;
			return EngineLoop.AllGameObjects().Where(g => g.scene.handle == h && g.transform.parent == null).ToArray();
		}

		public override bool Equals(object other)
		{
			return other is Scene && ((Scene)other).handle == handle;
		}

		public override int GetHashCode()
		{
			return handle;
		}

		public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
		public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
	}

	public static class SceneManager
	{
		class Load
		{
			public string name;
			public LoadSceneMode mode;
			public AsyncOperation operation;
			public Scene scene;
		}

		static readonly List<KeyValuePair<string, Type[][]>> table = new List<KeyValuePair<string, Type[][]>>();
		static readonly Dictionary<string, Action<Scene>> configurations = new Dictionary<string, Action<Scene>>();
		static readonly List<Scene> loaded = new List<Scene>();
		static readonly List<Load> pending = new List<Load>();
		static Scene active;
		static int nextHandle = 1;
		internal static bool Building;
		internal static Scene? LoadingScene;
		internal static Scene DontDestroyScene = new Scene { handle = -1, sceneName = "DontDestroyOnLoad", index = -1 };

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		#region Scene table

		/// <summary>Registers a scene (in build order) with the components its root objects hold.</summary>
		public static void RegisterScene(string name, params Type[] rootComponents)
		{
			RegisterScene(name, null, rootComponents.Select(t => new[] { t }).ToArray());
		}

		/// <summary>
		/// Registers a scene whose objects also get the settings that configure gives them (the rest
		/// of the scene's data), after the serialized fields are filled and before Awake. Each root
		/// object holds the components listed for it and is named after the first.
		/// </summary>
		public static void RegisterScene(string name, Action<Scene> configure, params Type[][] rootObjects)
		{
			table.RemoveAll(e => e.Key == name);
			table.Add(new KeyValuePair<string, Type[][]>(name, rootObjects));
			configurations[name] = configure;
		}

		/// <summary>Clears the scene table and the loaded scenes.</summary>
		public static void ClearTable()
		{
			table.Clear();
			configurations.Clear();
		}

		internal static void Reset()
		{
			loaded.Clear();
			pending.Clear();
			active = new Scene();
			Building = false;
			LoadingScene = null;
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
		}

		internal static bool IsLoaded(int handle)
		{
			return handle == -1 || loaded.Any(s => s.handle == handle);
		}

		#endregion

		public static int sceneCount
		{
			get { return loaded.Count; }
		}

		public static int sceneCountInBuildSettings
		{
			get { return table.Count; }
		}

		public static Scene GetActiveScene()
		{
			return active;
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded)
				return false;
			Scene previous = active;
			active = scene;
			if (activeSceneChanged != null)
				activeSceneChanged(previous, scene);
			return true;
		}

		public static Scene GetSceneAt(int index)
		{
			return loaded[index];
		}

		/// <summary>A loaded scene, else one being loaded (valid but not yet loaded), as in Unity.</summary>
		public static Scene GetSceneByName(string name)
		{
			return loaded.Concat(pending.Select(p => p.scene)).FirstOrDefault(s => s.name == name);
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			return loaded.FirstOrDefault(s => s.buildIndex == buildIndex);
		}

		static string NameOf(int buildIndex)
		{
			if (buildIndex < 0 || buildIndex >= table.Count)
				throw new ArgumentException("Scene with build index " + buildIndex + " is not in the scene table");
			return table[buildIndex].Key;
		}

		#region Loading

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			LoadScene(NameOf(sceneBuildIndex), mode);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			LoadSceneAsync(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			return LoadSceneAsync(NameOf(sceneBuildIndex), mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!table.Any(e => e.Key == sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the scene table");
				return null;
			}
			var operation = new AsyncOperation();
			// Progress takes one of two fixed values: 0.9 while allowSceneActivation is false,
			// where Unity also stops, or else 0.5 until the load runs at the frame's end, whereas
			// Unity's figure climbs as the scene is read.
			operation.progressCheck = () => operation.allowSceneActivation ? 0.5f : 0.9f;
			int index = table.FindIndex(e => e.Key == sceneName);
			var scene = new Scene { handle = nextHandle++, sceneName = sceneName, index = index };
			pending.Add(new Load { name = sceneName, mode = mode, operation = operation, scene = scene });
			return operation;
		}

		/// <summary>
		/// Unlike Unity, which unloads over later frames, the scene's objects are destroyed and
		/// sceneUnloaded is raised before this returns, and the operation comes back already
		/// completed.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			Scene scene = GetSceneByName(sceneName);
			if (scene.IsValid())
				Unload(scene);
			return new AsyncOperation { completed = true };
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (scene.IsValid())
				Unload(scene);
			return new AsyncOperation { completed = true };
		}

		static void Unload(Scene scene)
		{
			foreach (GameObject root in scene.GetRootGameObjects())
				EngineLoop.DestroyNow(root);
			loaded.RemoveAll(s => s.handle == scene.handle);
			if (active.handle == scene.handle)
				active = loaded.Count > 0 ? loaded[0] : new Scene();
			if (sceneUnloaded != null)
				sceneUnloaded(scene);
		}

		/// <summary>Carries out the loads asked for during the frame (called at the frame's end).</summary>
		internal static void ProcessPendingLoads()
		{
			while (pending.Count > 0 && pending[0].operation.allowSceneActivation)
			{
				Load load = pending[0];
				pending.RemoveAt(0);
				DoLoad(load.scene, load.mode);
				load.operation.completed = true;
			}
		}

		static void DoLoad(Scene newScene, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (Scene scene in loaded.ToList())
					Unload(scene);

			int index = newScene.index;
			loaded.Add(newScene);
			if (mode == LoadSceneMode.Single || !active.IsValid())
				active = newScene;

			var roots = new List<GameObject>();
			Building = true;
			LoadingScene = newScene;
			try
			{
				foreach (Type[] components in table[index].Value)
				{
					var go = new GameObject(components[0].Name);
					foreach (Type type in components)
						go.AddComponent(type);
					roots.Add(go);
				}
				List<Component> rootComponents = roots.SelectMany(g => g.GetComponents<Component>()).ToList();
				foreach (Component c in rootComponents)
					FillSerializedFields(c, c.transform, rootComponents, new List<Type> { c.GetType() });
				Action<Scene> configure;
				if (configurations.TryGetValue(newScene.name, out configure) && configure != null)
					configure(newScene);
			}
			finally
			{
				Building = false;
				LoadingScene = null;
			}
			Time.levelLoadTime = Time.time;
			foreach (GameObject go in roots)
				EngineLoop.RefreshActivation(go);
			if (sceneLoaded != null)
				sceneLoaded(newScene, mode);
		}

		/// <summary>
		/// How deep blank objects are made in blank objects (a prefab's prefab's field...); a type
		/// already being filled further up is not made again in itself.
		/// </summary>
		const int MaxFillDepth = 6;

		static bool IsSerialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
				return false;
			// Unlike Unity, which still saves a field marked HideInInspector and only hides it,
			// such a field is left untouched here.
			if (field.IsDefined(typeof(HideInInspector), true))
				return false;
			return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
		}

		/// <summary>Gives each serialized field that holds nothing a blank object of its type.</summary>
		static void FillSerializedFields(object target, Transform parent, List<Component> roots, List<Type> chain)
		{
			for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(field))
						continue;
					object value = field.GetValue(target);
					if (value != null && !(value is Object && !(Object)value))
						continue;
					object blank = MakeBlank(field.FieldType, field.Name, parent, roots, chain);
					if (blank != null)
						field.SetValue(target, blank);
				}
			}
		}

		static object MakeBlank(Type type, string name, Transform parent, List<Component> roots, List<Type> chain)
		{
			if (type == typeof(string))
				return "";
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (type == typeof(GameObject))
			{
				var go = new GameObject(name);
				go.transform.SetParent(parent, false);
				return go;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				// Where Unity restores the reference saved in the scene, a component field here
				// gets the first root component of a fitting type, or else a new child object
				// carrying one; a Transform field always gets a new child.
				Component root = typeof(Transform).IsAssignableFrom(type) ? null : roots.FirstOrDefault(c => type.IsInstanceOfType(c));
				if (root != null)
					return root;
				if (type.IsAbstract || chain.Count > MaxFillDepth || chain.Contains(type))
					return null;
				var go = new GameObject(name);
				go.transform.SetParent(parent, false);
				Component component = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
				FillSerializedFields(component, go.transform, roots, new List<Type>(chain) { type });
				return component;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
					return null;
				var asset = (Object)Activator.CreateInstance(type);
				asset.name = name;
				return asset;
			}
			if (type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && chain.Count <= MaxFillDepth && !chain.Contains(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object instance = Activator.CreateInstance(type);
				FillSerializedFields(instance, parent, roots, new List<Type>(chain) { type });
				return instance;
			}
			return null;
		}

		#endregion
	}
}
