using System.Collections;
using Models;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The end of a quest and its resume (jobs 35, 42). master.json's quest 101 gives 150 exp (level 1
	/// needs 100), 300 coins, drops 1-3 (coins, a stone, a gadget), a reward per sub-mission, a luck
	/// reward from luck 0, and 10 base hero points; deck 1's rarity 6 has the rarity rate 2.
	/// </summary>
	public class BattleResultTests
	{
		static CurrentQuestModel Quest
		{
			get { return WebModelData.GetInstance.CurrentQuestModel; }
		}

		/// <summary>Quest 101 started on the server, and the battle's managers as a won battle leaves them.</summary>
		static BattleQuestEnder WonQuest()
		{
			var api = new GameObject("api").AddComponent<APIGenericController>();
			string uuid = null;
			api.OnReceivedApiResult += (error, data) => uuid = (string)data["quest_uuid"];
			api.LaunchRequest("quest/start", new Hashtable { { "quest_id", 101 }, { "deck_id", 1 }, { "multi_flg", 0 } });
			Started.Until(() => uuid != null, "quest/start answers");

			Quest.SelectedQuest = WebModelData.GetInstance.MasterData.Quests.GetQuestForID(101);
			Quest.IsQuestMaster = true;
			PlayerInfoModel me = PlayerInfoModel.GenerateMyModel();
			Quest.CurrentDeck = new CurrentBattleDeck(me);
			Quest.Data.QuestUUID = uuid;
			Quest.Data.Result = BattlePhaseManager.Results.Win;
			Quest.Data.ParticipatingPlayers.Add(me);
			var battle = new GameObject("battle", typeof(BattleStatisticsManager), typeof(BattleSubMissionManager), typeof(BattleDropManager));
			// Its counters only: no enemies nor map to follow here.
			battle.GetComponent<BattleStatisticsManager>().enabled = false;
			// The QuestDrops rows 1-3 picked up: 100 coins, a stone, a gadget.
			foreach (int[] drop in new[] { new[] { 1, 3, 3, 100 }, new[] { 2, 4, 1, 1 }, new[] { 3, 2, 2001, 1 } })
				battle.GetComponent<BattleDropManager>().ObtainedDrops.Add(new MasterData_DropObject { id = drop[0], object_type = drop[1], object_id = drop[2], num = drop[3] });
			EngineLoop.RunFrames(2);
			return battle.AddComponent<BattleQuestEnder>();
		}

		[Fact]
		public void QuestEndStoresTheResultAndTheResultScreenShowsIt()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				BattleQuestEnder ender = WonQuest();
				ender.LaunchQuestEnd();
				Started.Until(() => !ender.IsInProcess, "quest/end answers");
				Hashtable reward = (Hashtable)Quest.Data.QuestResultData["quest_reward"];
				Assert.Equal(150L, reward["exp"]);
				Assert.Equal(2, ((ArrayList)Quest.Data.QuestResultData["mission_reward"]).Count);
				Assert.Equal(1, WebModelData.GetInstance.UserInfos.GetUserQuestFromQuestID(101).win_cnt);

				WorldManager.LoadLevel("BattleResultScene");
				BattleResultSceneController result = null;
				Started.Until(() => (result = Object.FindObjectOfType<BattleResultSceneController>()) != null, "the result screen loads", 20000);
				DropController drops = result.dropController;
				Started.Until(() => drops.RankUpController.gameObject.activeSelf, "the rank-up shows");
				Assert.Equal("300", drops.CoinText.text);
				Assert.Equal("2", drops.RankText.text);
				drops.RankUpController.OnTap_OK();
				// Drops 1-3: coins, a stone and a gadget, one entry each.
				Started.Until(() => drops.EntryHolder.childCount == 3 && !drops.EntryHolder.GetChild(2).GetComponent<BattleResultEntry>().IsPlaying, "the drops show");
				Assert.False(result.NoDropIcon.activeSelf);

				SubMissionResultController missions = result.subMissionController;
				Started.Until(() => { result.OnTap_Next(); return missions.gameObject.activeSelf; }, "the sub-missions show");
				Assert.True(missions.PlayerLuckEntries[0].gameObject.activeSelf);
				Assert.False(missions.PlayerLuckEntries[1].gameObject.activeSelf);

				HeroPointController points = result.heroPointController;
				Started.Until(() => { result.OnTap_Next(); return points.gameObject.activeSelf; }, "the hero points show");
				Started.Until(() => points.getMedal.activeSelf, "the hero points are counted");
				Assert.Equal(string.Format(Localization.Get("BattleResult_GetCount"), 20), points.totalValue.text);
				UserInfos user = WebModelData.GetInstance.UserInfos;
				Started.Until(() => user.GetFreeGachaPoints() == 20, "the rewards are merged");
				Assert.Equal(2, user.level);
				Assert.Equal(50L, user.exp);

				Started.Until(() => { result.OnTap_Next(); return WorldManager.NextScene == "MainScene" && SceneHelper.IsSceneLoaded("MainScene"); }, "back to MainScene", 20000);
			}
		}

		[Fact]
		public void ASavedQuestIsOfferedOnMainSceneEntryAndResumed()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				WonQuest();
				string uuid = Quest.Data.QuestUUID;
				// The keys BattlePhaseManager's Save state (SaveManager.DoSaveProcess) writes for quest 101.
				PlayerPrefsHelper.SetBoolValue("KEY_SAVE_EXIST", true);
				PlayerPrefsHelper.SetLongValue("KEY_SAVE_SERVER_TIME", ApiManager.GetCurrentServerTimeStamp());
				PlayerPrefsHelper.SetIntValue("KEY_SAVE_DECK_ID", 0);
				PlayerPrefsHelper.SetIntValue("KEY_SAVE_QUEST_ID", 101);
				PlayerPrefsHelper.SetStringValue("KEY_SAVE_QUEST_UUID", uuid);
				SaveManager.GetInstance.ValidateSave();

				// The game left mid-battle, then MainScene entered again.
				WorldManager.LoadLevel("MainScene");
				DialogYESNOController prompt = DialogManager.GetInstance.YESNOController;
				Started.Until(() => prompt.IsOpen, "the resume prompt shows", 20000);
				prompt.OnTap_YES();
				Started.Until(() => SceneHelper.IsSceneLoaded("BattleScene"), "the battle resumes", 20000);
				Assert.True(Quest.Data.IsLoadFromSave);
				Assert.Equal(uuid, Quest.Data.QuestUUID);
				Assert.Equal(101, Quest.SelectedQuest.quest_id);
			}
		}
	}
}
