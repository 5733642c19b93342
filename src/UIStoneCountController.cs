/*
 * Popup stepper that changes a count between a minimum and a maximum. Each plus or minus tap
 * clamps the value, updates the text and raises OnTapped_Confirm with the new value at once. The
 * confirm tap only hides the popup after its reverse tween.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIStoneCountController : MonoBehaviour
{
	public UITweener VisibilityTweener;
	public RectTransform Transform;
	public Text CurrValueText;
	// The int is the new selected value.
	public event Action<int> OnTapped_Confirm;

	private int MinValue;
	private int CurrValue;
	private int MaxValue;
	/// <summary>
	/// Hides the popup instantly, with the tween reset to its start.
	/// </summary>
	public void Reset()
	{
		this.VisibilityTweener.PlayForward();
		this.VisibilityTweener.ResetToBeginning();
		this.gameObject.SetActive( false );
	}

	public void Initialize( Vector3 position, int minValue, int currValue, int maxValue )
	{
		this.Transform.position = position;
		this.MinValue = minValue;
		this.CurrValue = currValue;
		this.MaxValue = maxValue;
		this.refresh();
		// Cancels a pending Hide_IE so it can't deactivate the reopened popup.
		this.StopAllCoroutines();
		this.gameObject.SetActive( true );
		this.VisibilityTweener.PlayForward();
	}

	void refresh()
	{
		this.CurrValueText.text = this.CurrValue.ToString();
	}

	public void OnTap_Confirm()
	{
		this.StartCoroutine( this.Hide_IE() );
	}

	IEnumerator Hide_IE()
	{
		this.VisibilityTweener.PlayReverse();
		yield return new WaitForSeconds( VisibilityTweener.duration );
		this.gameObject.SetActive( false );
	}

	public void OnTap_Minus()
	{
		// Example: with min 1 and current 1 the value stays 1, but the event still fires.
		this.CurrValue = Mathf.Max( this.CurrValue - 1, this.MinValue );
		this.refresh();
		if( this.OnTapped_Confirm != null )
			this.OnTapped_Confirm( CurrValue );
	}

	public void OnTap_Plus()
	{
		this.CurrValue = Mathf.Min( this.CurrValue + 1, this.MaxValue );
		this.refresh();
		if( this.OnTapped_Confirm != null )
			this.OnTapped_Confirm( CurrValue );
	}
}
