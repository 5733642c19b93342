/*
 * End-to-end tests that drive the running game through its menus for quests, stories and lessons,
 * then check both the on-screen state and the client models. Each test opens one game in a using
 * block and moves to the main scene first. Menus are opened by tapping or through
 * Started.OpenMenu, and each test waits until the menu manager is idle before reading controllers.
 * Quest wins are recorded only on the client through Win, while lesson end times are changed on
 * the test server through EditUser, so each step acts on the side that the next call reads.
 */
using System.Linq;
using Models;
using UnityEngine;
using Xunit;
using Menu = UIMenuDefinitions.Menu;

namespace Game.Tests
{
	/// <summary>
	/// Quests, story and the lesson sub-game (jobs 29, 30, 32). master.json: area 2 (main story)
	/// holds chapter 1 with quests 101 (cost 5, a 50 % stamina campaign, two sub-missions), 102
	/// (unlocked by winning 101) and the hard 103; area 3 is an event area.
	/// </summary>
	public class QuestTests
	{
		/// <summary>
		/// Reads through GetInstance on each access, so it follows whichever model the running game
		/// currently holds.
		/// </summary>
		static CurrentQuestModel Quest
		{
			get { return WebModelData.GetInstance.CurrentQuestModel; }
		}

		/// <summary>
		/// Keeps only components whose object is active in the hierarchy, so hidden pooled entries
		/// and blank templates are not counted; the empty-list check on supports relies on this.
		/// </summary>
		static T[] Active<T>() where T : Component
		{
			return Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
		}

		static void Win(int questID)
		{
			// Only the client's UserInfos is changed; no request reaches the server, so this
			// unlocks content only for checks that read local data.
			WebModelData.GetInstance.UserInfos.AddQuestCompletedCount(questID, true);
		}

		[Fact]
		public void AnAreaAChapterAndAQuestLeadToItsConfirmation()
		{
			using (var game = new Started())
			{
				// Every test starts in the main scene before it opens any menu.
				Started.ToMainScene();
				Started.OpenMenu<MainUI_QuestCategoryController>(Menu.QuestCategory).OnTap_MainStory();
				Started.Shown<MainUI_AreaSelectionController>(Menu.AreaSelection);

				// Area 1 is hidden once the tutorial is over, the event area is of another type.
				UIAreaEntry area = Active<UIAreaEntry>().Single();
				// The single visible area must be the main story area from master.json, with its
				// episode number 1.
				Assert.Equal(2, area.Model.area_id);
				Assert.Equal(1, area.Model.EpisodeNumber);
				area.OnTap();

				var chapters = Started.Shown<MainUI_ChapterSelectionController>(Menu.ChapterSelection);
				Assert.Equal("Chapter 1", chapters.CurrentChapters.Single().ChapterName.text);
				// The chapter is still unplayed here, so its new icon is shown.
				Assert.True(chapters.CurrentChapters[0].NewIconObject.activeSelf);
				chapters.CurrentChapters[0].OnTap();

				var quests = Started.Shown<MainUI_QuestSelectionController>(Menu.QuestSelection);
				// 102 waits for 101's win; 103 is hard.
				UIQuestEntry entry = quests.CurrentQuests.Single();
				Assert.Equal("The first road", entry.Name.text);
				// Quest 101 costs 5 and its campaign halves stamina, which gives 2.5, and the
				// entry shows "2".
				Assert.Equal("2", entry.StaminaCost.text);
				entry.OnTap();

				// The menu type changes before the transition ends, so the wait also requires that
				// the manager is no longer busy before the controller is looked up.
				Started.Until(() => UIMenuManager.GetInstance.CurrentMenu.MenuType == Menu.QuestConfirmation && !UIMenuManager.GetInstance.IsBusy, "the confirmation is shown");
				var confirmation = Object.FindObjectOfType<MainUI_QuestConfirmationController>();
				Assert.Equal(101, Quest.SelectedQuest.quest_id);
				Assert.Equal("Defeat every enemy.", confirmation.MainMissionEntry.Text.text);
				Assert.Equal(2, Quest.SelectedQuest.QuestSubMissions.Count);
				Assert.True(confirmation.SoloButton.activeSelf && confirmation.MultiButton.activeSelf);

				confirmation.OnTap_Solo();
				Started.Until(() => UIMenuManager.GetInstance.CurrentMenu.MenuType == Menu.SupportSelection, "the support list is shown");
				// A solo tap must leave the quest offline and keep the area and chapter picked
				// earlier in the flow.
				Assert.False(Quest.IsOnlineQuest);
				Assert.Equal(2, Quest.SelectedArea.area_id);
				Assert.Equal(1, Quest.SelectedChapter.chapter_id);
				// A new user's server knows no other player yet: the list shows no entry, nor its blank template.
				Started.Until(() => game.Server.RequestLog.Any(line => line.Contains("/api/quest/support -> 200")) && !DialogManager.HasAnyDialogOpen(), "the supports are answered");
				Assert.Empty(Active<UIFriendListEntry>());
			}
		}

