using Models;
using UnityEngine.UI;

/// <summary>
/// An orb pack of the orb shop: its name and price; a tap on it buys it (the shop dialog's).
/// </summary>
public class UIPurchaseItemEntry : UIEntry<MasterData_PurchaseItem>
{
	public Text NameText;
	public Text PriceText;

	public override void OnInitialize(MasterData_PurchaseItem model)
	{
		NameText.text = model.name;
		PriceText.text = string.Format("¥{0}", model.price);
	}
}
