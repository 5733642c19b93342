// Stand-in for the Unity engine: Resources. With no asset files here, Resources answers from a
// registry that code fills with Resources.Register (path as under a Resources folder, without the
// extension, compared without case), else from the text files shipped in a Resources folder beside
// the program (<path>.txt, .json or .bytes, read as a TextAsset), else, for art, sound and models
// (any asset type but TextAsset), with a blank placeholder of the requested type named after the
// path's last part (the same one for the same path and type). A text file that is not shipped
// gives null, as a missing file does, and so does an untyped Load of a path nothing holds.
// Loading is immediate: LoadAsync's request is already done.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;

		public Object asset
		{
			get { return loaded; }
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static GameObject prefabHolder;

		static string Normalize(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim('/');
		}

		/// <summary>
		/// Stand-in: makes the asset the answer for the path. An asset without a name takes the
		/// path's last part, as a file gives its name. A GameObject becomes a prefab: it is kept
		/// under an inactive holder (so it never runs, nor is found), while its copies made by
		/// Instantiate are active. Register again after EngineLoop.Reset, which destroys them.
		/// </summary>
		public static void Register(string path, Object asset)
		{
			path = Normalize(path);
			if (string.IsNullOrEmpty(asset.name))
				asset.name = path.Split('/').Last();
			var prefab = asset as GameObject;
			if (prefab != null)
				KeepAsPrefab(prefab);
			registry[path] = asset;
		}

		/// <summary>
		/// Keeps a GameObject as a prefab (of Resources or of an asset bundle): under an inactive
		/// holder that survives scene loads, so that it never runs, nor is found.
		/// </summary>
		internal static void KeepAsPrefab(GameObject prefab)
		{
			if (prefabHolder == null)
			{
				prefabHolder = new GameObject("Resources (prefabs)");
				prefabHolder.SetActive(false);
				Object.DontDestroyOnLoad(prefabHolder);
			}
			prefab.transform.SetParent(prefabHolder.transform, false);
		}

		/// <summary>The asset, or for a prefab the component of that type on it; null when it is neither.</summary>
		static Object AsType(Object asset, Type type)
		{
			if (asset == null)
				return null;
			if (type.IsInstanceOfType(asset))
				return asset;
			var prefab = asset as GameObject;
			if (prefab != null && typeof(Component).IsAssignableFrom(type))
				return prefab.GetComponent(type);
			return null;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (registry.TryGetValue(Normalize(path), out asset))
				return AsType(asset, systemTypeInstance);
			asset = LoadShippedText(Normalize(path));
			if (asset != null)
				return AsType(asset, systemTypeInstance);
			return Placeholder(Normalize(path), systemTypeInstance);
		}

		/// <summary>
		/// The blank asset of the type for a path nothing holds: a prefab (kept as Register keeps
		/// one) for a GameObject or a component, a Texture2D for a Texture; null for a TextAsset, an
		/// untyped load or a type that cannot be made blank.
		/// </summary>
		static Object Placeholder(string path, Type type)
		{
			if (type == null || type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type) || string.IsNullOrEmpty(path))
				return null;
			string key = type.FullName + ":" + path;
			Object asset;
			if (placeholders.TryGetValue(key, out asset) && asset != null)
				return asset;

			string name = path.Split('/').Last();
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || typeof(Transform).IsAssignableFrom(type) && type != typeof(Transform))
					return null;
				var prefab = new GameObject(name);
				KeepAsPrefab(prefab);
				if (type == typeof(GameObject))
					asset = prefab;
				else if (type == typeof(Transform))
					asset = prefab.transform;
				else
					asset = prefab.AddComponent(type);
			}
			else
			{
				Type made = type == typeof(Texture) ? typeof(Texture2D) : type;
				if (made.IsAbstract || made.GetConstructor(Type.EmptyTypes) == null)
					return null;
				asset = (Object)Activator.CreateInstance(made);
				asset.name = name;
			}
			placeholders[key] = asset;
			return asset;
		}

		static TextAsset LoadShippedText(string path)
		{
			foreach (string extension in new[] { ".txt", ".json", ".bytes" })
			{
				string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
				if (System.IO.File.Exists(file))
					return new TextAsset(System.IO.File.ReadAllBytes(file)) { name = path.Split('/').Last() };
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		/// <summary>The assets of the type at the path, or in the folder at the path and its subfolders.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = Normalize(path);
			return registry
				.Where(entry => folder == "" || string.Equals(entry.Key, folder, StringComparison.OrdinalIgnoreCase) || entry.Key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase))
				.OrderBy(entry => entry.Key, StringComparer.OrdinalIgnoreCase)
				.Select(entry => AsType(entry.Value, typeof(T)))
				.Where(asset => asset != null)
				.Cast<T>()
				.ToArray();
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			return new ResourceRequest { loaded = Load(path, type), completed = true };
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		/// <summary>Nothing is ever unloaded here: the registry keeps its assets.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { completed = true };
		}

		/// <summary>The registered assets and the objects in the scenes (active or not) of the type.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var found = new List<Object>();
			foreach (Object asset in registry.Values)
				if (asset != null && type.IsInstanceOfType(asset) && !found.Contains(asset))
					found.Add(asset);
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (type.IsInstanceOfType(go) && !found.Contains(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (!c.isDestroyed && type.IsInstanceOfType(c) && !found.Contains(c))
						found.Add(c);
			}
			return found.ToArray();
		}
	}
}
