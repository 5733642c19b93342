/*
 * Result list entry that plays its ResultEntry_Display state once and reports this through
 * IsPlaying. The state hash is computed once in Awake. SkipAnimation plays the state at normalized
 * time 1, which ends PlayAnim_IE's wait on its next check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Constants;
using Models;

public class MainUI_GachaResultEntry : UICardCombineMaterialEntry
{

    private Animator animator;
    private const string AnimationStateName = "ResultEntry_Display";
    private int animationStateID = -1;

    public bool IsPlaying { get; private set; }

    void Awake() {
        this.animator = this.GetComponent<Animator>();
        this.animationStateID = Animator.StringToHash(AnimationStateName);
    }

    /// <summary>
    /// Ignored while a play is running, so repeated calls don't start overlapping waits.
    /// </summary>
    public void DoAnimation() {
        if (!this.IsPlaying) {
            base.StartCoroutine(this.PlayAnim_IE());
        }
    }

    public void SkipAnimation() {
        this.animator.Play(this.animationStateID, 0, 1);
    }

    IEnumerator PlayAnim_IE() {
        this.IsPlaying = true;
        this.animator.Play(this.animationStateID);
        while (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) {
            yield return null;
        }
        this.IsPlaying = false;
    }
}
