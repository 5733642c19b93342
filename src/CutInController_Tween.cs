/*
 * Cut-in driven by a UITweener, played forward from its start and finished when tweenFactor
 * reaches 1. A launch while it is playing restarts the tween instead of starting a new coroutine,
 * so the running coroutine simply keeps waiting.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class CutInController_Tween : ACutInController
{
    public UITweener Tween;

	protected override void Awake()
	{
		base.Awake();
		if (!IsPlaying)
		{
			Tween.ResetToBeginning();
		}
	}

    protected override void OnPlayWhilePlaying()
    {
        base.OnPlayWhilePlaying();
        Tween.ResetToBeginning();
        Tween.PlayForward();
    }

    protected override IEnumerator OnPlayAnim_IE()
    {
        Tween.ResetToBeginning();
        Tween.PlayForward();
        while (Tween.tweenFactor < 1f)
        {
            yield return null;
        }   
    }
}
