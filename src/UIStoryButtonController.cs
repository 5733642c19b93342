/*
 * Story button that is shown and hidden by a tweener and takes no input while hidden. Showing it
 * rechecks whether any unlocked story entry is new and toggles the New icon. A tap raises
 * OnTapped_Story and then opens the ADV selection menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIStoryButtonController : MonoBehaviour
{
	public Button Button;
	public UITweener VisibilityTweener;
	public CanvasGroup CanvasGroup;
	public event Action OnTapped_Story;

	// *New.
	public GameObject _new_icon;

	void Awake()
	{
		// The button starts hidden and non-interactive.
		this.VisibilityTweener.ResetToBeginning();
		this.setInteractive( false );
	}

	void setInteractive( bool interactive )
	{
		this.Button.interactable = interactive;
		// Turning off raycast blocking stops the hidden button from catching taps.
		this.CanvasGroup.blocksRaycasts = interactive;
	}

	public void SetVisible( bool visible )
	{
		if( visible )
		{
			this.CheckNewStory ();
			this.VisibilityTweener.PlayForward();
			this.setInteractive( true );
		}
		else
		{
			this.VisibilityTweener.PlayReverse();
			this.setInteractive( false );
		}
	}

	public void OnTap_Story()
	{
		if( this.OnTapped_Story != null )
		{
			this.OnTapped_Story();
		}

		MonoSingleton<UIMenuManager>.GetInstance.OpenMenu( UIMenuDefinitions.Menu.ADVSelection );
	}

#region ADVSelection Functions
	/// <summary>
	///  Check New icon.
	/// </summary>
	public void CheckNewStory()

	{
		// The icon turns on at the first entry that is both unlocked and new, and the break skips
		// the later off call. Example: if only the second entry qualifies, the first pass turns
		// the icon off and the second turns it on.
		ShowNewAnimation (false);

		List<Models.MasterData_Adv> advs = MonoSingleton<WebModelData>.GetInstance.MasterData.Advs.Advs;
		if(advs != null)
		{
		for (int i = 0; i < advs.Count; i++)
		{
			if (advs [i].IsUnlocked) 
			{
				if (advs [i].IsNew) 
				{
					ShowNewAnimation (true);
					break;
				}
				
			}
			
			ShowNewAnimation (false);
			
		}
		}
		else
		{
			ShowNewAnimation (false);
		}
		
		
	}
	/// <summary>
	/// Shows the New animation.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	void ShowNewAnimation(bool show)
	{
		// A missing icon is ignored.
		if (_new_icon != null) 
		{
			_new_icon.SetActive (show);	
		}
	}
#endregion
}
