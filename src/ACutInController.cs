/*
 * Base class for cut-in animations. LaunchAnimation activates the object, marks it playing and
 * runs the subclass's OnPlayAnim_IE. When that finishes it clears the flag and, if AutoDeactivate
 * is set, hides the object again. A launch while one is already playing calls OnPlayWhilePlaying
 * and returns null.
 */
using System.Collections;
using UnityEngine;

public abstract class ACutInController : MonoBehaviour
{
	public bool AutoDeactivate = true;
	public bool IsPlaying { get; protected set; }

	protected virtual void Awake()
	{
		if (!IsPlaying)
		{
			gameObject.SetActive(false);
		}
	}

	public virtual Coroutine LaunchAnimation()
	{
		if (!IsPlaying)
		{
			// IsPlaying is set before SetActive(true) so that Awake, which can run on this first
			// activation, sees the flag and does not hide the object again.
			IsPlaying = true;
			gameObject.SetActive(true);
			return StartCoroutine(PlayAnim_IE());
		}
		else
		{
			OnPlayWhilePlaying();
		}
		return null;
	}

	IEnumerator PlayAnim_IE()
	{
		IsPlaying = true;

		yield return OnPlayAnim_IE();

		IsPlaying = false;

		if (AutoDeactivate)
		{
			gameObject.SetActive(false);
		}
	}

	protected abstract IEnumerator OnPlayAnim_IE();
	protected virtual void OnPlayWhilePlaying() { }
}
