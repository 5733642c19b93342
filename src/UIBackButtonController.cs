using System;
using UnityEngine;

/// <summary>
/// The back button of the main scene's menus: a tap tells the listeners of OnTapped_Back (a screen
/// that has to tidy up before it is left), then goes back one menu.
/// </summary>
public class UIBackButtonController : MonoBehaviour
{
	public event Action OnTapped_Back;

	/// <summary>
	/// Called by the button. Ignored with no menu open, while the menus are changing or while a
	/// dialog is open, as the device's back button is.
	/// </summary>
	public void OnTap_Back()
	{
		UIMenuManager menuManager = MonoSingleton<UIMenuManager>.GetInstance;
		if (menuManager.CurrentMenu == null || menuManager.IsBusy || DialogManager.HasAnyDialogOpen())
		{
			return;
		}

		if (OnTapped_Back != null)
		{
			OnTapped_Back();
		}

		menuManager.Back();
	}
}
