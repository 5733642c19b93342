/*
 * A cut-in driven by an Animator: Awake stops it while idle, and playback counts as finished once
 * layer 0's current state reaches normalized time 1. Without an Animator it finishes at once.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class CutInController_Animator : ACutInController
{
    public Animator Animator;

	protected override void Awake()
	{
		if (Animator != null)
		{
			if (!IsPlaying)
			{
				Animator.Stop();
			}
		}
        base.Awake();
	}

    protected override IEnumerator OnPlayAnim_IE()
    {
		if (Animator != null)
		{
			while ( Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f )
			{
				yield return null;
			}
		}
    }
}
