/*
 * Plays one Animator state as a cut-in, waits for it to finish (or for a click, if skippable),
 * runs an optional fade tweener, releases the shared input lock and hides itself. PlayAnimation
 * activates the object and starts PlayAnim_IE, which sets IsPlaying before its first yield. Start
 * runs after that first activation, so it hides the object only when no playback is under way.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class UIAnimatorCutIn : MonoBehaviour
{
    public Animator Animator;
    public bool IsSkippable;
    public UITweener FadeTweener;
    public bool AutoDeactivate = true;
    public bool LockInput = true;

    public bool IsPlaying
    {
        get;
        private set;
    }

    void Start()
    {
        if ( FadeTweener != null )
        {
            FadeTweener.ResetToBeginning();
            FadeTweener.gameObject.SetActive( false );
        }

        if ( !IsPlaying )
        {
            this.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Returns null and starts nothing while a playback is running. Otherwise the returned
    /// Coroutine can be yielded on to wait for the whole cut-in, fade included.
    /// </summary>
    public Coroutine PlayAnimation( string animName )
    {
        if ( !IsPlaying )
        {
            this.gameObject.SetActive( true );

            return StartCoroutine( PlayAnim_IE( animName ) );
        }

        return null;
    }

    IEnumerator PlayAnim_IE( string animName )
    {
        IsPlaying = true;

        if ( !string.IsNullOrEmpty( animName ) )
        {
            Animator.Play( animName );
        }

        if ( LockInput )
        {
            MonoSingleton<InputLocker>.GetInstance.Lock();
        }

        // Two frames pass here because Animator.Play takes effect on a later animator update, so
        // state info read right away may still describe the previous state.
        yield return null;

        yield return null;

        if ( !string.IsNullOrEmpty( animName ) )
        {
            while ( !Animator.GetCurrentAnimatorStateInfo( 0 ).IsName( animName ) )
            {
                yield return null;
            }
        }

        while ( Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1f )
        {
            if ( IsSkippable )
            {
                if ( Input.GetMouseButtonDown( 0 ) )
                {
                    break;
                }
            }

            yield return null;
        }

        if ( FadeTweener != null )
        {
            FadeTweener.gameObject.SetActive( true );
            FadeTweener.PlayForward();
            yield return new WaitForSeconds( FadeTweener.duration );
        }

        if ( LockInput )
        {
            MonoSingleton<InputLocker>.GetInstance.Unlock();
        }

        IsPlaying = false;

        if ( AutoDeactivate )
        {
            this.gameObject.SetActive( false );
        }
    }
}
