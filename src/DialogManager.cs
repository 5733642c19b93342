using System;
using System.Collections;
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
	public DialogInventoryExpandController InventoryExpandController;
	public DialogShopController ShopController;
	public DialogStaminaController StaminaController;
	public DialogWebViewController WebViewController;
	public DialogSearchUserController SearchUserController;
	public DialogFriendController FriendController;
	/// <summary>
	/// The follow dialog, as the battle result names it (FriendController)
	/// </summary>
	public DialogFriendController FriendDialog { get { return FriendController; } }
	public DialogConfirmRewardController ConfirmRewardController;
	public DialogNotificationChallengeController NotificationChallengeController;
	public DialogAgeConfirmationController AgeConfirmationController;
	public DialodOptionController OptionController;
	public DialogLoading_NetworkConnect LoadingNetworkConnectController;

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

	public static void OpenDialog_YESNO(string content, Action onTapYES)
	{
		OpenDialog_YESNO(content, onTapYES, null);
	}

	public static void OpenDialog_YESNO(string title, string content, Action onTapYES, Action onTapNO = null)
	{
		GetInstance.YESNOController.OpenDialog(title, content, Localization.Get("Generic_Button_YES"), Localization.Get("Generic_Button_NO"), onTapYES, onTapNO);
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

	#region Inventory expand

	public static void CloseDialog_InventoryExpand()
	{
		GetInstance.InventoryExpandController.Close();
	}

	#endregion

	#region Shops

	/// <summary>
	/// The orb shop; its OnShopActionFinished tells the orb counters to read the orbs again.
	/// </summary>
	public static void OpenDialog_Shop()
	{
		GetInstance.ShopController.Open();
	}

	public static void OpenDialog_Stamina(DialogStaminaController.StaminaMode mode)
	{
		GetInstance.StaminaController.Open(mode);
	}

	public static void CloseDialog_Stamina()
	{
		GetInstance.StaminaController.Close();
	}

	/// <summary>
	/// What an exchange gives, with the question; onYes runs once the player says YES.
	/// </summary>
	public static void OpenDialog_ConfirmReward(Models.IRewardInfo reward, string message, Action onYes)
	{
		GetInstance.ConfirmRewardController.Open(reward, message, onYes);
	}

	/// <summary>
	/// The birthday, kept once given; onTapYES runs when an accepted one was given.
	/// </summary>
	public static void OpenDialog_AgeConfirmation(Action onTapYES, Action onTapNO)
	{
		GetInstance.AgeConfirmationController.Open(onTapYES, onTapNO);
	}

	#endregion

	#region Friends

	/// <summary>
	/// Finds a player by id: sends it to url under key, and hands the reply to onOK.
	/// </summary>
	public static void OpenDialog_SearchUser(string description, Action<Hashtable> onOK, Action onNG, string url, string key)
	{
		GetInstance.SearchUserController.Open(description, onOK, onNG, url, key);
	}

	public static void OpenDialog_Friend(Models.UserFriendModel model, string message, Action onOK, Action onNG, DialogFriendController.RequestType requestType)
	{
		OpenDialog_Friend(model, message, onOK, onNG, requestType, null);
	}

	public static void OpenDialog_Friend(Models.UserFriendModel model, string message, Action onOK, Action onNG, DialogFriendController.RequestType requestType, Action onClose)
	{
		GetInstance.FriendController.Open(model, message, onOK, onNG, requestType, onClose);
	}

	#endregion

	#region Web view, options, challenges, network

	public static void OpenDialog_WebView(string url, string title)
	{
		OpenDialog_WebView(url, title, false);
	}

	public static void OpenDialog_WebView(string url, string title, bool isNews)
	{
		GetInstance.WebViewController.Open(url, title, isNews);
	}

	public static void OpenDialog_Option()
	{
		GetInstance.OptionController.OpenDialog();
	}

	public static void OpenDialog_NotificationChallenge(Models.MasterData_Challenge challenge)
	{
		GetInstance.NotificationChallengeController.Open(challenge);
	}

	public static void OpenDialog_LoadingNetworkConnect(Action onTapCancel)
	{
		GetInstance.LoadingNetworkConnectController.Open(onTapCancel);
	}

	public static void CloseDialog_LoadingNetworkConnect()
	{
		GetInstance.LoadingNetworkConnectController.Close();
	}

	#endregion

	/// <summary>
	/// The back key goes to the dialog opened last (UIMenuManager leaves it alone while any is open);
	/// a dialog that is not escapable keeps it.
	/// </summary>
	private void Update()
	{
		if (HasAnyDialogOpen() && InputManager.PressedBackButton())
		{
			ADialog dialog = OpenedDialogs[OpenedDialogs.Count - 1];
			if (dialog.IsEscapable)
			{
				dialog.OnEscape();
			}
			InputManager.EatBackButtonEvent();
		}
	}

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
