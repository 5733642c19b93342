using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One part of a window of the login bonus dialog (its stamps and rewards are the scene's):
/// Initialize puts it back to its start, hidden, and ActivateContainer shows it.
/// </summary>
public abstract class ALoginBonusContainer : MonoBehaviour
{
	/// <summary>
	/// Plays the container's appearance; optional.
	/// </summary>
	public UITweener ActivateTweener;

	public virtual void Initialize()
	{
		StopAllCoroutines();
		if (ActivateTweener != null)
		{
			ActivateTweener.ResetToBeginning();
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the container; onActivated, when given, runs once its appearance has played, or at once
	/// when the dialog holding the container is not shown yet (nothing plays then).
	/// </summary>
	public void ActivateContainer(Action onActivated)
	{
		gameObject.SetActive(true);

		if (ActivateTweener != null)
		{
			ActivateTweener.PlayForward();
		}

		if (ActivateTweener != null && gameObject.activeInHierarchy)
		{
			StartCoroutine(WaitActivated_IE(ActivateTweener.duration, onActivated));
		}
		else if (onActivated != null)
		{
			onActivated();
		}
	}

	private IEnumerator WaitActivated_IE(float duration, Action onActivated)
	{
		// Unscaled, as the dialogs are, so that the wait also ends while the game is paused.
		float timer = 0f;
		while (timer < duration)
		{
			timer += Time.unscaledDeltaTime;
			yield return null;
		}

		if (onActivated != null)
		{
			onActivated();
		}
	}
}
