/*
 * Asks the player to confirm growing the card inventory by a fixed step of 5. Each time it is
 * enabled it fills in the current size and the size after the step, and subscribes to the API
 * controller's result event, which it drops again on disable. Yes runs a coroutine guarded by
 * IsInProcess that passes a success result to the same handler, which raises the stored size,
 * closes this dialog and shows a success message.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(APIGenericController))]
public class DialogInventoryExpandController : ADialog
{
	private APIGenericController APIController;

	private const int InventoryExpandStep = 5;

	public Text TitleText;

	public Text ConsumeText;

	public Text CurrentInventoryCount;

	public Text ResultInventoryCount;

	/// <summary>
	/// True while DoRequest_IE runs, so repeated Yes taps start no second request.
	/// </summary>
	public bool IsInProcess
	{
		get;
		private set;
	}

	protected override void Awake()
	{
		base.Awake();
		this.APIController = base.GetComponent<APIGenericController>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		this.RefreshValues();
		this.APIController.OnReceivedApiResult += new Action<ApiConstants.RequestErrors, Hashtable>(this.APIController_OnReceivedApiResult);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (this.APIController != null)
		{
			this.APIController.OnReceivedApiResult -= new Action<ApiConstants.RequestErrors, Hashtable>(this.APIController_OnReceivedApiResult);
		}
	}

	private void RefreshValues()
	{
		string text = Localization.Get("InventoryShop_Title");
		// The consume text is formatted with the value 1 in its first placeholder.
		string text2 = string.Format(Localization.Get("InventoryShop_Text"), 1);
		this.TitleText.text = text;
		this.ConsumeText.text = text2;
		this.CurrentInventoryCount.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize().ToString();
		// The result shows current plus 5 only when expansion is allowed, e.g. 50 becomes 55; at
		// the limit both numbers are the same.
		int num = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize();
		if (MonoSingleton<WebModelData>.GetInstance.UserInfos.CanExpandInventory())
		{
			num += 5;
		}
		this.ResultInventoryCount.text = num.ToString();
	}

	public void OnClick_YES()
	{
		if (!this.IsInProcess)
		{
			// At the limit an OK dialog explains it, and its button only closes that dialog.
			if (MonoSingleton<WebModelData>.GetInstance.UserInfos.CanExpandInventory())
			{
				base.StartCoroutine(this.DoRequest_IE());
			}
			else
			{
				string message = Localization.Get("ERROR_MSG_EXPAND_INVENTORY_LIMIT_REACHED");
				DialogManager.OpenDialog_OK(message, new Action(DialogManager.CloseDialog_OK));
			}
		}
	}

	public void OnClick_NO()
	{
		this.Close();
	}

	private IEnumerator DoRequest_IE()
	{
		this.IsInProcess = true;
		DialogManager.OpenDialog_LoadingIcon();
		// The handler is called directly with NO_ERROR and no data, so the size change happens
		// within this single step between showing and hiding the loading icon.
		this.APIController_OnReceivedApiResult(ApiConstants.RequestErrors.NO_ERROR, null);
		DialogManager.CloseDialog_LoadingIcon();
		this.IsInProcess = false;
		yield break;
	}

	private void APIController_OnReceivedApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
	{
		// Any other error code leaves the inventory size unchanged and the dialog open.
		if (errorCode == ApiConstants.RequestErrors.NO_ERROR)
		{
			// The new size is the current one plus 5, the same step RefreshValues previewed.
			MonoSingleton<WebModelData>.GetInstance.UserInfos.SetInventorySize(MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize() + 5);
			DialogManager.CloseDialog_InventoryExpand();
			DialogManager.OpenDialog_OK(Localization.Get("InventoryShop_Success"), null);
		}
	}
}
