/*
 * Lists the quests of the selected chapter and difficulty as pooled entries and moves on to the
 * confirmation screen when one is tapped. On activation it shows the story button (unless
 * eventSceneCheck is set), subscribes to the quest model's difficulty switch event and builds the
 * list. On prepare-deactivate it hides the button, clears the chapter header and unsubscribes. A
 * difficulty switch rebuilds the list through RefreshMenu. Tapping an entry stores its quest as
 * SelectedQuest, which MainUI_QuestConfirmationController then reads.
 */
using Models;
using System.Collections.Generic;
using UnityEngine;
public class MainUI_QuestSelectionController : AUIMenuEventListener
{
	public UIMenu TargetMenu;
	public UIQuestEntry QuestEntryPrefab;
	public Transform EntryHolder;
	/// <summary>
	/// Filled with five entries under EntryHolder in Awake; RefreshMenu hides all of them and takes
	/// entries back out as needed.
	/// </summary>
	private PoolSystem<UIQuestEntry> QuestEntryPool = new PoolSystem<UIQuestEntry>();
	public List<UIQuestEntry> CurrentQuests = new List<UIQuestEntry>();

	protected void Awake()
	{
		QuestEntryPool.GeneratePoolFromPrefab(QuestEntryPrefab, 5, EntryHolder);
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
        //ストーリーボタン表示状態
		if (!SimpleSingleton<MainSceneAccessoryController>.GetInstance.eventSceneCheck)
		{
			SimpleSingleton<MainSceneAccessoryController>.GetInstance.SetStoryButtonVisible(true);
		}
        //難易度変更
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.OnDifficultySwitch += OnDifficultySwitch;
		RefreshMenu();
	}

	public override void OnPrepareDeactivate()
	{
        //ストーリーボタン非表示状態
		base.OnPrepareDeactivate();
		// Each singleton is checked with HasInstance first, so this still runs when any of them
		// has no instance.
		if (ASingleton<MainSceneAccessoryController>.HasInstance())
		{
			SimpleSingleton<MainSceneAccessoryController>.GetInstance.SetStoryButtonVisible(false);
		}
		if (ASingleton<MainSceneBGController>.HasInstance())
		{
			SimpleSingleton<MainSceneBGController>.GetInstance.ClearChapterHeader();
		}
		if (ASingleton<WebModelData>.HasInstance())
		{
			MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.OnDifficultySwitch -= OnDifficultySwitch;
		}
	}

	private void OnDifficultySwitch(MasterData_Quest.Difficulties difficulty)
	{
		RefreshMenu();
	}

	private void RefreshMenu()
	{
		SimpleSingleton<MainSceneBGController>.GetInstance.SetBG(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea);
		SimpleSingleton<MainSceneBGController>.GetInstance.SetChapterHeader(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter);
		// Every pooled entry is hidden and the tracked list emptied before the unlock check, so a
		// locked difficulty ends with an empty list.
		QuestEntryPool.DeactivateAll();
		CurrentQuests.Clear();
		var isUnlocked = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter.IsDifficultyUnlocked(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedDifficulty);
		if (!isUnlocked)
		{
			return;
		}
		var list = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter.QuestsForDifficulty(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedDifficulty);
		// Sorts descending by sort. For a=2 and b=5 the comparer returns 3, which places b before
		// a.
		list.Sort((MasterData_Quest a, MasterData_Quest b) =>
				  {
					  return b.sort - a.sort;
				  });
		// Quests that are locked or not open are skipped and get no entry.
		for (int i = 0; i < list.Count; i++)
		{
			if (!list[i].IsUnlocked)
			{
				continue;
			}
			if (!list[i].IsOpen)
			{
				continue;
			}
			var uIEntry = QuestEntryPool.Get();
			uIEntry.Initialize(list[i]);
			// A tap on the entry reaches OnTap_AreaEntry with the entry itself, whose Model is the
			// quest.
			uIEntry.OnTapEntry += OnTap_AreaEntry;
			uIEntry.gameObject.SetActive(true);
			CurrentQuests.Add(uIEntry);
		}
	}

	/// <summary>
	/// The difficulty tabs (Normal, Hard): the list follows through OnDifficultySwitch.
	/// </summary>
	public void OnTap_Difficulty(MasterData_Quest.Difficulties difficulty)
	{
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedDifficulty = difficulty;
	}

	public void OnTap_AreaEntry(UIEntry<MasterData_Quest> entry)
	{
		// SelectedQuest is set before ReplaceMenu because the confirmation menu reads it when it
		// activates.
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest = entry.Model;
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.QuestConfirmation);
	}

	public void OnTap_Story()
	{
		// Leaves the menu flow by loading another scene through WorldManager.
		WorldManager.LoadLevel("ADVScene_Old");
	}
}
