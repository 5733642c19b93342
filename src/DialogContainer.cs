using UnityEngine;

/// <summary>
/// The backdrop shown behind open dialogs: active while at least one dialog that uses it is open.
/// </summary>
public class DialogContainer : MonoBehaviour
{
	int activeCount;

	public void Activate()
	{
		activeCount++;
		gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		activeCount = Mathf.Max(activeCount - 1, 0);
		if (activeCount == 0)
			gameObject.SetActive(false);
	}
}
