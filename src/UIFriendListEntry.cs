using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player of the friend and support lists: nickname, level, when they last logged in, their
/// leader card (CardEntry, which the list's card filter reads) and the follow state; a tap on it
/// is the list's.
/// </summary>
public class UIFriendListEntry : UIEntry<UserFriendModel>
{
	public UICardEntry CardEntry;
	public Text NameText;
	public Text LevelText;
	public Text LastLoginText;
	public GameObject FollowIcon;
	public GameObject FollowerIcon;

	public override void OnInitialize(UserFriendModel model)
	{
		NameText.text = model.user.nickname;
		LevelText.text = model.user.level.ToString();
		LastLoginText.text = ApiManager.UnixTimeStampToDateTime(model.user.login_ts).ToString("yyyy/MM/dd H:mm");
		if (model.main != null && model.main.Card != null)
		{
			CardEntry.Initialize(model.main);
		}
		UserFriendModel.UserState state = model.GetUserState;
		FollowIcon.SetActiveSafe(state == UserFriendModel.UserState.Follow || state == UserFriendModel.UserState.FollowEachOther);
		FollowerIcon.SetActiveSafe(state == UserFriendModel.UserState.Follower || state == UserFriendModel.UserState.FollowEachOther);
	}
}
