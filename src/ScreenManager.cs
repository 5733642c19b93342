/*
 * Drives a full-screen fade animator and counts nested fade-in requests. Only the first fade-in,
 * and a fade-out that leaves the count at zero, actually animate. Each animating call cancels any
 * running fade, sets the Animator bool, and waits for the target state to play through once. It
 * then records IsFaded, and a fade-out also hides the animator object.
 */
using UnityEngine;
using System.Collections;

public class ScreenManager : MonoSingleton<ScreenManager> 
{
	#region Animation Constants

	const string Param_Open = "FadeIn";

	const string State_FadeIn = "FadeIn";
	const string State_FadeOut = "FadeOut";

	int ParamHash_Open;

	#endregion

	#region Public Members

	public Animator ScreenAnimator;

	#endregion

	public bool IsInTransition
	{
		get;
		private set;
	}

	public bool IsFaded
	{
		get;
		private set;
	}

	public int LockCount
	{
		get;
		private set;
	}

	public Coroutine LaunchTransition(bool fadeIn)
	{
		if(fadeIn)
		{
			LockCount++;
		}
		else
		{
			LockCount = Mathf.Max(LockCount - 1, 0);
		}

		// Example: two fade-ins give counts 1 and then 2, and only the first animates. Two
		// fade-outs give 1 (skipped) and then 0 (animates). A fade-out when the count is already 0
		// still animates.
		if( (fadeIn && LockCount == 1) || LockCount == 0)
		{
			CancelActions();
			Coroutine fadeCoroutine = StartCoroutine(PrepareFade_IE(fadeIn));
			return fadeCoroutine;
		}

		return null;
	}

	protected override void Awake()
	{
		base.Awake();

		ParamHash_Open = Animator.StringToHash(Param_Open);
	}

	void Start()
	{
		ScreenAnimator.gameObject.SetActive(false);
	}

	public void CancelActions()
	{
		if(IsInTransition)
		{
			StopAllCoroutines();

			IsInTransition = false;	

			if(ScreenAnimator != null)
			{
				ScreenAnimator.gameObject.SetActive(false);
			}
		}
	}

	#region Transitions

	IEnumerator PrepareFade_IE(bool fadeIn)
	{
		IsInTransition = true;

		ScreenAnimator.gameObject.SetActive(true);
		ScreenAnimator.SetBool(ParamHash_Open, fadeIn);

		string destState = fadeIn ? State_FadeIn : State_FadeOut;

		// Waiting for the state switch first matters, because until then normalizedTime still
		// belongs to the previous state.
		while(!ScreenAnimator.GetCurrentAnimatorStateInfo(0).IsName(destState))
		{
			yield return null;
		}

		while(ScreenAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
		{
			yield return null;
		}

		if(!fadeIn)
		{
			ScreenAnimator.gameObject.SetActive(false);
		}

		IsFaded = fadeIn;

		IsInTransition = false;

		yield break;
	}
	#endregion
}
