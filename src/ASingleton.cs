using UnityEngine;

public abstract class ASingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	/// <summary>
	/// The registered instance, set by the first Awake or found in the loaded scenes
	/// </summary>
	protected static T instance;

	/// <summary>
	/// True on a duplicate that Awake found after the registered instance; it is being destroyed
	/// </summary>
	public bool IsMarkedForDestroy { get; private set; }

	/// <summary>
	/// Returns the type of the singleton instance
	/// </summary>
	public abstract string TypeName { get; }

	/// <summary>
	/// Returns the registered instance, else the first active one in the loaded scenes, else null
	/// </summary>
	protected static T TryFindInstance()
	{
		if (instance == null)
			instance = (T)FindObjectOfType(typeof(T));

		return instance;
	}

	/// <summary>
	/// Whether an instance exists
	/// </summary>
	public static bool HasInstance()
	{
		return TryFindInstance() != null;
	}

	/// <summary>
	/// Registers this instance, or destroys this duplicate's object when another is registered
	/// </summary>
	protected virtual void Awake()
	{
		if (instance == null)
			instance = this as T;
		else if (instance != this)
		{
			IsMarkedForDestroy = true;
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Unregisters this instance
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}
}
