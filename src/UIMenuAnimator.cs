using System.Collections;
using UnityEngine;

/// <summary>
/// Plays each menu animation as the state of the same name ("Open", "Close", "ReplaceFromSelf",
/// "ReplaceFromSelfInverted"...) of the Animator on the menu. An animation ends when its state
/// has played once; without an Animator, or without that state, it ends at once.
/// </summary>
public class UIMenuAnimator : UIMenu
{
	private Animator animator;

	protected Animator Animator
	{
		get
		{
			if (animator == null) animator = GetComponent<Animator>();
			return animator;
		}
	}

	protected override IEnumerator DoAnimation_IE(AnimationTypes animType, bool skip)
	{
		Animator menuAnimator = Animator;
		if (menuAnimator == null || !menuAnimator.isActiveAndEnabled || menuAnimator.runtimeAnimatorController == null)
		{
			yield break;
		}

		string stateName = animType.ToString();

		if (skip)
		{
			menuAnimator.Play(stateName, 0, 1f);
			yield break;
		}

		int serial = AnimationSerial;
		menuAnimator.Play(stateName, 0, 0f);

		while (true)
		{
			yield return null;

			// A newer animation of the menu has taken over.
			if (AnimationSerial != serial) yield break;
			if (menuAnimator == null || !menuAnimator.isActiveAndEnabled) yield break;

			// Leaving the state (or never reaching it, when the controller has none of that
			// name) ends the wait as well.
			AnimatorStateInfo stateInfo = menuAnimator.GetCurrentAnimatorStateInfo(0);
			if (!stateInfo.IsName(stateName) || stateInfo.normalizedTime >= 1f) yield break;
		}
	}
}
