/*
 * Shop menu. On activation it shows the user's free gacha point count with a 枚 suffix. Each tap
 * handler either opens a dialog (orb purchase, stamina recovery, contract web view) or replaces
 * the menu with the card box extension, gadget box extension or point exchange screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainUI_ShopController : AUIMenuEventListener
{
	/// <summary>
	/// 藍種の枚数をセットするテキストオブジェクト.
	/// </summary>
	public Text heroMedalCountText;

	public override void OnMenuActivate()
	{
		// The count is read each time the menu activates, so it shows the points held at that
		// moment.
		heroMedalCountText.text = string.Format("{0}枚", MonoSingleton<WebModelData>.GetInstance.UserInfos.GetFreeGachaPoints());
		base.OnMenuActivate();
	}

	public override void OnMenuDeactivate()
	{
		base.OnMenuDeactivate();
	}

	public void OnTap_PurchaseOrb()
	{
		DialogManager.OpenDialog_Shop();
	}

	public void OnTap_RecoverStamina()
	{
		DialogManager.OpenDialog_Stamina(DialogStaminaController.StaminaMode.StaminaRecovery);
	}

	public void OnTap_CardBoxExtention()
	{
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.CardBoxExtension);
	}

	public void OnTap_GadgetBoxExtention()
	{
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.GadgetBoxExtension);
	}

	public void OnTap_ExchangePoint()
	{
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.ExchangePoint);
	}

	public void OnTap_Contract()
	{
        DialogWebViewController.Open_SCT();
	}
}