		[Fact]
		public void AWonQuestUnlocksTheNextAndAllNormalWinsOpenHard()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				MasterDataContainer master = WebModelData.GetInstance.MasterData;
				// The area and chapter are set on the model directly rather than tapped, because
				// the quest selection reads them when it opens.
				Quest.SelectedArea = master.Areas.GetAreaForID(2);
				Quest.SelectedChapter = master.Chapters.GetChapterForID(1);
				var quests = Started.OpenMenu<MainUI_QuestSelectionController>(Menu.QuestSelection);
				Assert.Equal(new[] { 101 }, quests.CurrentQuests.Select(e => e.Model.quest_id));

				quests.OnTap_Difficulty(MasterData_Quest.Difficulties.Hard);
				// Before any win the hard tab lists nothing.
				Assert.Empty(quests.CurrentQuests);

				Win(101);
				quests.OnTap_Difficulty(MasterData_Quest.Difficulties.Normal);
				// Highest sort first.
				Assert.Equal(new[] { 102, 101 }, quests.CurrentQuests.Select(e => e.Model.quest_id));
				// With only 101 won, hard stays locked: it needs every normal quest of the chapter
				// won, which happens once 102 is won.
				Assert.False(Quest.SelectedChapter.IsDifficultyUnlocked(MasterData_Quest.Difficulties.Hard));

				Win(102);
				// Switching the difficulty tab rebuilds the list from the current wins, so no menu
				// reopen is needed after Win.
				quests.OnTap_Difficulty(MasterData_Quest.Difficulties.Hard);
				Assert.Equal(new[] { 103 }, quests.CurrentQuests.Select(e => e.Model.quest_id));

