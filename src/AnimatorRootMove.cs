using System;
using UnityEngine;

/// <summary>
/// Sits on the model's Animator object, where the engine calls OnAnimatorMove, and tells the
/// entity, which turns the root motion into velocity. It may also carry the root's scale.
/// </summary>
public class AnimatorRootMove : MonoBehaviour
{
    public event Action OnAnimatorMoveEvent;

    /// <summary>
    /// When set, the model is scaled to Scale at each move (an animated scale).
    /// </summary>
    public bool UpdateRootScale = false;
    public float Scale = 1f;

    private void OnAnimatorMove()
    {
        if (OnAnimatorMoveEvent != null)
        {
            OnAnimatorMoveEvent();
        }
    }
}
