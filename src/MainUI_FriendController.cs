/*
 * Shows the player's friend summary: their own ID, the mutual follow count, the follow count
 * against the maximum and the follower count. It also opens the friend list menu for a chosen
 * group or for a user found by search. Each list tap collects the matching users and runs
 * RepleceList_IE, which loads and caches the friend list menu the first time, passes it the users
 * and list type, and switches to it. The background is shown while this menu is active and hidden
 * when it is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Models;

public class MainUI_FriendController : AUIMenuEventListener
{
    public Text MyIDText;
    public Text FriendCountText;
    public Text FollowerListText;
    public Text FollowListText;
    public GameObject BG;
    public Canvas BGCanvas;

    private UIMenu friendListMenu;
    private MainUI_FriendListController friendListController;

    // =========================================
    // MonoBehavior Functions
    public override UnityEngine.Coroutine Initialize()
    {
        this.Refresh();
        return null;
    }

    public override void OnMenuActivate(UIMenu menu)
    {
        base.OnMenuActivate(menu);

        BG.SetActive(true);
        // One below the menu's canvas, so the background draws behind the menu.
        BGCanvas.sortingOrder = (menu.Canvas.sortingOrder - 1);

        this.Refresh();
    }

    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();

        BG.SetActive(false);
    }
    // =========================================

    /// <summary>
    /// データ更新をかける
    /// </summary>
    #region [PublicMethod]
    public void Refresh()
    {
        this.RefreshBonusText();
    }
    #endregion

    private void RefreshBonusText()
    {
        this.MyIDText.text = WebModelData.GetInstance.UserInfos.view_id;
        // The three counts are read separately, and only the follow count is shown against
        // max_friend_num.
        var followAndFollowerList = WebModelData.GetInstance.UserInfos.GetFriendUserList(Models.UserFriendModel.UserState.FollowEachOther).Count;
        var followList = WebModelData.GetInstance.UserInfos.GetFriendUserList(Models.UserFriendModel.UserState.Follow).Count;
        var followerList = WebModelData.GetInstance.UserInfos.GetFriendUserList(Models.UserFriendModel.UserState.Follower).Count;
        //相互フォローの人数を表示する
        FriendCountText.text = string.Format("{0}", followAndFollowerList);
        //フォロー人数を表示する
        FollowListText.text = string.Format("{0} / {1}", followList, WebModelData.GetInstance.UserInfos.max_friend_num);
        //フォロワーの人数を表示する
        FollowerListText.text = string.Format("{0}", followerList);
    }

    // リストの再表示
    private IEnumerator RepleceList_IE(MainUI_FriendListController.ListType listType, List<UserFriendModel> users)
    {
        // 表示データと表示タイプのセット
        if (friendListMenu == null)
        {
            // The menu is loaded and its controller cached only while friendListMenu is null, so
            // later calls reuse them.
            yield return MonoSingleton<UIMenuManager>.GetInstance.LoadUIMenu(UIMenuDefinitions.Menu.FriendList);
            friendListMenu = MonoSingleton<UIMenuManager>.GetInstance.GetLoadedUIMenu(UIMenuDefinitions.Menu.FriendList);
            if (friendListMenu != null)
            {
                friendListController = friendListMenu.MenuEventListener as MainUI_FriendListController;
            }
        }

        // リストの更新
        if (friendListController != null)
        {
            // If the menu or its controller could not be obtained, the list is not updated, but
            // the menu is still replaced.
            friendListController.SetUserList(users);
            friendListController.SetListType(listType);
        }

        // ウインドウを切り替える
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.FriendList);
        yield break;
    }

    // MonwBehavior Functions
    // =========================================

    /// <summary>
    /// タップイベント群
    /// </summary>
    #region [UI EventListeners]

    public void OnTap_FollowEachOtherList()
    {
        var followAndFollowerList = WebModelData.GetInstance.UserInfos.GetFriendUserList(UserFriendModel.UserState.FollowEachOther);
        StartCoroutine(RepleceList_IE(MainUI_FriendListController.ListType.FollowEachOtherList, followAndFollowerList));
    }

    public void OnTap_FollowList()
    {
        var followList = WebModelData.GetInstance.UserInfos.GetFriendUserList(UserFriendModel.UserState.Follow);
        StartCoroutine(RepleceList_IE(MainUI_FriendListController.ListType.FollowList, followList));
    }

    public void OnTap_FollowerList()
    {
        var followerList = WebModelData.GetInstance.UserInfos.GetFriendUserList(UserFriendModel.UserState.Follower);
        StartCoroutine(RepleceList_IE(MainUI_FriendListController.ListType.FollowerList, followerList));
    }

    public void OnTap_SearchUser()
    {
        // The search dialog gets the friend/find request path and the follow_id key; a hit calls
        // OnSuccess_SearchUser.
        var filter = "friend/find";
        var key = "follow_id";
        DialogManager.OpenDialog_SearchUser(Localization.Get("Dialog_UserSearch_Description_Friend"), OnSuccess_SearchUser, OnFailure_SearchUser, filter, key);
    }

    private void OnSuccess_SearchUser(Hashtable data)
    {
        // The one user found is wrapped in a single-element list for the SearchUser list type.
        var user = new Models.UserFriendModel();
        user.LoadData(data);
        var userList = new List<Models.UserFriendModel>();
        userList.Add(user);
        StartCoroutine(RepleceList_IE(MainUI_FriendListController.ListType.SearchUser, userList));
    }

    private void OnFailure_SearchUser()
    {

    }

    #endregion
}
