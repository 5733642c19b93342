// Stand-in for the Unity engine: Object, the base of everything the engine owns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public class Object
	{
		static int nextInstanceID = 1;

		readonly int instanceID = nextInstanceID++;
		internal bool isDestroyed;
		string objectName;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return instanceID;
		}

		public override string ToString()
		{
			return (name ?? "") + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			return other is Object ? this == (Object)other : (other == null && IsNull(this));
		}

		public override int GetHashCode()
		{
			return instanceID;
		}

		static bool IsNull(Object obj)
		{
			return ReferenceEquals(obj, null) || obj.isDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return !IsNull(obj);
		}

		#region Instantiate

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate(original, position, rotation, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			Object clone = Clone(original, parent, false, t => { t.position = position; t.rotation = rotation; });
			return clone;
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, false, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Clone(original, parent, false, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Clone(original, parent, instantiateInWorldSpace, null);
		}

		static Object Clone(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
			if (source == null)
			{
				// Objects outside a hierarchy get a shallow field copy here, sharing lists, arrays
				// and nested objects with the original, while Unity copies serialized fields
				// through serialization.
				Object copy = (Object)original.MemberwiseClone();
				copy.ResetIdentity();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<Object, Object>();
			GameObject root = CloneHierarchy(source, map);
			root.name = source.name + "(Clone)";
			foreach (Object value in map.Values.ToList())
				RemapFields(value, map);
			root.transform.SetParent(parent, worldPositionStays);
			if (place != null)
				place(root.transform);
			EngineLoop.ActivateHierarchy(root);
			return original is GameObject ? root : map[original];
		}

		void ResetIdentity()
		{
			typeof(Object).GetField("instanceID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, nextInstanceID++);
			isDestroyed = false;
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			var clone = (GameObject)source.MemberwiseClone();
			clone.ResetIdentity();
			clone.InitClone(source.scene.IsValid() ? SceneManagement.SceneManager.GetActiveScene() : source.scene);
			map[source] = clone;
			foreach (Component component in source.components)
			{
				var copy = (Component)component.MemberwiseClone();
				copy.ResetIdentity();
				copy.InitClone(clone);
				clone.components.Add(copy);
				map[component] = copy;
			}
			clone.transformCache = (Transform)map[source.transform];
			foreach (Transform child in source.transform.children.ToList())
			{
				GameObject childClone = CloneHierarchy(child.gameObject, map);
				childClone.transform.parentTransform = clone.transform;
				clone.transform.children.Add(childClone.transform);
			}
			return clone;
		}

		/// <summary>
		/// Makes the copy's fields what Unity's copy of a scene object gets: references into the
		/// copied hierarchy point at their copies, serialized lists, arrays and [Serializable]
		/// objects of a script are copies of their own, and a script's fields that Unity does not
		/// serialize (private ones, events, dictionaries...) start as a new instance's.
		/// </summary>
		static void RemapFields(Object target, Dictionary<Object, Object> map)
		{
			bool script = target is MonoBehaviour && target.GetType().Assembly != typeof(Object).Assembly;
			RemapMembers(target, script ? Activator.CreateInstance(target.GetType(), true) : null, map);
		}

		/// <summary>With fresh (a new instance of a script type), the fields Unity does not serialize take its values.</summary>
		static void RemapMembers(object target, object fresh, Dictionary<Object, Object> map)
		{
			for (Type type = target.GetType(); type != typeof(object) && type != typeof(Object) && (fresh == null || type.Assembly != typeof(Object).Assembly); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.DeclaringType == typeof(Transform) || field.DeclaringType == typeof(GameObject) || field.DeclaringType == typeof(Component))
						continue;
					if (fresh != null && !IsSerializedByUnity(field))
						field.SetValue(target, field.GetValue(fresh));
					else
						field.SetValue(target, CopyValue(field.GetValue(target), map, fresh != null));
				}
			}
		}

		static bool IsSerializedByUnity(FieldInfo field)
		{
			Type type = field.FieldType;
			if (field.IsInitOnly || field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
				return false;
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface)
				return false;
			return !type.IsGenericType || type.GetGenericTypeDefinition() == typeof(List<>);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool deep)
		{
			if (value == null)
				return null;
			Object mapped;
			// A copy's events start without the listeners added at run time, as in Unity.
			if (value is Events.UnityEventBase)
				return Activator.CreateInstance(value.GetType());
			if (value is Object)
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			if (value is Array && (deep || typeof(Object).IsAssignableFrom(value.GetType().GetElementType())))
			{
				var array = (Array)((Array)value).Clone();
				for (int i = 0; i < array.Length; i++)
					array.SetValue(CopyValue(array.GetValue(i), map, deep), i);
				return array;
			}
			if (value is IList && value.GetType().IsGenericType && (deep || typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0])))
			{
				var list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
					list.Add(CopyValue(item, map, deep));
				return list;
			}
			Type type = value.GetType();
			if (deep && type.IsClass && type.IsSerializable && type.Assembly != typeof(object).Assembly && !(value is string) && !(value is Delegate))
			{
				object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
				RemapMembers(copy, type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null, map);
				return copy;
			}
			return value;
		}

		#endregion

		#region Destroy

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			if (t > 0f)
				EngineLoop.DestroyLater(obj, t);
			else
				EngineLoop.DestroyAtEndOfFrame(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
				EngineLoop.DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// allowDestroyingAssets is ignored, so assets are destroyed as well, while Unity
			// refuses to destroy them unless it is true.
			DestroyImmediate(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null)
				go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
		}

		#endregion

		#region Find

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			if (type == typeof(GameObject))
				return EngineLoop.AllGameObjects().Where(g => g.activeInHierarchy).ToArray();
			// Besides GameObjects, only components on active objects are searched, so loaded
			// assets such as ScriptableObjects are not found here, unlike Unity.
			return EngineLoop.AllGameObjects()
				.Where(g => g.activeInHierarchy)
				.SelectMany(g => g.components)
				.Where(c => !c.isDestroyed && type.IsInstanceOfType(c))
				.ToArray();
		}

		#endregion
	}
}
