using System.Linq;
using Models;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The result screen and the resume of a quest (jobs 35, 42). master.json's quest 101 gives 150
	/// exp (level 1 needs 100), drops 1-3 (coins, a stone, a gadget; each defeated enemy takes the next), a reward per sub-mission, a luck
	/// reward from luck 0, and 10 base hero points, to which its two sub-missions add 2 and 3; deck 1's
	/// rarity 6 has the rarity rate 2.
	/// </summary>
	public class BattleResultTests
	{
		static CurrentQuestModel Quest
		{
			get { return WebModelData.GetInstance.CurrentQuestModel; }
		}

		[Fact]
		public void TheResultScreenShowsTheRankUpDropsSubMissionsAndHeroPoints()
		{
			using (new Started())
			{
				// The two slimes drop the QuestDrops rows 1 and 2: 100 coins and a stone.
				BattleResultSceneController result = BattleFlowTests.Win();
				DropController drops = result.dropController;
				Started.Until(() => drops.RankUpController.gameObject.activeSelf, "the rank-up shows");
				Assert.Equal("2", drops.RankText.text);
				drops.RankUpController.OnTap_OK();
				Started.Until(() => drops.EntryHolder.childCount == 2 && !drops.EntryHolder.GetChild(1).GetComponent<BattleResultEntry>().IsPlaying, "the drops show");
				Assert.False(result.NoDropIcon.activeSelf);

				SubMissionResultController missions = result.subMissionController;
				Started.Until(() => { result.OnTap_Next(); return missions.gameObject.activeSelf; }, "the sub-missions show");
				Assert.Equal(2, ((System.Collections.ArrayList)Quest.Data.QuestResultData["mission_reward"]).Count);
				Assert.True(missions.PlayerLuckEntries[0].gameObject.activeSelf);
				Assert.False(missions.PlayerLuckEntries[1].gameObject.activeSelf);

				HeroPointController points = result.heroPointController;
				Started.Until(() => { result.OnTap_Next(); return points.gameObject.activeSelf; }, "the hero points show");
				Started.Until(() => points.getMedal.activeSelf, "the hero points are counted");
				Assert.Equal(string.Format(Localization.Get("BattleResult_GetCount"), 15), points.medalValue.text);
				Assert.Equal(string.Format(Localization.Get("BattleResult_GetCount"), 30), points.totalValue.text);
				UserInfos user = WebModelData.GetInstance.UserInfos;
				Started.Until(() => user.GetFreeGachaPoints() == 30, "the rewards are merged");
				Assert.Equal(2, user.level);
				Assert.Equal(50L, user.exp);

				Started.Until(() => { result.OnTap_Next(); return WorldManager.NextScene == "MainScene" && SceneHelper.IsSceneLoaded("MainScene"); }, "back to MainScene", 20000);
			}
		}

		[Fact]
		public void AFallenHeroFailsTheSubMissionThatLetsNoneFall()
		{
			using (new Started())
			{
				BattleFlowTests.Win(true);
				// Only sub-mission 1 (within 3 minutes) is cleared: its reward and base hero points alone.
				Assert.Single((System.Collections.ArrayList)Quest.Data.QuestResultData["mission_reward"]);
				Assert.Equal(2L, Quest.Data.QuestResultData["add_base_pt"]);
			}
		}

		[Fact]
		public void TheFollowPromptShowsTheSupportAsTheSupportListDid()
		{
			using (new Started())
			{
				// Rival (master.json "players"), found by friend/find, joins the support list unfollowed.
				Started.ToMainScene();
				FriendTests.Search("100000001");
				Quest.SelectedQuest = WebModelData.GetInstance.MasterData.Quests.GetQuestForID(101);
				UIMenuManager.GetInstance.OpenMenu(UIMenuDefinitions.Menu.SupportSelection);
				MainUI_SupportSelectionController supports = null;
				Started.Until(() => (supports = Object.FindObjectOfType<MainUI_SupportSelectionController>()) != null && supports.Supports.Count == 1, "the supports are listed");
				UIFriendListEntry listed = supports.Supports[0];
				string level = listed.LevelText.text, login = listed.LastLoginText.text;
				supports.OnTap_SupportEntry(listed);
				Started.Shown<MainUI_DeckSelectionController>(UIMenuDefinitions.Menu.DeckSelection).OnTap_LaunchQuest();
				BattleFlowTests.UntilPhase(BattlePhaseManager.States.Battle);
				BattleFlowTests.Kill(EnemyManager.GetInstance.EssentialEnemies);

				BattleResultSceneController result = null;
				Started.Until(() => (result = Started.Find<BattleResultSceneController>()) != null, "the result screen", 20000);
				DialogFriendController prompt = DialogManager.GetInstance.FriendController;
				Started.Until(() =>
				{
					result.dropController.RankUpController.OnTap_OK();
					result.OnTap_Next();
					return prompt.IsOpen;
				}, "the follow prompt");
				Assert.Equal("Follow Rival?", prompt.Content.text);
				Assert.Equal(level, prompt.UserEntry.LevelText.text);
				Assert.Equal(login, prompt.UserEntry.LastLoginText.text);
			}
		}

		[Fact]
		public void ASavedQuestIsOfferedOnMainSceneEntryAndResumed()
		{
			using (new Started())
			{
				Started.ToMainScene();
				BattleFlowTests.Launch(false);
				// The Save phase before the Battle phase saves the quest.
				BattleFlowTests.UntilPhase(BattlePhaseManager.States.Battle);
				string uuid = Quest.Data.QuestUUID;

				// The game left mid-battle, then MainScene entered again.
				WorldManager.LoadLevel("MainScene");
				DialogYESNOController prompt = DialogManager.GetInstance.YESNOController;
				// The prompt may open while MainScene's menus still load; a tap answers once the world is ready.
				Started.Until(() => prompt.IsOpen && WorldManager.GetInstance.IsReady, "the resume prompt shows", 20000);
				prompt.OnTap_YES();
				BattleFlowTests.UntilPhase(BattlePhaseManager.States.Battle);
				Assert.Equal(uuid, Quest.Data.QuestUUID);
				Assert.Equal(101, Quest.SelectedQuest.quest_id);
			}
		}
	}
}
