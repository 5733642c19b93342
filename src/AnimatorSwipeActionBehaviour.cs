/*
 * On exiting the attached state machine, looks up and caches the animator's
 * AnimatorEventDispatcher and tells it to end the swipe-action command.
 */
using UnityEngine;

public class AnimatorSwipeActionBehaviour : StateMachineBehaviour
{
    private AnimatorEventDispatcher animEventDispatcher = null;

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        if (animEventDispatcher == null)
            animEventDispatcher = animator.GetComponent<AnimatorEventDispatcher>();
        if (animEventDispatcher != null)
            animEventDispatcher.EndCommand_SwipeAction(null);
    }
}
