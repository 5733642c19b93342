/*
 * Keeps one suspended quest battle in PlayerPrefs through PlayerPrefsHelper and restores it later.
 * DoSaveProcess writes quest, deck and map details, then DoInGameSaveProcess stores each unit's
 * stats and passive effects, the battle statistics and the drops as JSON. On load, DoLoadProcess
 * checks HasValidSave, then DoLoad_IE rebuilds the quest model and support list and asks
 * BattleQuestStarter to launch. DoInGameLoadProcess reads unit, statistics and drop data back into
 * the live managers. An exists flag, a valid flag and a server-time lifetime check decide whether
 * any stored data is used.
 */
using System.Collections;
using System.Collections.Generic;
using HTTP;
using UnityEngine;

public class SaveManager : SimpleSingleton<SaveManager>
{
    /// <summary>
    /// PlayerPrefs key names for the saved values. The methods below pass the same strings as
    /// literals, so renaming a key means changing both places.
    /// </summary>
    private const string KEY_IsValid = "KEY_SAVE_IS_VALID";

    private const string KEY_HasSave = "KEY_SAVE_EXIST";

    private const string KEY_SaveTime = "KEY_SAVE_SERVER_TIME";

    private const string KEY_DeckIndex = "KEY_SAVE_DECK_ID";

    private const string KEY_QuestID = "KEY_SAVE_QUEST_ID";

    private const string KEY_QuestUUID = "KEY_SAVE_QUEST_UUID";

    private const string KEY_QuestCampaigns = "KEY_SAVE_QUEST_CAMPAIGNS";

    private const string KEY_MyDeck_PlayerIndex = "KEY_SAVE_MYDECK_PLAYERINDEX";

    /// <summary>
    /// The player's position in MyDeck is appended, giving keys such as KEY_SAVE_MYDECK_PLAYER_0.
    /// </summary>
    private const string KEY_MyDeck_Player = "KEY_SAVE_MYDECK_PLAYER_";

    private const string KEY_SupportDeck_SupportCount = "KEY_SAVE_SUPPORTDECK_OWNERCOUNT";

    /// <summary>
    /// {0} is a running index of support decks, from 0 up to the stored owner count minus one.
    /// </summary>
    private const string KEY_SupportDeck_OwnerInfo = "KEY_SAVE_SUPORTDECK_OWNER_{0}";

    /// <summary>
    /// {0} is the support owner's view_id and {1} the player's position in that deck.
    /// </summary>
    private const string KEY_SupportDeck_Player = "KEY_SAVE_SUPPORTDECK_{0}_{1}";

    private const string KEY_BattleMapIndex = "KEY_SAVE_BATTLE_MAP_INDEX";

    private const string KEY_BattleStatistics = "KEY_SAVE_BATTLE_STATISTICS";

    private const string KEY_DropData = "KEY_SAVE_DROP_DATA";

    private const string KEY_DropObjectiveCount = "KEY_SAVE_DROP_OBJ_COUNT";

    /// <summary>
    /// Returns true only if both flags are set, the saved time and configured lifetime are
    /// positive, and the elapsed time is under the lifetime. Any other result also clears the save.
    /// For example, saved at 1000 with a lifetime of 3600: at 4000 the elapsed 3000 is under 3600
    /// and the save is valid, while at 5000 the elapsed 4000 fails and ClearSave runs.
    /// </summary>
    public bool HasValidSave()
    {
        bool result = false;
        bool boolValue = PlayerPrefsHelper.GetBoolValue("KEY_SAVE_IS_VALID", false);
        bool boolValue2 = PlayerPrefsHelper.GetBoolValue("KEY_SAVE_EXIST", false);
        if (boolValue && boolValue2)
        {
            long longValue = PlayerPrefsHelper.GetlongValue("KEY_SAVE_SERVER_TIME", 0);
            long @long = MonoSingleton<WebModelData>.GetInstance.MasterData.Configs.GetLong(Models.MasterData_Configs.ConfigKeys.QuestLifeTime);
            // The lifetime is compared directly with a server timestamp difference, so the config
            // value must use the timestamp's units.
            if (longValue > 0 && @long > 0 && ApiManager.GetCurrentServerTimeStamp() - longValue < @long)
            {
                result = true;
            }
        }
        if (!result)
        {
            ClearSave();
        }
        return result;
    }

