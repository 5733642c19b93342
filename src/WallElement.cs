using UnityEngine;

/// <summary>
/// A door or wall of the map that level design locks and unlocks: locked, its object is shown and
/// blocks the way.
/// </summary>
public class WallElement : MonoBehaviour
{
	public bool IsLocked { get; private set; }

	public void Lock()
	{
		IsLocked = true;
		gameObject.SetActive(true);
	}

	public void Unlock()
	{
		IsLocked = false;
		gameObject.SetActive(false);
	}
}
