using UnityEngine;

/// <summary>
/// The other menu (the bottom bar's Menu button): the options dialog, and the menus and pages that
/// nothing else opens (friends, presents, challenges, lessons, terms, help).
/// </summary>
public class MainUI_MenuController : AUIMenuEventListener
{
	public void OnTap_Option()
	{
		DialogManager.OpenDialog_Option();
	}

	public void OnTap_Friend()
	{
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Friend);
	}

	public void OnTap_Present()
	{
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Present);
	}

	public void OnTap_Challenge()
	{
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Challenge);
	}

	public void OnTap_Lesson()
	{
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.SubGame_SlotSelection);
	}

	public void OnTap_Terms()
	{
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Terms);
	}

	public void OnTap_Help()
	{
		DialogManager.OpenDialog_WebView(GameConfig.URLs.URL_HELP, Localization.Get("WebView_Title_Help"), false);
	}
}