    /// <summary>
    /// Serializes one unit to JSON under saveKey. If the container or entity is null, nothing is
    /// written and any older value under that key stays.
    /// </summary>
    private void SavePlayer(AEntityContainer container, string saveKey)
    {
        if (!(container == null) && !(container.Entity == null))
        {
            UnitSave unitSave = new UnitSave();
            unitSave.characterSave = container.Entity.CharacteristicsController.GenerateSaveData();
            if (container.Entity.PassiveController != null)
            {
                for (int i = 0; i < container.Entity.PassiveController.PassiveEffects.Count; i++)
                {
                    CharacterPassive characterPassive = new CharacterPassive();
                    characterPassive.effectType = (int)container.Entity.PassiveController.PassiveEffects[i].EffectType;
                    // Times are stored as rounded integer milliseconds, so 2.5 seconds remaining
                    // becomes 2500.
                    characterPassive.effectTime = Mathf.RoundToInt(container.Entity.PassiveController.PassiveEffects[i].TimeRemaining * 1000f);
                    characterPassive.effectTickTime = Mathf.RoundToInt(container.Entity.PassiveController.PassiveEffects[i].TickTime * 1000f);
                    // The effect value is rounded to an integer, so 3.6 is stored as 4.
                    characterPassive.effectValue = Mathf.RoundToInt(container.Entity.PassiveController.PassiveEffects[i].EffectValue);
                    unitSave.characterPassives.Add(characterPassive);
                }
                for (int j = 0; j < container.Entity.PassiveController.InfinitePassiveEffects.Count; j++)
                {
                    CharacterPassive characterPassive2 = new CharacterPassive();
                    characterPassive2.effectType = (int)container.Entity.PassiveController.InfinitePassiveEffects[j].EffectType;
                    // Infinite effects have no remaining time, so 0 is stored.
                    characterPassive2.effectTime = 0;
                    characterPassive2.effectTickTime = Mathf.RoundToInt(container.Entity.PassiveController.InfinitePassiveEffects[j].TickTime * 1000f);
                    characterPassive2.effectValue = Mathf.RoundToInt(container.Entity.PassiveController.InfinitePassiveEffects[j].EffectValue);
                    unitSave.characterInfinitePassives.Add(characterPassive2);
                }
            }
            string value = JsonSerializer.Encode(unitSave);
            PlayerPrefsHelper.SetStringValue(saveKey, value);
        }
    }

