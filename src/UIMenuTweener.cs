/*
 * Plays menu animations through tweened transitions chosen per animation type. DoAnimation_IE maps
 * the requested type to one of four configured TweenTransitionTypes, and DoTransition_IE fetches
 * the matching transition from TweenTransitionContainer and waits for it.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class UIMenuTweener : UIMenu
{
	public enum TweenTransitionTypes
	{
		None,
		Alpha,
		Translate,
		Scale
	}

	public TweenTransitionTypes OpenTransition;
	public TweenTransitionTypes CloseTransition;
	public TweenTransitionTypes ReplaceFromSelf;
	public TweenTransitionTypes ReplaceToSelf;

	/// <summary>
	/// The inverted replace animations reuse the ReplaceFromSelf and ReplaceToSelf settings; any
	/// other type maps to None.
	/// </summary>
	public TweenTransitionTypes GetTransitionTypeForAnimation(AnimationTypes animType)
	{
		switch (animType)
		{
			case AnimationTypes.Open:
				return OpenTransition;
			case AnimationTypes.Close:
				return CloseTransition;
			case AnimationTypes.ReplaceFromSelf:
			case AnimationTypes.ReplaceFromSelfInverted:
				return ReplaceFromSelf;
			case AnimationTypes.ReplaceToSelf:
			case AnimationTypes.ReplaceToSelfInverted:
				return ReplaceToSelf;
			default:
				return TweenTransitionTypes.None;
		}
	}

	protected override IEnumerator DoAnimation_IE(AnimationTypes animType, bool skip)
	{
		TweenTransitionTypes transitionType = GetTransitionTypeForAnimation(animType);

		yield return StartCoroutine(DoTransition_IE(animType, transitionType, skip));
	}

	private IEnumerator DoTransition_IE(AnimationTypes animType, TweenTransitionTypes transitionType, bool skip)
	{
		ATweenTransition transition = TweenTransitionContainer.GetTransition(transitionType);
		// When the container returns no transition, the coroutine ends at once, so the animation
		// completes without tweening.
		if (transition != null)
		{
			yield return transition.DoTransition(this, animType, skip);
		}
	}
}
