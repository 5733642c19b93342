using UnityEngine;

public abstract class MonoSingleton<T> : ASingleton<T> where T : MonoBehaviour
{
	/// <summary>
	/// Get the "MonoSingleton": the registered or scene-placed instance,
	/// else a new one on its own object, kept across scene loads
	/// </summary>
	public static T GetInstance
	{
		get
		{
			instance = ASingleton<T>.TryFindInstance();

			if (instance == null)
				instance = new GameObject(typeof(T).Name).AddComponent<T>();

			return instance;
		}
	}

	/// <summary>
	/// Returns the type of the singleton instance
	/// </summary>
	public override string TypeName
	{
		get { return "MonoSingleton"; }
	}

	/// <summary>
	/// Keeps the registered instance across scene loads
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (!IsMarkedForDestroy)
			DontDestroyOnLoad(gameObject);
	}
}
