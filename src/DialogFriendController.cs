using System;
using System.Collections;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks whether to follow or unfollow a player; YES sends friend/follow or friend/unfollow with
/// the player's view id as follow_id, keeps the answer in the user's friend list, then closes and
/// calls onOK. A refusal (the follow limit...) shows its notice and calls onNG; NO closes and calls
/// onNG. onClose runs whenever the dialog closes.
/// </summary>
[RequireComponent(typeof(APIGenericController))]
public class DialogFriendController : ADialog
{
	public enum RequestType
	{
		Follow,
		Unfollow,
	}

	public Text Content;
	public UIFriendListEntry UserEntry;

	private APIGenericController APIController;
	private UserFriendModel model;
	private RequestType requestType;
	private Action onOK;
	private Action onNG;
	private Action onClose;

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

	public void Open(UserFriendModel model, string message, Action onOK, Action onNG, RequestType requestType, Action onClose)
	{
		this.model = model;
		this.requestType = requestType;
		this.onOK = onOK;
		this.onNG = onNG;
		this.onClose = onClose;
		Content.text = message;
		UserEntry.Initialize(model);
		Open();
	}

	public void OnTap_YES()
	{
		var data = new Hashtable();
		data.Add("follow_id", model.user.view_id);
		APIController.LaunchRequest(requestType == RequestType.Follow ? "friend/follow" : "friend/unfollow", data);
	}

	public void OnTap_NO()
	{
		Finish(onNG);
	}

	public override void OnEscape()
	{
		OnTap_NO();
	}

	/// <summary>
	/// Closes, then calls the answer's callback and onClose.
	/// </summary>
	private void Finish(Action answer)
	{
		Action closed = onClose;
		onOK = onNG = onClose = null;
		Close();
		if (answer != null)
		{
			answer();
		}
		if (closed != null)
		{
			closed();
		}
	}

	private void OnApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
	{
		if (errorCode != ApiConstants.RequestErrors.OK)
		{
			DialogManager.OpenDialog_OK(Localization.Get(errorCode == ApiConstants.RequestErrors.ERROR_FOLLOW_LIMIT ? "Dialog_Follow_Limit" : "ERROR_MSG_REQUEST_REFUSED"));
			Finish(onNG);
			return;
		}
		UserInfos userInfos = MonoSingleton<WebModelData>.GetInstance.UserInfos;
		bool follow = requestType == RequestType.Follow;
		if (follow && !userInfos.IsExistFriend(model.user.view_id))
		{
			userInfos.AddFollowList(model);
		}
		else
		{
			userInfos.UpdateFriendUserList(model.user.view_id, follow);
		}
		Finish(onOK);
	}
}
