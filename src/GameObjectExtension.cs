using UnityEngine;

/// <summary>
/// Helpers on game objects.
/// </summary>
public static class GameObjectExtension
{
	/// <summary>
	/// Sets the object active or not; does nothing for an unassigned or destroyed object, or when
	/// it is already in that state.
	/// </summary>
	public static void SetActiveSafe(this GameObject gameObject, bool active)
	{
		if (gameObject != null && gameObject.activeSelf != active)
			gameObject.SetActive(active);
	}

	/// <summary>
	/// The object's component of that type, added when it has none.
	/// </summary>
	public static T AddMissingComponent<T>(this GameObject gameObject) where T : Component
	{
		T component = gameObject.GetComponent<T>();
		if (component == null)
			component = gameObject.AddComponent<T>();

		return component;
	}

	/// <summary>
	/// Sets the layer of the object and of all its children.
	/// </summary>
	public static void SetLayerRecursively(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		foreach (Transform child in gameObject.transform)
			child.gameObject.SetLayerRecursively(layer);
	}
}
