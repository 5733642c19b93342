/*
 * Initialize fills a pool with five chapter entries up front. Each activation then re-reads the
 * shared quest model's SelectedArea, sets the background from it, and refills the list from the
 * pool. A tap writes the chapter back to that same model and replaces this menu with
 * QuestSelection.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chapters of the selected area, one pooled UIChapterEntry each; a tap selects the chapter
/// and opens its quest list.
/// </summary>
public class MainUI_ChapterSelectionController : AUIMenuEventListener
{
	public UIChapterEntry ChapterEntryPrefab;
	public Transform EntryHolder;
	private PoolSystem<UIChapterEntry> ChapterEntryPool = new PoolSystem<UIChapterEntry>();
	public List<UIChapterEntry> CurrentChapters = new List<UIChapterEntry>();

	public override Coroutine Initialize()
	{
		ChapterEntryPool.GeneratePoolFromPrefab(ChapterEntryPrefab, 5, EntryHolder);
		return null;
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		RefreshMenu();
	}

	private void RefreshMenu()
	{
		Models.MasterData_Area area = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea;
		SimpleSingleton<MainSceneBGController>.GetInstance.SetBG(area);

		// Handlers are removed before the pool hands entries out again, so a reused entry does not
		// call OnTap_ChapterEntry twice for one tap.
		foreach (UIChapterEntry entry in CurrentChapters)
		{
			entry.OnTapEntry -= OnTap_ChapterEntry;
		}
		ChapterEntryPool.DeactivateAll();
		CurrentChapters.Clear();
		// With no area selected, the background is still set, and the list stays empty.
		if (area == null)
		{
			return;
		}
		foreach (Models.MasterData_Chapter chapter in area.Chapters)
		{
			UIChapterEntry entry = ChapterEntryPool.Get();
			entry.Initialize(chapter);
			entry.OnTapEntry += OnTap_ChapterEntry;
			entry.gameObject.SetActive(true);
			CurrentChapters.Add(entry);
		}
	}

	public void OnTap_ChapterEntry(UIEntry<Models.MasterData_Chapter> entry)
	{
		// The chapter is kept on the same shared model the area was read from.
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter = entry.Model;
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.QuestSelection);
	}
}
