/*
 * On exiting the attached state machine, looks up and caches the animator's
 * AnimatorEventDispatcher and tells it to reset the combo.
 */
using UnityEngine;

public class AnimatorAttackBehaviour : StateMachineBehaviour
{
    private AnimatorEventDispatcher animEventDispatcher = null;

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        if (animEventDispatcher == null)
            animEventDispatcher = animator.GetComponent<AnimatorEventDispatcher>();
        if(animEventDispatcher != null)
            animEventDispatcher.ResetCombo(null);
    }
}