				// The pooled entry, shown by each refresh, opens the confirmation once and it stays.
				quests.CurrentQuests[0].OnTap();
				// One second of engine time is run so that a second open, or a close caused by the
				// pooled entry, would show before the menu is checked.
				EngineLoop.RunSeconds(1f);
				UIMenu shown = UIMenuManager.GetInstance.CurrentMenu;
				Assert.Equal(Menu.QuestConfirmation, shown.MenuType);
				// The confirmation must be both the active menu and visibly drawn.
				Assert.True(shown.IsMenuActive && shown.Canvas.enabled);
			}
		}
			[Fact]
		public void AStoryFromTheListRunsItsScriptsBgmFadeAndMoveCommands()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				MasterDataContainer master = WebModelData.GetInstance.MasterData;
				Quest.SelectedChapter = master.Chapters.GetChapterForID(1);
				// The story list is opened through the menu manager, so the wait below checks for
				// a non-null current menu before reading its type.
				UIMenuManager.GetInstance.OpenMenu(Menu.ADVSelection);
				Started.Until(() => UIMenuManager.GetInstance.CurrentMenu != null && UIMenuManager.GetInstance.CurrentMenu.MenuType == Menu.ADVSelection && !UIMenuManager.GetInstance.IsBusy, "the story list is shown");

				// ADV 2 waits for quest 101's win.
				UIADVEntry entry = Active<UIADVEntry>().Single();
				Assert.Equal("Prologue", entry.Title.text);
				Assert.True(entry.NewIcon.activeSelf);
				ADVCheckController adv = ADVCheckController.GetInstance;
				entry.OnTap();
				// The three waits follow the order of playback: playback starts, the story's BGM
				// plays, and playback ends.
				Started.Until(() => adv.IsPlaying, "the story starts");
				Started.Until(() => SoundManager.PlayingBGMNameCheck("10"), "the story's BGM plays");
				Started.Until(() => !adv.IsPlaying, "the story ends");

				// The recorded commands are compared in the order they ran, each with its raw
				// script text.
				Assert.Equal(new[] { "bgm:bgm(1,10)", "fadein:fadein(0.5,1)", "move:move(0.5,2)", "se:se(1)", "fadeout:fadeout(0.5)", "bgm:bgm(0,10)" }, adv.PlayedCommands);
				RectTransform hero = adv.GetTarget("Hero");
				// After the fade-out the hero's image is fully transparent.
				Assert.Equal(0f, hero.GetComponent<UnityEngine.UI.RawImage>().color.a);
				Assert.Equal(Vector3.zero, hero.localPosition);
				// Faded out: its layer is no longer the front one.
				Assert.Null(ADVPositionManager.Instance.CurrentParent);
				// Playing a story clears its new flag in the master list.
				Assert.False(master.Advs.Advs.First(a => a.adv_id == 1).IsNew);

				Win(101);
				// StartADV is called directly because the list on screen was built before 101 was
				// won and does not show story 2.
				Object.FindObjectOfType<MainUI_ADVSelectionController>().StartADV(master.Advs.Advs.First(a => a.adv_id == 2));
				Started.Until(() => adv.IsPlaying, "the second story starts");
				// Half a second into the rival's fade-in, alpha should be about midway; the range
				// from 0.3 to 0.7 allows for frame timing.
				EngineLoop.RunSeconds(0.5f);
				float halfway = adv.GetTarget("Rival").GetComponent<UnityEngine.UI.RawImage>().color.a;
				Assert.InRange(halfway, 0.3f, 0.7f);
				Started.Until(() => !adv.IsPlaying, "the second story ends");
				RectTransform rival = adv.GetTarget("Rival");
				Assert.Equal(1f, rival.GetComponent<UnityEngine.UI.RawImage>().color.a);
				// The rival ends one slot spacing along x, and its parent becomes the front layer.
				Assert.Equal(new Vector3(ADVPositionManager.SlotSpacing, 0f, 0f), rival.localPosition);
				Assert.Same(rival.parent, ADVPositionManager.Instance.CurrentParent);
				// The BGM check comes after playback, so the second story's BGM must still be
				// playing once it has ended.
				Started.Until(() => SoundManager.PlayingBGMNameCheck("11"), "the second story's BGM plays");
			}
		}
			[Fact]
		public void ALessonStartsCountsDownAndGivesItsCharacterExperience()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				UserInfos user = WebModelData.GetInstance.UserInfos;
				SubGameManager lessons = SubGameManager.GetInstance;
				UserCharacter student = user.character[0];
				// The character's experience is saved so that the reward can be checked as a
				// difference.
				long exp = student.exp;

				lessons.SelectLesson(1);
				bool refused = false;
				// With no character or time chosen, the start is refused through the failure
				// callback.
				lessons.LessonStart(null, () => refused = true);
				Assert.True(refused);

				lessons.CurrentLesson.user_character_id = student.id;
				// Time id 2 is the 60-minute choice, as the time menu test shows (index 1 of 30
				// and 60 sets id 2).
				lessons.SelectLessonTime(2);
				Assert.Equal("Sword practice", lessons.CurrentLesson.MasterLesson.lesson_name);
				bool started = false;
				lessons.LessonStart(() => started = true, null);
				Started.Until(() => started, "the lesson starts");
				Assert.True(lessons.CurrentLesson.IsDuringLesson());
				// The remaining time is between 3595 and 3600 seconds, allowing a few seconds
				// between the start and this check.
				Assert.InRange(lessons.CurrentLesson.RemainingTime, 60 * 60 - 5, 60 * 60);
				// The current lesson is the same object as the only entry in the user's lesson
				// list.
				Assert.Same(user.lesson.Single(), lessons.CurrentLesson);

				// Not over yet: no reward.
				refused = false;
				lessons.GetReward(null, () => refused = true);
				Assert.True(refused);

				// The same character cannot take the other lesson meanwhile.
				lessons.SelectLesson(2);
				lessons.CurrentLesson.user_character_id = student.id;
				lessons.SelectLessonTime(3);
				refused = false;
				lessons.LessonStart(null, () => refused = true);
				// The server's refusal may open an OK dialog first; it is dismissed here, and the
				// wait continues until the failure callback runs.
				Started.Until(() => refused || DialogManager.GetInstance.OKController.IsOpen, "the server refuses");
				if (DialogManager.GetInstance.OKController.IsOpen)
					DialogManager.GetInstance.OKController.OnTap_OK();
				Started.Until(() => refused, "the start is refused");
				// The refused start adds no second lesson.
				Assert.Single(user.lesson);

				// The hour passes: the server's end time, and the countdown reaching 0 here.
				game.Server.EditUser(user.view_id, state => state["lesson"][0]["end_time"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1);
				lessons.SelectLesson(1);
				lessons.LessonFinish_Local(lessons.CurrentLesson);
				Assert.False(lessons.CurrentLesson.IsDuringLesson());
				Assert.True(lessons.CurrentLesson.IsFinishLesson());

				bool rewarded = false;
				lessons.GetReward(() => rewarded = true, null);
				Started.Until(() => rewarded, "the reward is given");
				Assert.Equal(250, lessons.LastRewardExp);
				// The character is found again by id, and its experience must have risen by
				// exactly the 250 reported.
				Assert.Equal(exp + 250, user.character.Find(c => c.id == student.id).exp);
				Assert.Empty(user.lesson);
				// After the reward the lesson list is empty and the current lesson's end time
				// reads -1.
				Assert.Equal(-1, lessons.CurrentLesson.end_time);
			}
		}
			[Fact]
		public void TheLessonMenusShowTheSlotPickATimeAndShowTheReward()
		{
			using (var game = new Started())
			{
				Started.ToMainScene();
				UserInfos user = WebModelData.GetInstance.UserInfos;
				SubGameManager lessons = SubGameManager.GetInstance;
				MasterData_Lesson sword = WebModelData.GetInstance.MasterData.Lessons.GetLessonForLessonID(1);
				UserCharacter student = user.character[1];

				var slots = Started.OpenMenu<MainUI_SubGame_SlotSelectionController>(Menu.SubGame_SlotSelection);
				// While the lesson is free, its slot shows the lesson name.
				Assert.Equal("Sword practice", slots.SlotText(sword));

				lessons.SelectLesson(1);
				lessons.CurrentLesson.user_character_id = student.id;
				var times = Started.OpenMenu<MainUI_SubGame_TimeSelectionController>(Menu.SubGame_TimeSelection);
				// The time menu offers 30 and 60 minutes; tapping index 1 sets lesson_time_id to
				// 2.
				Assert.Equal(new[] { 30, 60 }, times.Times.Select(t => t.lesson_time));
				times.OnTap_Time(1);
				Assert.Equal(2, lessons.CurrentLesson.lesson_time_id);

				bool started = false;
				lessons.LessonStart(() => started = true, null);
				Started.Until(() => started, "the lesson starts");
				// While the lesson runs, the slot shows something other than the lesson name.
				Assert.NotEqual("Sword practice", slots.SlotText(sword));

				game.Server.EditUser(user.view_id, state => state["lesson"][0]["end_time"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1);
				lessons.LessonFinish_Local(lessons.CurrentLesson);
				// The finished slot's detail shows its result button, which takes the reward.
				slots.OnTap_Slot(1);
				var detail = Started.Shown<MainUI_SubGame_SlotDetailController>(Menu.SubGame_SlotDetail);
				Assert.True(detail.ResultButton.gameObject.activeSelf);
				detail.OnTap_Result();
				var result = Started.Shown<MainUI_SubGame_ResultController>(Menu.SubGame_Result);
				// 250 exp reaches level 2 (200) of the character level master.
				Assert.Equal("+250", result.ExpText.text);
				Assert.Equal("2", result.LevelText.text);
				// Level 2 allows 2 gadget places.
				Assert.Equal(2, user.character.Find(c => c.id == student.id).CharacterLevel.sub_card_num);
				// Level 3 starts at 500 exp, so 250 exp leaves 250 to the next level.
				Assert.Equal(500 - 250, user.character.Find(c => c.id == student.id).ExpUntilNextLevel);

				result.OnTap_OK();
				Started.Shown<MainUI_SubGame_SlotSelectionController>(Menu.SubGame_SlotSelection);
				// After OK the slot is free again and shows the lesson name.
				Assert.Equal("Sword practice", slots.SlotText(sword));
			}
		}
	}
}
