/*
 * Dialog that shows stamina numbers and buys stamina through the shop endpoint on YES. OnEnable
 * fills the texts from localization keys for CurrentMode and subscribes to the API controller's
 * result event, and OnDisable unsubscribes. YES is ignored while a request is running and warns
 * when stamina is already full; otherwise a coroutine runs the request behind a loading icon. A
 * successful result writes the returned item counts and the capped stamina into the shared user
 * data, closes this dialog, refreshes the main UI and shows a success message.
 */
using static ApiConstants;
using MiniJSON;
using Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(APIGenericController))]
public class DialogStaminaController : ADialog {

	public Text TitleText;
	public Text ConsumeText;
	public Text CurrentStaminaCount;
	public Text ResultStaminaCount;

	/// <summary>
	/// True from the start of DoRequest_IE until its request returns, so further YES taps in that
	/// time start no second purchase.
	/// </summary>
	public bool IsInProcess
	{
		get;
		private set;
	}

	private APIGenericController APIController;

	public StaminaMode CurrentMode {
		get;
		private set;
	}

	protected override void Awake()
	{
		base.Awake ();
		APIController = GetComponent<APIGenericController> ();
	}

	protected override void OnEnable () {
		base.OnEnable ();
		RefreshValues ();
		APIController.OnReceivedApiResult += APIController_OnReceivedApiResult;
	}

	protected override void OnDisable () {
		base.OnDisable ();
		if (APIController != null) {
			APIController.OnReceivedApiResult -= APIController_OnReceivedApiResult;
		}
	}

	public void Open (StaminaMode mode)
	{
		// The mode is set before Open so any refresh triggered by enabling the dialog reads the
		// new mode.
		CurrentMode = mode;
		Open ();
	}

	public enum StaminaMode {
		StaminaRecovery,
		StaminaInsufficient,
	}

	private string getTitleTextLocKeyFromMode (StaminaMode consumeMode)
	{
		switch (consumeMode)
		{
		case StaminaMode.StaminaInsufficient:
			return "StaminaShop_Title_StaminaInsufficent";
		case StaminaMode.StaminaRecovery:
			return "StaminaShop_Title_StaminaRecovery";
		}

		// A mode with no case gives an empty key.
		return string.Empty;
	}

	private string getTextLocKeyFromMode (StaminaMode consumeMode)
	{
		switch (consumeMode)
		{
		case StaminaMode.StaminaInsufficient:
			return "StaminaShop_Text_StaminaInsufficent";
		case StaminaMode.StaminaRecovery:
			return "StaminaShop_Text_StaminaRecovery";
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Every mode, and the fallback, gives 1; the value is only formatted into the consume text and
	/// is not sent with the request.
	/// </summary>
	private int getPriceFromMode(StaminaMode consumeMode)
	{
		switch (consumeMode)
		{
		case StaminaMode.StaminaInsufficient:
			return 1;
		case StaminaMode.StaminaRecovery:
			return 1;
		}
		return 1;
	}

	public void RefreshValues()
	{
		RefreshValues (CurrentMode);
	}

	private void RefreshValues(StaminaMode consumeMode)
	{
		string titleStr = Localization.Get(getTitleTextLocKeyFromMode(consumeMode));
		// The localized text is a format string whose {0} receives the price, 1 here.
		string contentStr = string.Format(Localization.Get(getTextLocKeyFromMode(consumeMode)) , getPriceFromMode(consumeMode));

		this.TitleText.text = titleStr;
		this.ConsumeText.text = contentStr;
		this.CurrentStaminaCount.text = MonoSingleton< WebModelData >.GetInstance.UserInfos.stamina.ToString();
		// This shows max_stamina, the same value UpdateUserInfo caps purchased stamina to.
		this.ResultStaminaCount.text = MonoSingleton< WebModelData >.GetInstance.UserInfos.max_stamina.ToString();
	}

	public void OnClick_YES()
	{
		if (!IsInProcess)
		{
			if (!MonoSingleton< WebModelData >.GetInstance.UserInfos.IsStaminaFull ())
			{
				SoundManager.PlayCommonSE(Constants.UISEType.Validate);
				StartCoroutine(DoRequest_IE());
			}
			else
			{
				SoundManager.PlayCommonSE(Constants.UISEType.Warning);
				string textString = Localization.Get("ERROR_MSG_STAMINA_ALREADY_FULL");
				DialogManager.OpenDialog_OK(textString, DialogManager.CloseDialog_OK);
			}
		}
	}

	public void OnClick_NO()
	{
		Close ();
	}

	private IEnumerator DoRequest_IE()
	{
		this.IsInProcess = true;
		DialogManager.OpenDialog_LoadingIcon();

		// The request is the same for every mode: shop_id 1, num 1.
		string apiURL = "shop/buy";

		Hashtable data = new Hashtable();
		data.Add ("shop_id" , 1);
		data.Add ("num" , 1);

		// The outcome arrives through OnReceivedApiResult, not through this yield; the loading
		// icon closes whether or not the request failed.
		yield return APIController.LaunchRequest (apiURL, data);
		
		DialogManager.CloseDialog_LoadingIcon();
		this.IsInProcess = false;
	}

	private void APIController_OnReceivedApiResult(RequestErrors errorCode, Hashtable data) {
		// Errors other than NONE are not handled here, and the dialog stays open.
		if (errorCode == RequestErrors.NONE) {
			UpdateUserInfo(data);
			DialogManager.CloseDialog_Stamina();
			MainUI_UserInfoController.Refresh();
			DialogManager.OpenDialog_OK(Localization.Get("StaminaShop_Success"), null);
		}
	}

	private void UpdateUserInfo(Hashtable data)
	{
		Shop_BuyItemResponseModel newModel = new Shop_BuyItemResponseModel();
		newModel.LoadData (data);
		
		foreach (UserItemInfo item in newModel.item)
		{
			MonoSingleton< WebModelData >.GetInstance.UserInfos.SetItemCount((Models.MasterData_Item.Items)item.id , item.num);
		}
		
		// Capped at the user's maximum: with max 100 and a returned 120, 100 is stored.
		if (MonoSingleton< WebModelData >.GetInstance.UserInfos.max_stamina < newModel.stamina)
		{
			newModel.stamina = MonoSingleton< WebModelData >.GetInstance.UserInfos.max_stamina;
		}
		MonoSingleton< WebModelData >.GetInstance.UserInfos.SetStamina((int)newModel.stamina);
		MonoSingleton< WebModelData >.GetInstance.UserInfos.stamina_ts = newModel.stamina_ts;
	}
	
	/// <summary>
	/// Escape acts like NO and closes the dialog.
	/// </summary>
	public override void OnEscape()
	{
		OnClick_NO ();
	}
}
