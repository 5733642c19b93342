/*
 * Counts nested locks; any nonzero count shows LockCanvas and makes InputManager ignore input.
 */
using UnityEngine;

public class InputLocker : MonoSingleton<InputLocker> 
{
	int _lockCount = 0;

	public Canvas LockCanvas;

	public bool IsLocked 
	{
		get 
		{
			return _lockCount > 0;
		}
	}

	void Start () 
	{
		RefreshLock();
	}

	public void Lock()
	{
		_lockCount++;
		RefreshLock();
	}

	public void Unlock()
	{
		// Clamps at zero, so extra Unlock calls never push the count negative.
		_lockCount = Mathf.Max(_lockCount - 1, 0);
		RefreshLock();
	}

	private void RefreshLock()
	{
		LockCanvas.gameObject.SetActive(IsLocked);
		SimpleSingleton<InputManager>.GetInstance.SetIgnoreInput(IsLocked);
	}
}
