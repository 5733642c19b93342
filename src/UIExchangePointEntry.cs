using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero point exchange of the exchange menu: what it gives (the first of its shop objects, in a
/// generic entry), its text and its price in hero points; a tap on it is the menu's.
/// </summary>
public class UIExchangePointEntry : UIEntry<Shop_Model>
{
	public UIGenericEntry GenericEntryPrefab;
	public Transform GenericEntryHolder;
	public Text DescriptionText;
	public Text PriceText;

	private UIGenericEntry genericEntry;

	public override void OnInitialize(Shop_Model model)
	{
		MasterData_Shop shop = model.MasterShop;
		DescriptionText.text = shop.description;
		PriceText.text = string.Format("{0}枚", shop.consume_num);

		var shopObjects = MonoSingleton<WebModelData>.GetInstance.MasterData.ShopObjects.GetShopObjectsForShopID(model.shopID);
		if (shopObjects.Count > 0)
		{
			if (genericEntry == null)
			{
				GameObject go = Object.Instantiate(GenericEntryPrefab.gameObject);
				go.transform.SetParent(GenericEntryHolder, false);
				go.GetComponent<RectTransform>().Stretch();
				genericEntry = go.GetComponent<UIGenericEntry>();
			}
			genericEntry.Initialize((IRewardInfo)shopObjects[0]);
		}
	}
}
