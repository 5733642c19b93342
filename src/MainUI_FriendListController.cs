/*
 * Menu that lists users for one of four list kinds, each with its own title, counter and tap
 * action. OnMenuActivate sets the texts and calls Refresh. Refresh optionally reloads the list
 * from WebModelData, fills pooled entries, and orders them by last login through
 * FilterAndSortRefresh. Tapping an entry opens a follow or unfollow dialog whose success callback
 * reloads the list, or closes the menu for search results. The sort menu shares sortCache and
 * calls FilterAndSortRefresh back when confirmed, and the back handler is added on activate and
 * removed on deactivate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUI_FriendListController : AUIMenuEventListener
{
    /// <summary>
    /// Set in the inspector or through SetListType before activation. OnMenuActivate, Refresh,
    /// GetLastUserList and OnTap_Entry all branch on it.
    /// </summary>
    public enum ListType
    {
        FollowList,
        FollowerList,
        FollowEachOtherList,
        SearchUser,
    }

    [SerializeField] private Text titleText;
    [SerializeField] private Text countText;

    [SerializeField] private ListType listType;
    [SerializeField] private UIFriendListEntry entryPrefab;
    [SerializeField] RectTransform entryHolder;

    [SerializeField] GameObject BG;
    [SerializeField] Canvas BGCanvas;

    /// <summary>
    /// Entries that passed the filter, in display order; each FilterAndSortRefresh rebuilds it.
    /// </summary>
    List<UIFriendListEntry> entries = new List<UIFriendListEntry>();
    PoolSystem<UIFriendListEntry> entryPool = new PoolSystem<UIFriendListEntry>();

    /// <summary>
    /// Users being shown. SetUserList supplies it, and Refresh(true) replaces it from WebModelData
    /// for every type except SearchUser.
    /// </summary>
    List<Models.UserFriendModel> userList = new List<Models.UserFriendModel>();

    FriendSortCache sortCache = new FriendSortCache();
    /// <summary>
    /// Taken from the sort menu's listener the first time that menu opens, then reused.
    /// </summary>
    MainUI_CardSortController sortController;

    public override Coroutine Initialize()
    {
        return null;
    }

    public override void OnMenuActivate(UIMenu menu)
    {
        BG.SetActive(true);	
        base.OnMenuActivate(menu);
        // sortCache is cleared before Refresh reads its TempCardSort and TempCardFilter.
        sortCache.Clear();

        if (listType == ListType.FollowList)
            OnActivate_FollowList();
        else if (listType == ListType.FollowerList)
            OnActivate_FollowerList();
        else if (listType == ListType.FollowEachOtherList)
            OnActivate_FollowEachOtherList();
        else if (listType == ListType.SearchUser)
            OnActivate_SearchUserList();

        // Paired with the removal in OnMenuDeactivate, so repeated activations don't stack
        // handlers.
        MonoSingleton<UIMenuManager>.GetInstance.OnBack += BackButtonEvent;

        Refresh();
        // One below the menu's canvas so BG draws behind the menu.
        BGCanvas.sortingOrder = menu.Canvas.sortingOrder - 1;
    }

    /// <summary>
    /// Sorts userList in place by login_ts with the latest first. b - a is positive when b logged
    /// in later, so a=100, b=200 gives 100 and puts b first. All pooled entries are deactivated,
    /// then one is taken per user. Only those whose card entry passes filter.FilterPredicate are
    /// activated and added to entries, and the rest stay inactive. Sibling indexes are then set to
    /// follow that order.
    /// </summary>
    void FilterAndSortRefresh(CardInventory_Sort sort, CardInventory_Filter filter)
    {
        var cardEntries = new List<UICardEntry>();
        entries.Clear();
        this.entryPool.DeactivateAll();

        this.userList.Sort((a, b) => b.user.login_ts - a.user.login_ts);

        foreach (var data in userList)
        {
            var entry = entryPool.Get();
            entry.Initialize(data);

            if (filter.FilterPredicate(entry.CardEntry))
            {
                entries.Add(entry);
                cardEntries.Add(entry.CardEntry);
                // Entries are reused from the pool; Initialize drops the handler an earlier
                // refresh added.
                entry.OnTapEntry += OnTap_Entry;
                entry.gameObject.SetActive(true);
            }
        }

        for (var i = 0; i < entries.Count; i++)
        {
            var entry = entries[i];
            entry.transform.SetSiblingIndex(i);
        }
        // OpenSort_IE adds this handler each time the sort menu opens, and removing it here keeps
        // it to one call per opening. When called from Refresh with no handler added, the removal
        // does nothing.
        sortCache.OnConfirmWithArgs -= FilterAndSortRefresh;
    }

    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();

        MonoSingleton<UIMenuManager>.GetInstance.OnBack -= BackButtonEvent;
    }

    #region LIST_FUNC

    public void SetListType(ListType listType)
    {
        this.listType = listType;
    }

    /// <summary>
    /// The field becomes the caller's list itself, not a copy. Clear empties the list held before,
    /// which may be one passed in by an earlier call.
    /// </summary>
    public void SetUserList(List<Models.UserFriendModel> users)
    {
        userList.Clear();
        userList = users;
    }

    void OnActivate_FollowList()
    {
        titleText.text = Localization.Get("FriendList_Follow_Title");
        countText.text =
            string.Format(Localization.Get("FriendList_FriendCount"),
                this.userList.Count,
                    MonoSingleton<WebModelData>.GetInstance.UserInfos.max_friend_num);
    }

    /// <summary>
    /// Followers are counted against the MaxFollowerNum config, while the follow and mutual lists
    /// use the user's max_friend_num.
    /// </summary>
    void OnActivate_FollowerList()
    {
        titleText.text = Localization.Get("FriendList_Follower_Title");
        countText.text =
            string.Format(Localization.Get("FriendList_FriendCount"),
                this.userList.Count,
                    MonoSingleton<WebModelData>.GetInstance.MasterData.Configs.GetInt(Models.MasterData_Configs.ConfigKeys.MaxFollowerNum));
    }

    void OnActivate_FollowEachOtherList()
    {
        titleText.text = Localization.Get("FriendList_FollowEachOther_Title");
        countText.text =
            string.Format(Localization.Get("FriendList_FriendCount"),
                this.userList.Count,
                    MonoSingleton<WebModelData>.GetInstance.UserInfos.max_friend_num);
    }

    /// <summary>
    /// Search results show no counter, and Refresh also leaves the count text empty for this type.
    /// </summary>
    void OnActivate_SearchUserList()
    {
        titleText.text = Localization.Get("FriendList_SarchUser_Title");
        countText.text = string.Empty;
    }



    void GenerateEntries()
    {
        // Asks the pool for as many entries as there are users, parented under entryHolder.
        this.entryPool.GeneratePoolFromPrefab(this.entryPrefab, this.userList.Count, this.entryHolder);
    }

    /// <summary>
    /// getLastUserList is true after a follow change, so the list is reloaded before rebuilding.
    /// The counter is rewritten because the user count may have changed.
    /// </summary>
    void Refresh(bool getLastUserList = false)
    {
        if (getLastUserList)
            GetLastUserList();

        GenerateEntries();
        FilterAndSortRefresh(sortCache.TempCardSort, sortCache.TempCardFilter);

        if (listType == ListType.FollowerList )
        {
            countText.text =
            string.Format(Localization.Get("FriendList_FriendCount"),
                this.userList.Count,
                    MonoSingleton<WebModelData>.GetInstance.MasterData.Configs.GetInt(Models.MasterData_Configs.ConfigKeys.MaxFollowerNum));
        }
        else if (listType != ListType.SearchUser)
        {
            countText.text =
            string.Format(Localization.Get("FriendList_FriendCount"),
                this.userList.Count,
                    MonoSingleton<WebModelData>.GetInstance.UserInfos.max_friend_num);
        }
    }

    void GetLastUserList()
    {
        // SearchUser has no branch, so its list stays as SetUserList gave it.
        if (listType == ListType.FollowList)
            this.userList = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetFriendUserList(Models.UserFriendModel.UserState.Follow);
        else if (listType == ListType.FollowerList)
            this.userList = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetFriendUserList(Models.UserFriendModel.UserState.Follower);
        else if (listType == ListType.FollowEachOtherList)
            this.userList = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetFriendUserList(Models.UserFriendModel.UserState.FollowEachOther);
    }
    #endregion LIST_FUNC

    #region INPUT
    /// <summary>
    /// Follow and mutual lists offer unfollow and the follower list offers follow, and on success
    /// each reloads with Refresh(true). Search results choose by the user's state: followed or
    /// mutual users get unfollow, while followers or unrelated users get follow. For search
    /// results, success hides BG and goes back one menu instead of reloading.
    /// </summary>
    public void OnTap_Entry(UIEntry<Models.UserFriendModel> entry)
    {
        if(listType == ListType.FollowList)
        {
            string message = string.Format(Localization.Get("Dialog_UnFollow_Description"), entry.Model.user.nickname);
            DialogManager.OpenDialog_Friend(entry.Model,
                                                message,
                                                    () =>
                                                    {
                                                        Refresh(true);
                                                    },
                                                    null,
                                                    DialogFriendController.RequestType.Unfollow);
        }
        else if (listType == ListType.FollowerList)
        {
            string message = string.Format(Localization.Get("Dialog_Follow_Description"), entry.Model.user.nickname);
            DialogManager.OpenDialog_Friend(entry.Model,
                                                message,
                                                    () =>
                                                    {
                                                        Refresh(true);
                                                    },
                                                    null,
                                                    DialogFriendController.RequestType.Follow);
        }
        else if (listType == ListType.FollowEachOtherList)
        {
            string message = string.Format(Localization.Get("Dialog_UnFollow_Description"), entry.Model.user.nickname);
            DialogManager.OpenDialog_Friend(entry.Model,
                                                message,
                                                    () =>
                                                    {
                                                        Refresh(true);
                                                    },
                                                    null,
                                                    DialogFriendController.RequestType.Unfollow);
        }
        else if (listType == ListType.SearchUser)
        {
            if (entry.Model.GetUserState == Models.UserFriendModel.UserState.Follow ||
                    entry.Model.GetUserState == Models.UserFriendModel.UserState.FollowEachOther)
            {
                string message = string.Format(Localization.Get("Dialog_UnFollow_Description"), entry.Model.user.nickname);
                DialogManager.OpenDialog_Friend(entry.Model,
                                                    message,
                                                        () =>
                                                        {
                                                            BG.SetActive(false);
                                                            MonoSingleton<UIMenuManager>.GetInstance.Back();
                                                        },
                                                        null,
                                                        DialogFriendController.RequestType.Unfollow);
            }
            else if (entry.Model.GetUserState == Models.UserFriendModel.UserState.Follower ||
                    entry.Model.GetUserState == Models.UserFriendModel.UserState.None)
            {
                string message = string.Format(Localization.Get("Dialog_Follow_Description"), entry.Model.user.nickname);
                DialogManager.OpenDialog_Friend(entry.Model,
                                                    message,
                                                        () =>
                                                        {
                                                            BG.SetActive(false);
                                                            MonoSingleton<UIMenuManager>.GetInstance.Back();
                                                        },
                                                        null,
                                                        DialogFriendController.RequestType.Follow);
            }
        }
    }

    public void OnTap_Sort()
    {
        // Started by name, so StopCoroutine with the same name can end it.
        this.StartCoroutine("OpenSort_IE");
    }

    /// <summary>
    /// Loads the sort menu first so its listener can be read, then subscribes FilterAndSortRefresh
    /// to the cache and hands over the cache before opening the menu.
    /// </summary>
    IEnumerator OpenSort_IE()
    {
        yield return MonoSingleton<UIMenuManager>.GetInstance.LoadUIMenu(UIMenuDefinitions.Menu.SortCard);
        var menu = MonoSingleton<UIMenuManager>.GetInstance.GetLoadedUIMenu(UIMenuDefinitions.Menu.SortCard);

        if (sortController == null)
        {
            sortController = menu.MenuEventListener as MainUI_CardSortController;
        }

        sortCache.OnConfirmWithArgs += FilterAndSortRefresh;
        sortController.SetCache(this.sortCache);
        yield return MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.SortCard);
    }

    /// <summary>
    /// Runs on the manager's OnBack while this menu is active and hides BG, which OnMenuActivate
    /// showed.
    /// </summary>
    void BackButtonEvent()
    {
        this.BG.SetActive(false);
    }
    #endregion INPUT
}
