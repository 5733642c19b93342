using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Finds a player by the id typed: sends it under the caller's key to the caller's URL (friend/find
/// with follow_id), then closes and hands the reply to onOK. An unknown id keeps the dialog open
/// with a notice; Cancel closes it and calls onNG.
/// </summary>
[RequireComponent(typeof(APIGenericController))]
public class DialogSearchUserController : ADialog
{
	public Text DescriptionText;
	public InputField IDInput;

	private APIGenericController APIController;
	private Action<Hashtable> onOK;
	private Action onNG;
	private string url;
	private string key;

	protected override void Awake()
	{
		base.Awake();
		APIController = GetComponent<APIGenericController>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		APIController.OnReceivedApiResult += OnApiResult;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (APIController != null)
		{
			APIController.OnReceivedApiResult -= OnApiResult;
		}
	}

	public void Open(string description, Action<Hashtable> onOK, Action onNG, string url, string key)
	{
		DescriptionText.text = description;
		IDInput.text = string.Empty;
		this.onOK = onOK;
		this.onNG = onNG;
		this.url = url;
		this.key = key;
		Open();
	}

	public void OnTap_Search()
	{
		string id = IDInput.text.Trim();
		if (string.IsNullOrEmpty(id))
		{
			DialogManager.OpenDialog_OK(Localization.Get("Dialog_UserSearch_Empty"));
			return;
		}
		if (id == MonoSingleton<WebModelData>.GetInstance.UserInfos.view_id)
		{
			DialogManager.OpenDialog_OK(Localization.Get("Dialog_UserSearch_Self"));
			return;
		}
		var data = new Hashtable();
		data.Add(key, id);
		APIController.LaunchRequest(url, data);
	}

	public void OnTap_Cancel()
	{
		Action ng = onNG;
		Close();
		if (ng != null)
		{
			ng();
		}
	}

	public override void Close()
	{
		base.Close();
		onOK = null;
		onNG = null;
	}

	public override void OnEscape()
	{
		OnTap_Cancel();
	}

	private void OnApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
	{
		if (errorCode == ApiConstants.RequestErrors.OK)
		{
			Action<Hashtable> ok = onOK;
			Close();
			if (ok != null)
			{
				ok(data);
			}
		}
		else if (errorCode == ApiConstants.RequestErrors.ERROR_USER_NOT_FOUND)
		{
			DialogManager.OpenDialog_OK(Localization.Get("Dialog_UserSearch_NotFound"));
		}
		else
		{
			DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_REQUEST_REFUSED"));
		}
	}
}
