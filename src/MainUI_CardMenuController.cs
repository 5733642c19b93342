using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The CardMenu hub: its buttons open the deck editor, the box, sell, combine, evolution and the
/// card collection.
/// </summary>
public class MainUI_CardMenuController : AUIMenuEventListener
{
	public Button DeckEditButton;

	void Awake()
	{
		DeckEditButton.onClick.AddListener(OnTap_DeckEdit);
	}

	public void OnTap_DeckEdit()
	{
		UIMenuManager.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.DeckEdition);
	}

	public void OnTap_Inventory()
	{
		UIMenuManager.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Inventory);
	}

	public void OnTap_Sell()
	{
		UIMenuManager.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Sell);
	}

	public void OnTap_Combine()
	{
		UIMenuManager.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Combine_BaseSelection);
	}

	public void OnTap_Evolution()
	{
		UIMenuManager.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Evolution_BaseSelection);
	}

	public void OnTap_CardCollection()
	{
		UIMenuManager.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.CardCollection);
	}
}
