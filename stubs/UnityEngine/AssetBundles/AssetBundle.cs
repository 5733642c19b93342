// Stand-in for the Unity engine: asset bundles. A bundle here is a JSON document
// {"name": "<the bundle's name, as it was built; optional>",
//  "assets": {"<name>": {"type": "TextAsset", "text": "..."} | {"type": "TextAsset", "base64": "..."} |
//  {"type": "AssetBundleManifest", "bundles": {"<bundle>": {"hash": "...", "deps": ["..."]}}} |
//  {"type": "<any other Object type>"} (a blank object of that type; a GameObject is a prefab, with
//  the components its "components" names, engine or game types, e.g. ["Animator"], their fields of
//  each other's types set, and the array fields its "fields" names set to the bundle's assets listed,
//  e.g. {"chara_launch": ["clip1", "clip2"]} for an AudioClip[] field; a component given as
//  {"type": "<name>", "<member>": value, ...} has those public fields or properties set: a JSON
//  number, string or bool as that type (an enum by name), an array as a Vector3, an array or a List,
//  an object as an animator controller (RuntimeAnimatorController.Read), as a prefab of its own for
//  a GameObject or component type, else as a new instance of the member's type or of the subclass
//  its "type" names, with its own members set so, and a string for an Object type (a GameObject or a
//  component) names another asset of the bundle; "children": {"<name>": ["<component>", ...] |
//  {"position": [x, y, z], "scale": [x, y, z], "components": [...], "children": {...}}} are the
//  prefab's child objects)}}.
// LoadAsset answers the asset of a name the bundle holds (names compared without case) as the type
// asked for: the asset itself, a prefab's component, or, as for a texture imported as a sprite, a
// Texture2D's Sprite and a Sprite's texture.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public struct Hash128
	{
		readonly string value;

		public Hash128(string value)
		{
			this.value = value;
		}

		public bool isValid
		{
			get { return !string.IsNullOrEmpty(value) && value.Trim('0').Length > 0; }
		}

		public static Hash128 Parse(string hashString)
		{
			return new Hash128(hashString);
		}

		public override string ToString()
		{
			return value ?? "00000000000000000000000000000000";
		}
	}

	public class AssetBundleManifest : Object
	{
		internal readonly Dictionary<string, KeyValuePair<string, string[]>> bundles = new Dictionary<string, KeyValuePair<string, string[]>>();

		public string[] GetAllAssetBundles()
		{
			return bundles.Keys.ToArray();
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			KeyValuePair<string, string[]> entry;
			return bundles.TryGetValue(assetBundleName, out entry) ? new Hash128(entry.Key) : new Hash128();
		}

		public string[] GetAllDependencies(string assetBundleName)
		{
			var all = new List<string>();
			var pending = new Stack<string>(GetDirectDependencies(assetBundleName));
			while (pending.Count > 0)
			{
				string dep = pending.Pop();
				if (all.Contains(dep))
					continue;
				all.Add(dep);
				foreach (string next in GetDirectDependencies(dep))
					pending.Push(next);
			}
			return all.ToArray();
		}

		public string[] GetDirectDependencies(string assetBundleName)
		{
			KeyValuePair<string, string[]> entry;
			return bundles.TryGetValue(assetBundleName, out entry) ? entry.Value : new string[0];
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object loaded;

		public Object asset
		{
			get { return loaded; }
		}

		public Object[] allAssets
		{
			get { return loaded == null ? new Object[0] : new[] { loaded }; }
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle bundle;

		public AssetBundle assetBundle
		{
			get { return bundle; }
		}
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> subAssets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			try
			{
				var bundle = new AssetBundle();
				var links = new List<Action<AssetBundle>>();
				using (JsonDocument document = JsonDocument.Parse(binary))
				{
					JsonElement name;
					if (document.RootElement.TryGetProperty("name", out name))
						bundle.name = name.GetString();
					foreach (JsonProperty entry in document.RootElement.GetProperty("assets").EnumerateObject())
						bundle.assets[entry.Name] = ReadAsset(entry.Name, entry.Value, links);
				}
				foreach (Action<AssetBundle> link in links)
					link(bundle);
				return bundle;
			}
			catch (Exception e)
			{
				Debug.LogError("Failed to read data for the AssetBundle: " + e.Message);
				return null;
			}
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			return new AssetBundleCreateRequest { bundle = LoadFromMemory(binary), completed = true };
		}

		static Object ReadAsset(string name, JsonElement json, List<Action<AssetBundle>> links)
		{
			string type = json.GetProperty("type").GetString();
			Object asset;
			JsonElement value;
			if (type == "TextAsset")
				asset = json.TryGetProperty("base64", out value)
					? new TextAsset(Convert.FromBase64String(value.GetString()))
					: new TextAsset(json.GetProperty("text").GetString());
			else if (type == "AssetBundleManifest")
			{
				var manifest = new AssetBundleManifest();
				foreach (JsonProperty bundle in json.GetProperty("bundles").EnumerateObject())
					manifest.bundles[bundle.Name] = new KeyValuePair<string, string[]>(
						bundle.Value.GetProperty("hash").GetString(),
						bundle.Value.TryGetProperty("deps", out value) ? value.EnumerateArray().Select(d => d.GetString()).ToArray() : new string[0]);
				asset = manifest;
			}
			else
			{
				Type assetType = typeof(Object).Assembly.GetTypes().FirstOrDefault(t => t.Name == type && typeof(Object).IsAssignableFrom(t));
				if (assetType == typeof(GameObject))
					asset = ReadPrefab(name.Split('/').Last(), json, null, links);
				else
					asset = assetType != null ? (Object)Activator.CreateInstance(assetType) : new Object();
			}
			asset.name = name.Split('/').Last();
			return asset;
		}

		/// <summary>
		/// A prefab's object, with its components and children (see the top of this file), kept as a
		/// prefab (so that none of it runs) or under its parent.
		/// </summary>
		static GameObject ReadPrefab(string name, JsonElement json, Transform parent, List<Action<AssetBundle>> links)
		{
			var prefab = new GameObject(name);
			if (parent == null)
				Resources.KeepAsPrefab(prefab);
			else
				prefab.transform.SetParent(parent, false);
			var held = new List<Component>();
			JsonElement value;
			if (json.TryGetProperty("components", out value))
				foreach (JsonElement component in value.EnumerateArray())
				{
					bool described = component.ValueKind == JsonValueKind.Object;
					held.Add(prefab.AddComponent(ComponentType(described ? component.GetProperty("type").GetString() : component.GetString())));
					if (described)
						SetMembers(held.Last(), component, links);
				}
			// A field taking the type of another of these components points at it, as the prefab's saved references do.
			foreach (Component component in held)
				foreach (System.Reflection.FieldInfo field in component.GetType().GetFields())
				{
					Component other = held.Find(candidate => field.FieldType.IsInstanceOfType(candidate));
					if (other != null && field.GetValue(component) == null)
						field.SetValue(component, other);
				}
			// Fields naming assets of the bundle point at them once all are read.
			if (json.TryGetProperty("fields", out value))
				foreach (JsonProperty names in value.Clone().EnumerateObject())
					links.Add(bundle => Link(held, names.Name, names.Value, bundle));
			// A child given as ["<component>", ...] holds just those components.
			if (json.TryGetProperty("children", out value))
				foreach (JsonProperty child in value.EnumerateObject())
					if (child.Value.ValueKind == JsonValueKind.Array)
					{
						var childObject = new GameObject(child.Name);
						childObject.transform.SetParent(prefab.transform, false);
						foreach (JsonElement component in child.Value.EnumerateArray())
							childObject.AddComponent(ComponentType(component.GetString()));
					}
					else
						ReadPrefab(child.Name, child.Value, prefab.transform, links);
			if (json.TryGetProperty("position", out value))
				ReadValue(typeof(Vector3), value, links, v => prefab.transform.localPosition = (Vector3)v);
			if (json.TryGetProperty("scale", out value))
				ReadValue(typeof(Vector3), value, links, v => prefab.transform.localScale = (Vector3)v);
			return prefab;
		}

		/// <summary>Sets the array field of that name on the components that have one to the bundle's assets of those names.</summary>
		static void Link(List<Component> held, string fieldName, JsonElement names, AssetBundle bundle)
		{
			foreach (Component component in held)
			{
				System.Reflection.FieldInfo field = component.GetType().GetField(fieldName);
				if (field == null || !field.FieldType.IsArray)
					continue;
				Type type = field.FieldType.GetElementType();
				Array list = Array.CreateInstance(type, names.GetArrayLength());
				int i = 0;
				foreach (JsonElement name in names.EnumerateArray())
					list.SetValue(bundle.LoadAsset(name.GetString(), type), i++);
				field.SetValue(component, list);
			}
		}

		/// <summary>A component type by its name: the engine's, else one of the loaded game assemblies'.</summary>
		static Type ComponentType(string name)
		{
			return TypeNamed(name, typeof(Component));
		}

		/// <summary>A type of that name deriving from baseType: the engine's, else one of the loaded assemblies'.</summary>
		static Type TypeNamed(string name, Type baseType)
		{
			return AppDomain.CurrentDomain.GetAssemblies()
				.OrderBy(a => a == typeof(Object).Assembly ? 0 : 1)
				.SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
				.First(t => t.Name == name && baseType.IsAssignableFrom(t));
		}

		static readonly JsonSerializerOptions scalarOptions = new JsonSerializerOptions { Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() } };

		/// <summary>Sets the target's public fields or properties named in json (all but "type"), as the file's head says.</summary>
		static void SetMembers(object target, JsonElement json, List<Action<AssetBundle>> links)
		{
			foreach (JsonProperty member in json.EnumerateObject())
			{
				if (member.Name == "type")
					continue;
				System.Reflection.FieldInfo field = target.GetType().GetField(member.Name);
				System.Reflection.PropertyInfo property = field == null ? target.GetType().GetProperty(member.Name) : null;
				if (field == null && property == null)
					throw new ArgumentException(target.GetType().Name + " has no public member " + member.Name);
				ReadValue(field != null ? field.FieldType : property.PropertyType, member.Value, links,
					v => { if (field != null) field.SetValue(target, v); else property.SetValue(target, v); });
			}
		}

		/// <summary>Reads a value of that type and hands it to set (an asset named, once the bundle's assets are all read).</summary>
		static void ReadValue(Type type, JsonElement json, List<Action<AssetBundle>> links, Action<object> set)
		{
			if (typeof(Object).IsAssignableFrom(type) && json.ValueKind == JsonValueKind.String)
			{
				string assetName = json.GetString();
				links.Add(bundle => set(bundle.LoadAsset(assetName, type)));
			}
			else if (type == typeof(Vector3) && json.ValueKind == JsonValueKind.Array)
				set(new Vector3(json[0].GetSingle(), json[1].GetSingle(), json[2].GetSingle()));
			else if (type == typeof(RuntimeAnimatorController) && json.ValueKind == JsonValueKind.Object)
				set(RuntimeAnimatorController.Read(json));
			else if ((type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && json.ValueKind == JsonValueKind.Object)
			{
				GameObject prefab = ReadPrefab(type.Name, json, null, links);
				set(type == typeof(GameObject) ? (object)prefab : prefab.GetComponent(type));
			}
			else if (json.ValueKind == JsonValueKind.Array)
			{
				Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = type.IsArray ? Array.CreateInstance(itemType, json.GetArrayLength()) : (System.Collections.IList)Activator.CreateInstance(type);
				for (int n = items.Count; n < json.GetArrayLength(); n++)
					items.Add(itemType.IsValueType ? Activator.CreateInstance(itemType) : null);
				int i = 0;
				foreach (JsonElement item in json.EnumerateArray())
				{
					int index = i++;
					ReadValue(itemType, item, links, v => items[index] = v);
				}
				set(items);
			}
			else if (json.ValueKind == JsonValueKind.Object)
			{
				JsonElement typeName;
				object value = Activator.CreateInstance(json.TryGetProperty("type", out typeName) ? TypeNamed(typeName.GetString(), type) : type, true);
				SetMembers(value, json, links);
				set(value);
			}
			else
				set(JsonSerializer.Deserialize(json.GetRawText(), type, scalarOptions));
		}

		public bool Contains(string name)
		{
			return assets.ContainsKey(name);
		}

		public string[] GetAllAssetNames()
		{
			return assets.Keys.ToArray();
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public Object LoadAsset(string name, Type type)
		{
			Object asset;
			if (name == null || !assets.TryGetValue(name, out asset) || asset == null)
				return null;
			if (type.IsInstanceOfType(asset))
				return asset;
			var prefab = asset as GameObject;
			if (prefab != null)
				return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;

			// A texture imported as a sprite gives both; the one made is kept.
			Object sub;
			string key = type.Name + ":" + name;
			if (subAssets.TryGetValue(key, out sub))
				return sub;
			var texture = asset as Texture2D;
			var sprite = asset as Sprite;
			if (texture != null && type == typeof(Sprite))
				sub = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			else if (sprite != null && type.IsAssignableFrom(typeof(Texture2D)) && type != typeof(Object))
				sub = sprite.texture ?? new Texture2D { name = sprite.name };
			if (sub != null)
				subAssets[key] = sub;
			return sub;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name)
		{
			return LoadAssetAsync(name, typeof(T));
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			return new AssetBundleRequest { loaded = LoadAsset(name, type), completed = true };
		}

		public Object[] LoadAllAssets()
		{
			return assets.Values.ToArray();
		}

		/// <summary>With unloadAllLoadedObjects, the assets loaded from it are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object asset in assets.Values.Concat(subAssets.Values))
				{
					if (asset is GameObject)
						Object.DestroyImmediate(asset);
					else if (asset != null)
						asset.isDestroyed = true;
				}
			isDestroyed = true;
		}
	}
}
