/*
 * On each left mouse press, plays a click animation at the pointer's canvas position, as long as a
 * prefab is assigned. Five instances are pooled up front under Holder. Each playback runs in its
 * own coroutine and hides its instance when the animation finishes.
 */
using UnityEngine;
using System.Collections;

public class InputTouchEffect : SimpleSingleton<InputTouchEffect> 
{
	const int FXPreloadCount = 5;

	public Animator ClickPrefabFX;

	public Transform Holder;

	public Canvas Canvas;

	public bool IsActive
	{
		get;
		private set;
	}

	PoolSystem<Animator> ClickFXPool = new PoolSystem<Animator>();

	void Start()
	{
		IsActive = (ClickPrefabFX != null);

		if(IsActive)
		{
			ClickFXPool.GeneratePoolFromPrefab(ClickPrefabFX, FXPreloadCount, Holder);
		}

		// Disabling the component stops LateUpdate from running when no prefab exists.
		enabled = IsActive;
	}

	void OnClick()
	{
		if(!IsActive)
		{
			return;
		}

		if(Camera.main != null)
		{
			Animator holderFX = ClickFXPool.Get();
			
			StartCoroutine(FX_IE(holderFX));
		}
	}

	IEnumerator FX_IE(Animator fxAnimator)
	{
		fxAnimator.transform.localPosition = (Vector3)Canvas.ScreenToCanvas(Input.mousePosition);
		fxAnimator.gameObject.SetActive(true);

		// Wait for next frame to fix transform position in canvas
		yield return null;
		fxAnimator.transform.localScale = Vector3.one;

		// Wait until fx has completed
		while(fxAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1)
		{
			yield return null;
		}

		fxAnimator.gameObject.SetActive(false);
	}

	void LateUpdate()
	{
		if(Input.GetMouseButtonDown(0))
		{
			OnClick();
		}
	}
}
