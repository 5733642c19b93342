/*
 * Sends the quest-end request to the server and holds the caller until the reply arrives.
 * LaunchQuestEnd starts DoRequest_IE, which builds a Hashtable from the current quest data and
 * launches "quest/end" through APIGenericController. It then waits while IsInProcess is true. Only
 * a RecvMsg reply, handled by APIController_OnReceivedApiResult, clears that flag and stores the
 * response. The same flag keeps a second request from starting.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(APIGenericController))]
public class BattleQuestEnder : MonoBehaviour
{
    /// <summary>
    /// Fetched in Awake. RequireComponent keeps the component on the same GameObject.
    /// </summary>
    private APIGenericController APIController;

    #region Properties
    public bool IsInProcess { get; set; }
    /// <summary>
    /// Static and created on first use, so the invalid-UUID dialog reuses one delegate that resets
    /// the game.
    /// </summary>
    private static Action OkAction;
    #endregion

    #region Container
    #endregion

    #region cTor
    #endregion

    #region Override
    private void Awake()
    {
        this.APIController = this.GetComponent<APIGenericController>();
    }

    private void OnEnable()
    {
        this.APIController.OnReceivedApiResult += this.APIController_OnReceivedApiResult;
    }

    private void OnDisable()
    {
        this.APIController.OnReceivedApiResult -= this.APIController_OnReceivedApiResult;
    }

    #endregion

    #region Accessor
    #endregion

    #region Action
    /// <summary>
    /// Returns null while a request is running. A caller that yields this result waits only one
    /// frame.
    /// </summary>
    public Coroutine LaunchQuestEnd()
    {
        if (!this.IsInProcess)
        {
            return this.StartCoroutine(this.DoRequest_IE());
        }
        return null;
    }
    #endregion

    #region Predicate
    #endregion

    #region Private
    #endregion

    #region Protected
    /// <summary>
    /// Every request carries the quest UUID and the result code. Submissions, drops, members,
    /// lucks, rarities and map coins are added only for a Win.
    /// </summary>
    private IEnumerator DoRequest_IE()
    {
        this.IsInProcess = true;
        Hashtable data = new Hashtable();
        {
            string quest_uuid = WebModelData.GetInstance.CurrentQuestModel.Data.QuestUUID;
            if (!string.IsNullOrEmpty(quest_uuid))
            {
                data.Add("quest_uuid", quest_uuid);
                data.Add("result", (int)WebModelData.GetInstance.CurrentQuestModel.Data.Result);

                if (WebModelData.GetInstance.CurrentQuestModel.Data.Result == BattlePhaseManager.Results.Win)
                {
                    //Submission List
                    if (BattleSubMissionManager.GetInstance.subMissions.Count > 0)
                    {
                        List<int> successedSubmissions = new List<int>();
                        for (int i = 0; i < BattleSubMissionManager.GetInstance.subMissions.Count; i++)
                        {
                            if (BattleSubMissionManager.GetInstance.subMissions[i].IsSuccess())
                            {
                                successedSubmissions.Add(BattleSubMissionManager.GetInstance.subMissions[i].SubMissionIndex);
                            }
                        }
                        if (successedSubmissions.Count > 0)
                            data.Add("sub_res", successedSubmissions.ToArray());
                    }
                    //Drops
                    if (BattleDropManager.GetInstance.ObtainedDrops.Count > 0)
                    {
                        int[] drops = new int[BattleDropManager.GetInstance.ObtainedDrops.Count];
                        for (int i = 0; i < BattleDropManager.GetInstance.ObtainedDrops.Count; i++)
                            drops[i] = BattleDropManager.GetInstance.ObtainedDrops[i].id;
                        data.Add("drops", drops);
                    }
                    //Members
                    ArrayList memberList = new ArrayList();
                    ArrayList luckList = new ArrayList();
                    List<Models.PlayerInfoModel> memberData = new List<Models.PlayerInfoModel>();
                    // Sums the rarity of every non-null participant, including those left out of
                    // members. For example, rarities 3 and 5, where only the first counts as a
                    // member, send 8.
                    int totalRarity = 0;
                    for (int i = 0; i < WebModelData.GetInstance.CurrentQuestModel.Data.ParticipatingPlayers.Count; i++)
                    {
                        Models.PlayerInfoModel player = WebModelData.GetInstance.CurrentQuestModel.Data.ParticipatingPlayers[i];
                        if (player != null)
                        {
                            if (player.IsMine() || player.WasOnlineOnEnd)
                            {
                                memberList.Add(player.view_id);
                                luckList.Add(player.GetTotalLuck());
                                // memberData holds only other players, while memberList and
                                // luckList also include the local player.
                                if (!player.IsMine())
                                {
                                    memberData.Add(player);
                                }
                            }
                            totalRarity += player.GetRarity();
                        }
                    }
                    data.Add("members", memberList);
                    data.Add("lucks", luckList);
                    data.Add("rarities", totalRarity);
                    data.Add("map_coin", BattleDropManager.GetInstance.MapCoinCount);

                    WebModelData.GetInstance.CurrentQuestModel.Data.totalRarity = totalRarity;
                    WebModelData.GetInstance.CurrentQuestModel.Data.memberList = memberList;
                    WebModelData.GetInstance.CurrentQuestModel.Data.memberData = memberData;
                }

                yield return this.APIController.LaunchRequest("quest/end", data, false);
            }
            else if (SceneHelper.IsCurrentSceneName("BattleScene") || !Debug.isDebugBuild)
            {
                Debug.LogError("Invalid quest UUID");

                string message = Localization.Get("ERROR_MSG_QUEST_END_UUID_INVALID");
                if (OkAction == null)
                {
                    OkAction = new Action(ResetSceneController.ResetGame);
                }
                DialogManager.OpenDialog_OK(message, OkAction);
            }
            else if (Debug.isDebugBuild)
            {
                this.IsInProcess = false;
            }
        }

        // Ends only when the API callback or the debug branch above clears the flag.
        while (this.IsInProcess)
            yield return null;
    }
    #endregion

    #region Callback
    /// <summary>
    /// Other error codes leave IsInProcess true, so DoRequest_IE keeps waiting. The completed-quest
    /// count is updated only for the quest master. QuestDrops holds the drop manager's list itself.
    /// </summary>
    private void APIController_OnReceivedApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
    {
        if (errorCode == ApiConstants.RequestErrors.RecvMsg)
        {
            int questID = WebModelData.GetInstance.CurrentQuestModel.SelectedQuest.quest_id;
            bool isBattleWin = WebModelData.GetInstance.CurrentQuestModel.Data.Result == BattlePhaseManager.Results.Win;
            if (WebModelData.GetInstance.CurrentQuestModel.IsQuestMaster)
                WebModelData.GetInstance.UserInfos.AddQuestCompletedCount(questID, isBattleWin);
            WebModelData.GetInstance.CurrentQuestModel.Data.QuestResultData = data;
            WebModelData.GetInstance.CurrentQuestModel.Data.QuestDrops = BattleDropManager.GetInstance.ObtainedDrops;
            this.IsInProcess = false;
        }
    }
    #endregion
}