    /// <summary>
    /// A missing key, an empty string or a failed decode leaves the entity unchanged. Each
    /// controller is restored only when it exists.
    /// </summary>
    private void LoadPlayer(AEntityContainer container, string saveKey)
    {
        if (!(container == null) && !(container.Entity == null))
        {
            string stringValue = PlayerPrefsHelper.GetStringValue(saveKey, string.Empty);
            if (!string.IsNullOrEmpty(stringValue))
            {
                UnitSave unitSave = JsonSerializer.Decode<UnitSave>(stringValue);
                if (unitSave != null)
                {
                    if (container.Entity.CharacteristicsController != null)
                    {
                        container.Entity.CharacteristicsController.LoadFromSaveData(unitSave.characterSave);
                    }
                    if (container.Entity.PassiveController != null)
                    {
                        container.Entity.PassiveController.SetLoadedEffects(unitSave.characterPassives, unitSave.characterInfinitePassives);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads players by their position, so MyDeck must list players in the same order as when it
    /// was saved. The active index defaults to 0 when no value is stored.
    /// </summary>
    public void LoadMyDeck()
    {
        for (int i = 0; i < SimpleSingleton<PlayerManager>.GetInstance.MyDeck.Players.Count; i++)
        {
            LoadPlayer(SimpleSingleton<PlayerManager>.GetInstance.MyDeck.Players[i], "KEY_SAVE_MYDECK_PLAYER_" + i);
        }
        int intValue = PlayerPrefsHelper.GetIntValue("KEY_SAVE_MYDECK_PLAYERINDEX", 0);
        SimpleSingleton<PlayerManager>.GetInstance.MyDeck.SwitchToPlayerIndex(intValue);
    }

    public void DoInGameLoadProcess()
    {
        LoadMyDeck();
        // Support decks are matched by the owner's view_id plus player position, so their order
        // among PlayerDecks does not matter. MyDeck is skipped by reference.
        for (int i = 0; i < SimpleSingleton<PlayerManager>.GetInstance.PlayerDecks.Count; i++)
        {
            if (!(SimpleSingleton<PlayerManager>.GetInstance.PlayerDecks[i] == SimpleSingleton<PlayerManager>.GetInstance.MyDeck))
            {
                PlayerDeck playerDeck = SimpleSingleton<PlayerManager>.GetInstance.PlayerDecks[i];
                for (int j = 0; j < playerDeck.Players.Count; j++)
                {
                    LoadPlayer(playerDeck.Players[j], string.Format("KEY_SAVE_SUPPORTDECK_{0}_{1}", playerDeck.PlayerInfoModel.view_id, j));
                }
            }
        }
        // GetSavedBattleStatsData returns null when no statistics were stored, and that null is
        // passed straight to LoadData.
        SimpleSingleton<BattleStatisticsManager>.GetInstance.LoadData(GetSavedBattleStatsData());
        SimpleSingleton<BattleDropManager>.GetInstance.LoadData(GetSavedDrops(), GetSavedObjectiveItemCount());
    }

    /// <summary>
    /// Must run after the validity flag is cleared; DoSaveProcess handles that order.
    /// </summary>
    private void DoInGameSaveProcess()
    {
        for (int i = 0; i < SimpleSingleton<PlayerManager>.GetInstance.MyDeck.Players.Count; i++)
        {
            SavePlayer(SimpleSingleton<PlayerManager>.GetInstance.MyDeck.Players[i], "KEY_SAVE_MYDECK_PLAYER_" + i);
        }
        PlayerPrefsHelper.SetIntValue("KEY_SAVE_MYDECK_PLAYERINDEX", SimpleSingleton<PlayerManager>.GetInstance.MyDeck.ActivePlayerIndex);
        // Counts support decks only. Owner info goes under this running index, but their players
        // go under view_id. With PlayerDecks [MyDeck, A(view_id 7), B(view_id 9)], owners are
        // written at _0 and _1, the count is 2, and A's players go under SUPPORTDECK_7_0 onward.
        int num = 0;
        for (int j = 0; j < SimpleSingleton<PlayerManager>.GetInstance.PlayerDecks.Count; j++)
        {
            if (!(SimpleSingleton<PlayerManager>.GetInstance.PlayerDecks[j] == SimpleSingleton<PlayerManager>.GetInstance.MyDeck))
            {
                PlayerDeck playerDeck = SimpleSingleton<PlayerManager>.GetInstance.PlayerDecks[j];
                var playerInfoModel = playerDeck.PlayerInfoModel;
                var value = JsonSerializer.Encode(playerInfoModel);
                PlayerPrefsHelper.SetStringValue(string.Format("KEY_SAVE_SUPORTDECK_OWNER_{0}", num), value);
                for (int k = 0; k < playerDeck.Players.Count; k++)
                {
                    SavePlayer(playerDeck.Players[k], string.Format("KEY_SAVE_SUPPORTDECK_{0}_{1}", playerInfoModel.view_id, k));
                }
                num++;
            }
        }
        // DoLoad_IE reads owners only up to this count, so leftover owner entries from a larger
        // earlier save are ignored.
        PlayerPrefsHelper.SetIntValue("KEY_SAVE_SUPPORTDECK_OWNERCOUNT", num);
        string value2 = JsonSerializer.Encode(SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics);
        PlayerPrefsHelper.SetStringValue("KEY_SAVE_BATTLE_STATISTICS", value2);
        List<Models.MasterData_DropObject> obtainedDrops = SimpleSingleton<BattleDropManager>.GetInstance.ObtainedDrops;
        string value3 = JsonSerializer.Encode(obtainedDrops.ToArray());
        PlayerPrefsHelper.SetStringValue("KEY_SAVE_DROP_DATA", value3);
        PlayerPrefsHelper.SetIntValue("KEY_SAVE_DROP_OBJ_COUNT", SimpleSingleton<BattleDropManager>.GetInstance.ObjectiveItemCount);
    }

    /// <summary>
    /// Writes nothing unless the user is logged in, a quest is selected and the tutorial is
    /// finished.
    /// </summary>
    public void DoSaveProcess()
    {
        if (MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn && MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest != null && SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
        {
            // The save is marked invalid before writing and valid only after the last write. If
            // writing stops partway, the flag stays false, and HasValidSave rejects and clears the
            // save.
            InvalidateSave();
            PlayerPrefsHelper.SetBoolValue("KEY_SAVE_EXIST", true);
            PlayerPrefsHelper.SetLongValue("KEY_SAVE_SERVER_TIME", ApiManager.GetCurrentServerTimeStamp());
            PlayerPrefsHelper.SetIntValue("KEY_SAVE_DECK_ID", MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeckIndex);
            PlayerPrefsHelper.SetIntValue("KEY_SAVE_QUEST_ID", MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.quest_id);
            PlayerPrefsHelper.SetStringValue("KEY_SAVE_QUEST_UUID", MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.QuestUUID);
            List<Models.MasterData_Quest_Campaign> currentCampaigns = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentCampaigns;
            string value = JsonSerializer.Encode(currentCampaigns.ToArray());
            PlayerPrefsHelper.SetStringValue("KEY_SAVE_QUEST_CAMPAIGNS", value);
            PlayerPrefsHelper.SetIntValue("KEY_SAVE_BATTLE_MAP_INDEX", SimpleSingleton<BattleMapLoader>.GetInstance.CurrentMapIndex);
            DoInGameSaveProcess();
            ValidateSave();
        }
    }

    public void InvalidateSave()
    {
        PlayerPrefsHelper.SetBoolValue("KEY_SAVE_IS_VALID", false);
    }

    public void ValidateSave()
    {
        PlayerPrefsHelper.SetBoolValue("KEY_SAVE_IS_VALID", true);
    }

    /// <summary>
    /// HasValidSave may clear the save as a side effect before the dialog is shown.
    /// </summary>
    public void DoLoadProcess()
    {
        if (HasValidSave())
        {
            StartCoroutine(DoLoad_IE());
        }
        else
        {
            DialogManager.OpenDialog_OK("Non valid saved data found.");
        }
    }

    /// <summary>
    /// Rebuilds the quest selection from the save before launching. Stored IDs default to -1 when
    /// missing.
    /// </summary>
    private IEnumerator DoLoad_IE()
    {
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Clear();
        int deckIndex = PlayerPrefsHelper.GetIntValue("KEY_SAVE_DECK_ID", -1);
        MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeckIndex = deckIndex;
        int questID = PlayerPrefsHelper.GetIntValue("KEY_SAVE_QUEST_ID", -1);
        Models.MasterData_Quest quest = MonoSingleton<WebModelData>.GetInstance.MasterData.Quests.GetQuestForID(questID);
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest = quest;
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentCampaigns.AddRange(GetSavedCampaigns());
        // Supports are cleared before refilling, so a repeated load does not duplicate them. Empty
        // owner entries are skipped.
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Clear();
        int supportCount = PlayerPrefsHelper.GetIntValue("KEY_SAVE_SUPPORTDECK_OWNERCOUNT", 0);
        for (int i = 0; i < supportCount; i++)
        {
            string playerInfoString = PlayerPrefsHelper.GetStringValue(string.Format("KEY_SAVE_SUPORTDECK_OWNER_{0}", i), string.Empty);
            if (!string.IsNullOrEmpty(playerInfoString))
            {
                Models.PlayerInfoModel playerInfo = new Models.PlayerInfoModel();
                Hashtable playerInfoData = JsonSerializer.Decode<Hashtable>(playerInfoString);
                playerInfo.LoadData(playerInfoData);
                MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Add(playerInfo);
            }
        }
        // Waits for the launch to finish. On failure the save is cleared, so the same data is not
        // offered again.
        yield return SimpleSingleton<BattleQuestStarter>.GetInstance.LaunchBattleFromSave();
        if (SimpleSingleton<BattleQuestStarter>.GetInstance.IsSuccess)
        {
            SimpleSingleton<BattleQuestStarter>.GetInstance.GoToBattleScene();
        }
        else
        {
            ClearSave();
        }
    }

    /// <summary>
    /// Returns an empty string after ClearSave or when nothing was saved.
    /// </summary>
    public string GetSavedQuestUUID()
    {
        return PlayerPrefsHelper.GetStringValue("KEY_SAVE_QUEST_UUID", string.Empty);
    }

    public int GetSavedBattleMapIndex()
    {
        return PlayerPrefsHelper.GetIntValue("KEY_SAVE_BATTLE_MAP_INDEX", 0);
    }

    public BattleStatisticsManager.StatisticData GetSavedBattleStatsData()
    {
        BattleStatisticsManager.StatisticData result = null;
        string stringValue = PlayerPrefsHelper.GetStringValue("KEY_SAVE_BATTLE_STATISTICS", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            result = JsonSerializer.Decode<BattleStatisticsManager.StatisticData>(stringValue);
        }
        return result;
    }

    /// <summary>
    /// Decodes a JSON array whose elements must each be a Hashtable, and builds one drop object per
    /// element. No stored data gives an empty list, never null.
    /// </summary>
    public List<Models.MasterData_DropObject> GetSavedDrops()
    {
        List<Models.MasterData_DropObject> list = new List<Models.MasterData_DropObject>();
        string stringValue = PlayerPrefsHelper.GetStringValue("KEY_SAVE_DROP_DATA", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            ArrayList arrayList = JsonSerializer.Decode<ArrayList>(stringValue);
            for (int i = 0; i < arrayList.Count; i++)
            {
                Hashtable data = (Hashtable)arrayList[i];
                Models.MasterData_DropObject masterData_DropObject = new Models.MasterData_DropObject();
                masterData_DropObject.LoadData(data);
                list.Add(masterData_DropObject);
            }
        }
        return list;
    }

    public int GetSavedObjectiveItemCount()
    {
        return PlayerPrefsHelper.GetIntValue("KEY_SAVE_DROP_OBJ_COUNT", 0);
    }

    /// <summary>
    /// Works the same way as GetSavedDrops, but for the quest campaign list written by
    /// DoSaveProcess.
    /// </summary>
    public List<Models.MasterData_Quest_Campaign> GetSavedCampaigns()
    {
        List<Models.MasterData_Quest_Campaign> list = new List<Models.MasterData_Quest_Campaign>();
        string stringValue = PlayerPrefsHelper.GetStringValue("KEY_SAVE_QUEST_CAMPAIGNS", string.Empty);
        if (!string.IsNullOrEmpty(stringValue))
        {
            ArrayList arrayList = JsonSerializer.Decode<ArrayList>(stringValue);
            for (int i = 0; i < arrayList.Count; i++)
            {
                Hashtable data = (Hashtable)arrayList[i];
                Models.MasterData_Quest_Campaign masterData_Quest_Campaign = new Models.MasterData_Quest_Campaign();
                masterData_Quest_Campaign.LoadData(data);
                list.Add(masterData_Quest_Campaign);
            }
        }
        return list;
    }

    /// <summary>
    /// Only the two flags and the quest UUID are reset. Other keys remain, but HasValidSave will
    /// not accept them until DoSaveProcess sets both flags again.
    /// </summary>
    public void ClearSave()
    {
        PlayerPrefsHelper.SetBoolValue("KEY_SAVE_EXIST", false);
        PlayerPrefsHelper.SetBoolValue("KEY_SAVE_IS_VALID", false);
        PlayerPrefsHelper.SetStringValue("KEY_SAVE_QUEST_UUID", string.Empty);
    }

    /// <summary>
    /// Per-unit JSON payload written by SavePlayer and read by LoadPlayer.
    /// </summary>
    [System.Serializable]
    public class UnitSave
    {
        public CharacterSave characterSave;
        public List<CharacterPassive> characterPassives = new List<CharacterPassive>();
        public List<CharacterPassive> characterInfinitePassives = new List<CharacterPassive>();
    }

    [System.Serializable]
    public class CharacterSave
    {
        public long CurrHP;
        public long CurrSP;
        public long CurrPoise;
    }

    /// <summary>
    /// effectTime and effectTickTime are in milliseconds; effectTime is 0 for infinite effects.
    /// </summary>
    [System.Serializable]
    public class CharacterPassive
    {
        public long effectType;
        public long effectTime;
        public long effectTickTime;
        public long effectValue;
    }
}
