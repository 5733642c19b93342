/*
 * Keeps a text label in sync with the user's total purchase-item count, refreshing it on enable
 * and after each shop action.
 */
using Models;
using UnityEngine;
using UnityEngine.UI;

public class UIOrbCounterController : MonoBehaviour
{
	public Text OrbCount;

	private void OnEnable()
	{
		RefreshValues();
		MonoSingleton<DialogManager>.GetInstance.ShopController.OnShopActionFinished += RefreshValues;
	}

	private void OnDisable()
	{
		// Checks that the manager and its shop controller still exist before unsubscribing, so
		// disabling during teardown does not reach a missing object.
		if (ASingleton<DialogManager>.HasInstance() && (bool)MonoSingleton<DialogManager>.GetInstance.ShopController)
		{
			MonoSingleton<DialogManager>.GetInstance.ShopController.OnShopActionFinished -= RefreshValues;
		}
	}

	private void RefreshValues()
	{
		OrbCount.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetTotalPurchaseItemCount().ToString();
	}

	public void OnTap_Add()
	{
		DialogManager.OpenDialog_Shop();
	}
}
