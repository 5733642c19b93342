using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The button that switches a box between its card list and its gadget list. It shows the list a
/// tap switches to, and a bubble with a count for that list (the sell screen shows there how many
/// of the other list are selected; 0 hides the bubble).
/// </summary>
public class UIList_SwitchButtonContainer : MonoBehaviour
{
	public Image ButtonImage;

	public Sprite ToCardSprite;

	public Sprite ToGadgetSprite;

	public Text ButtonText;

	public GameObject CounterBubble;

	public Text CounterText;

	/// <summary>
	/// The list shown now is currentMenuType; the button offers the other one.
	/// </summary>
	public void ChangeButtonSprite(MainUI_InventoryController.MenuTypes currentMenuType)
	{
		bool toGadget = currentMenuType != MainUI_InventoryController.MenuTypes.Gadget;
		if (ButtonImage != null)
		{
			ButtonImage.sprite = toGadget ? ToGadgetSprite : ToCardSprite;
		}
		if (ButtonText != null)
		{
			ButtonText.text = Localization.Get(toGadget ? "Inventory_Switch_ToGadget" : "Inventory_Switch_ToCard");
		}
	}

	public void SetCounter(int count)
	{
		CounterBubble.SetActiveSafe(count > 0);
		if (CounterText != null)
		{
			CounterText.text = count > 0 ? count.ToString() : string.Empty;
		}
	}
}
