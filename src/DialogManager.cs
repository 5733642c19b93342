using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens and closes the shared dialogs of BaseDialogScene through static calls, and keeps the list
/// of the dialogs that are open.
/// </summary>
public class DialogManager : MonoSingleton<DialogManager>
{
	/// <summary>
	/// Every active dialog; each ADialog adds itself when enabled and removes itself when disabled.
	/// </summary>
	public static List<ADialog> OpenedDialogs = new List<ADialog>();

	public DialogOKController OKController;
	public DialogYESNOController YESNOController;
	public DialogAgreementController AgreementController;
	public DialogLoadingIconController LoadingIconController;
	public DialogTipsController TipsController;
	public DialogDownloadGaugeController DownloadGaugeController;
	public DialogCardDetailController CardDetailController;
	public DialogGadgetDetailController GadgetDetailController;
	public DialogLoginBonusController LoginBonusDialog;

	#region OK

	public static void OpenDialog_OK(string message)
	{
		OpenDialog_OK(message, null, false);
	}

	public static void OpenDialog_OK(string message, Action onTapOK)
	{
		OpenDialog_OK(message, onTapOK, false);
	}

	public static void OpenDialog_OK(string message, Action onTapOK, bool forceInFront)
	{
		GetInstance.OKController.OpenDialog(message, onTapOK, forceInFront);
	}

	public static void CloseDialog_OK()
	{
		GetInstance.OKController.Close();
	}

	#endregion

	#region YES / NO

	public static void OpenDialog_YESNO(string content, Action onTapYES, Action onTapNO)
	{
		GetInstance.YESNOController.OpenDialog(content, onTapYES, onTapNO);
	}

	public static void OpenDialog_YESNO(string title, string content, string buttonYESText, string buttonNOText, Action onTapYES, Action onTapNO, bool forceInFront)
	{
		GetInstance.YESNOController.OpenDialog(title, content, buttonYESText, buttonNOText, onTapYES, onTapNO, forceInFront);
	}

	public static void CloseDialog_YESNO()
	{
		GetInstance.YESNOController.Close();
	}

	#endregion

	#region Agreement

	/// <summary>
	/// The terms of service; the answer is read from AgreementController.LastResult once it closes.
	/// </summary>
	public static void OpenDialog_Agreement()
	{
		GetInstance.AgreementController.Open_Agreement(null, null);
	}

	#endregion

	#region Loading icon, download gauge, tips

	public static void OpenDialog_LoadingIcon()
	{
		GetInstance.LoadingIconController.OpenDialog();
	}

	public static void CloseDialog_LoadingIcon()
	{
		GetInstance.LoadingIconController.Close();
	}

	public static void OpenDialog_DownloadGauge()
	{
		GetInstance.DownloadGaugeController.SetValue(0f);
		GetInstance.DownloadGaugeController.Open();
	}

	public static void CloseDialog_DownloadGauge()
	{
		GetInstance.DownloadGaugeController.Close();
	}

	public static void OpenDialog_Tips()
	{
		GetInstance.TipsController.OpenTips();
	}

	public static void CloseDialog_Tips()
	{
		GetInstance.TipsController.Close();
	}

	#endregion

	#region Login bonus

	/// <summary>
	/// The bonus windows of this login, one after another; LoginBonusDialog.IsOpen stays true until
	/// the player has tapped through them.
	/// </summary>
	public static void OpenDialog_LoginBonus()
	{
		GetInstance.LoginBonusDialog.OpenDialog();
	}

	#endregion

	#region Card and gadget details

	/// <summary>
	/// An owned card from its list entry: a favourite change there is reported with that entry.
	/// </summary>
	public static void OpenDialog_CardDetails(UICardEntry cardEntry)
	{
		GetInstance.CardDetailController.Open(cardEntry);
	}

	public static void OpenDialog_CardDetails(Models.PlayerCharacterModel characterModel)
	{
		GetInstance.CardDetailController.Open(characterModel);
	}

	/// <summary>
	/// A card with no list entry, such as a gacha, combine or evolution result; playAnim plays the
	/// reveal for the card's rarity.
	/// </summary>
	public static void OpenDialog_CardDetails(Models.PlayerCharacterModel characterModel, bool playAnim, bool skipTransition)
	{
		GetInstance.CardDetailController.Open(characterModel, playAnim, skipTransition);
	}

	public static void CloseDialog_CardDetails()
	{
		GetInstance.CardDetailController.Close();
	}

	/// <summary>
	/// An owned gadget from its list entry: a favourite change there is reported with that entry.
	/// </summary>
	public static void OpenDialog_GadgetDetails(UIGadgetEntry gadgetEntry)
	{
		GetInstance.GadgetDetailController.Open(gadgetEntry);
	}

	public static void OpenDialog_GadgetDetails(Models.GadgetDataModel gadgetModel)
	{
		GetInstance.GadgetDetailController.Open(gadgetModel);
	}

	public static void OpenDialog_GadgetDetails(Models.GadgetDataModel gadgetModel, bool playAnim, bool skipTransition)
	{
		GetInstance.GadgetDetailController.Open(gadgetModel, playAnim, skipTransition);
	}

	#endregion

	public static bool HasAnyDialogOpen()
	{
		return OpenedDialogs.Count > 0;
	}

	public static void CloseAllDialogs()
	{
		foreach (ADialog dialog in OpenedDialogs.ToArray())
			dialog.Close();
	}
}
