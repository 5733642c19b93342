using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Area selection menu: builds pooled entries for the selected area type, ties the scroll view's
/// current item to a scaling highlight and the scene background, and on a tap stores the area and
/// replaces this menu with chapter selection. Initialize fills the pool and does the first build;
/// each activation subscribes to back and refreshes, rebuilding only if the type has changed, then
/// warps to the previously selected area. Back clears the background and, for event areas, fades
/// the BGM to "2".
/// </summary>
public class MainUI_AreaSelectionController : AUIMenuEventListener
{
	// Entries
	public UIScrollRectSubDivision ScrollRect;
	private PoolSystem<UIAreaEntry> AreaEntryPool = new PoolSystem<UIAreaEntry>();

	public UIAreaEntry AreaEntryPrefab;
	public Transform EntryHolder;

	private List<UIAreaEntry> Areas = new List<UIAreaEntry>();

	/// <summary>
	/// Starting at None means the first build runs for any other selected type.
	/// </summary>
	private Models.MasterData_Area.AreaTypes CurrentType = Models.MasterData_Area.AreaTypes.None;

	/// <summary>
	/// -1 means no entry is scaled up yet.
	/// </summary>
	private int currentSelectedIndex = -1;

	private void Awake()
	{

	}

	private void OnEnable()
	{
		ScrollRect.OnChangeCurrSubDivision += OnChangeSubDivision;
	}

	private void OnDisable()
	{
		ScrollRect.OnChangeCurrSubDivision -= OnChangeSubDivision;
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();

		MonoSingleton<UIMenuManager>.GetInstance.OnBack += OnTappedBack;

		RefreshMenu();
	}

	public override void OnMenuDeactivate()
	{
		base.OnMenuDeactivate();

		// The unsubscribe is skipped when no UIMenuManager instance exists.
		if (UIMenuManager.HasInstance())
		{
			MonoSingleton<UIMenuManager>.GetInstance.OnBack -= OnTappedBack;
		}
	}

	/// <summary>
	/// Hides null, locked and unopened areas, and area 1 once the tutorial is finished.
	/// </summary>
	private bool displayArea(Models.MasterData_Area area)
	{
		if (area == null)
		{
			return false;
		}
		if (!area.IsUnlocked)
		{
			return false;
		}
		if (!area.IsOpen)
		{
			return false;
		}

		if (TutorialManager.GetInstance.IsFinished && area.area_id == 1)
		{ 
			//既にプレイし終わってるので、開かない
            return false;
        }

		return true;

	}

	private void RegenerateEntries()
	{
		// The list is fetched on every call but used only when the type has changed.
		var areaList = MonoSingleton<WebModelData>.GetInstance.MasterData.Areas.GetAreasForType(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedAreaType);

		if (CurrentType != MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedAreaType)
		{
			// Deactivate all the previous pool
			AreaEntryPool.DeactivateAll();
			Areas.Clear();

			CurrentType = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedAreaType;


			// Generate Area
			int episodeNumber = 1;
			for (int i = 0; i < areaList.Count; ++i)
			{
				if (!displayArea(areaList[i])) {
					continue;
				}


				// Generate entry
				UIAreaEntry newEntry = AreaEntryPool.Get();

				// Area 1 always gets 0, and only shown areas use up numbers: shown ids 1, 4, 7 get
				// 0, 1, 2.
				int epNum = episodeNumber;

				if (areaList[i].area_id == 1)
				{
					epNum = 0;
				}
				else
				{
					epNum = episodeNumber;
					episodeNumber++;
				}

				// The number is written onto the shared area model before the entry is initialized
				// from it.
				areaList[i].EpisodeNumber = epNum;

				newEntry.Initialize(areaList[i]);
				newEntry.OnTapEntry += OnTap_AreaEntry;

				newEntry.gameObject.SetActive(true);

				Areas.Add(newEntry);
			}

			// Resetting stops the next change from reversing the tween of an index taken from the
			// old list.
			currentSelectedIndex = -1;
		}
	}

	public override Coroutine Initialize()
	{
		// generate 5 pools initially.
		AreaEntryPool.GeneratePoolFromPrefab(AreaEntryPrefab, 5, EntryHolder);

		RegenerateEntries();

		return null;
	}

	private void OnChangeSubDivision(int newItemIndex)
	{
		// Out-of-range indices are ignored, which also covers an empty list.
		if (newItemIndex >= 0 && newItemIndex < Areas.Count)
		{
			// Tween old item
			if (currentSelectedIndex >= 0)
			{
				Areas[currentSelectedIndex].ScaleTweener.PlayReverse();
			}

			// Tween new item
			Areas[newItemIndex].ScaleTweener.PlayForward();

			// Set BG of selected item
			currentSelectedIndex = newItemIndex;
			// SetBG returns early when the area shares the background id already shown.
			MainSceneBGController.GetInstance.SetBG(Areas[newItemIndex].Model);
		}
	}

	private void OnTappedBack()
	{
		// Clear BG
		MainSceneBGController.GetInstance.ClearBG();

		// Clear event BGM
		if (CurrentType == Models.MasterData_Area.AreaTypes.Event)
		{
			SoundManager.FadeOutFadeInBGM("2", 0.3f);
		}
	}

	private void RefreshMenu()
	{
		RegenerateEntries();

		// Find and warp to the currently selected Area
		int WarpToIndex = 0;
		// The warp falls back to index 0 when nothing is selected or the selection is not in the
		// list.
		if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea != null)
		{
			for (int i = 0; i < Areas.Count; ++i)
			{
				if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea == Areas[i].Model)
				{
					WarpToIndex = i;
					break;
				}
			}
		}

		ScrollRect.WarpToSubDivision(WarpToIndex);
		// Calling the handler directly after the warp applies the highlight and background for
		// that index.
		OnChangeSubDivision(WarpToIndex);
	}

	#region Select Area
	public void OnTap_AreaEntry(UIEntry<Models.MasterData_Area> entry)
	{
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea = entry.Model;

		// replace
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.ChapterSelection);
	}
	#endregion
}
