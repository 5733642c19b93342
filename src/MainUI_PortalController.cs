using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main scene's bottom bar: its buttons open Home and the menus at their top (the card menu,
/// the quest categories, the gacha, the shop, the other menu); an input block covers it while a
/// flow must not be left (matchmaking).
/// </summary>
public class MainUI_PortalController : MonoBehaviour
{
	public Transform CharacterButton;
	public GameObject InputBlock;

	public void SetInputBlockActive(bool active)
	{
		InputBlock.SetActive(active);
	}

	public void OnTap_Home()
	{
		StartCoroutine(openHome());
	}

	public void OnTap_Character()
	{
		openTop(UIMenuDefinitions.Menu.CardMenu);
	}

	public void OnTap_Quest()
	{
		openTop(UIMenuDefinitions.Menu.QuestCategory);
	}

	public void OnTap_Gacha()
	{
		openTop(UIMenuDefinitions.Menu.Gasha);
	}

	public void OnTap_Shop()
	{
		openTop(UIMenuDefinitions.Menu.Shop);
	}

	public void OnTap_Menu()
	{
		openTop(UIMenuDefinitions.Menu.Menu);
	}

	/// <summary>As the back key's way home: every menu closed, then Home.</summary>
	IEnumerator openHome()
	{
		yield return UIMenuManager.GetInstance.CloseAllMenus();
		UIMenuManager.GetInstance.OpenMenu(UIMenuDefinitions.Menu.Home);
	}

	void openTop(UIMenuDefinitions.Menu menu)
	{
		if (!UIMenuManager.GetInstance.IsMenuOpen(menu))
		{
			UIMenuManager.GetInstance.OpenMenu(menu);
		}
	}
}
