using System;
using UnityEngine;

/// <summary>
/// Sits on the model's Animator object, where the clips' animation events call methods by name,
/// and passes each event on as one AnimEvents value. Every receiver accepts a null event, which
/// the state machine behaviours send when a sub-state machine is left.
/// </summary>
public class AnimatorEventDispatcher : MonoBehaviour
{
    public enum AnimEvents
    {
        StartHitAttack,
        StopHitAttack,
        LaunchAttack,
        ShowVisualCollider,
        HideVisualCollider,
        AllowCommandOverride,
        EndCommand_Attack,
        EndCommand_Skill,
        EndCommand_SwipeAction,
        ResetCombo,
        ResetKnockback,
        StartInvincibility,
        StopInvincibility,
    }

    public event Action<AnimEvents, AnimationEvent> OnAnimationEvent;

    /// <summary>
    /// Listeners read the event's parameters, so a null event reaches them as an empty one.
    /// </summary>
    public void DispatchEvent(AnimEvents animEventType, AnimationEvent animEvent)
    {
        if (OnAnimationEvent != null)
        {
            OnAnimationEvent(animEventType, animEvent != null ? animEvent : new AnimationEvent());
        }
    }

    #region Animation event receivers
    public void StartHitAttack(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.StartHitAttack, animEvent);
    }

    public void StopHitAttack(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.StopHitAttack, animEvent);
    }

    public void LaunchAttack(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.LaunchAttack, animEvent);
    }

    public void ShowVisualCollider(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.ShowVisualCollider, animEvent);
    }

    public void HideVisualCollider(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.HideVisualCollider, animEvent);
    }

    public void AllowCommandOverride(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.AllowCommandOverride, animEvent);
    }

    public void EndCommand_Attack(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.EndCommand_Attack, animEvent);
    }

    public void EndCommand_Skill(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.EndCommand_Skill, animEvent);
    }

    public void EndCommand_SwipeAction(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.EndCommand_SwipeAction, animEvent);
    }

    public void ResetCombo(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.ResetCombo, animEvent);
    }

    public void ResetKnockback(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.ResetKnockback, animEvent);
    }

    public void StartInvincibility(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.StartInvincibility, animEvent);
    }

    public void StopInvincibility(AnimationEvent animEvent)
    {
        DispatchEvent(AnimEvents.StopInvincibility, animEvent);
    }
    #endregion
}
