/*
 * Keeps a static visibility flag for the status bar and notifies subscribers each time Show is
 * called. The one-argument Show uses the LightContent style and the Fade animation.
 */
using UnityEngine;

public static class StatusBarManager
{
	#region Variables

	public enum StatusBarStyles { Default, LightContent, BlackTranslucent, BlackOpaque }
	public enum StatusBarAnims  { None, Fade, Slide }

	public static event System.Action OnStatusBarVisibilityChange;

	#endregion Variables

	// Properties ==================================================================	

	#region Properties

	public static bool IsVisible { get; private set; }

	#endregion Properties

	// Public Methods ==============================================================

	#region Methods

	public static void Show(bool isShow)
	{
		Show(isShow, StatusBarStyles.LightContent, StatusBarAnims.Fade);
	}
	public static void Show (bool isShow, StatusBarStyles style, StatusBarAnims anim)
	{
		IsVisible = isShow;
		
		SetStyle(style);
		SetAnim(anim);
		
		// The event fires on every call, even when isShow equals the current value; the null check
		// skips it when nothing is subscribed.
		if(OnStatusBarVisibilityChange != null)
			OnStatusBarVisibilityChange();
	}

	public static void SetStyle(StatusBarStyles style)
	{
	}
	public static void SetAnim(StatusBarAnims anim)
	{
	}
	
	#endregion Methods
}
