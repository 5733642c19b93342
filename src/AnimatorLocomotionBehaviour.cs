/*
 * On entering the attached state, looks up and caches the animator's AnimatorEventDispatcher, then
 * ends the swipe-action command and resets both combo and knockback in one go.
 */
using UnityEngine;

public class AnimatorLocomotionBehaviour : StateMachineBehaviour
{
    private AnimatorEventDispatcher animEventDispatcher = null;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animEventDispatcher == null)
            animEventDispatcher = animator.GetComponent<AnimatorEventDispatcher>();
        if (animEventDispatcher != null)
        {
            animEventDispatcher.EndCommand_SwipeAction(null);

            animEventDispatcher.ResetCombo(null);
            animEventDispatcher.ResetKnockback(null);
        }
    }
}
