using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sort button of a card or gadget list. A tap opens the SortCard or SortGadget menu on a
/// cache holding the list's sort and filter; its confirm copies them into the shared sort and
/// filter of the entry containers and raises OnSortConfirmed, upon which the list refreshes.
/// </summary>
public class UIList_SortButtonController : MonoBehaviour
{
	public enum SortTypes
	{
		Card,
		Gadget,
	}

	/// <summary>
	/// The name of the sort in force, e.g. "Level".
	/// </summary>
	public Text SortNameText;

	public event Action OnSortConfirmed;

	public SortTypes SortType { get; private set; }

	private CardInventorySortCache cardSortCache;

	private GadgetSortCache gadgetSortCache;

	private bool isOpening;

	/// <summary>
	/// The list now shown sets the kind of sort a tap opens.
	/// </summary>
	public void SetSortType(SortTypes sortType)
	{
		SortType = sortType;
		RefreshSortName();
	}

	public void OnTap_Sort()
	{
		if (!isOpening && !MonoSingleton<UIMenuManager>.GetInstance.IsBusy)
		{
			StartCoroutine(OpenSort_IE());
		}
	}

	private IEnumerator OpenSort_IE()
	{
		isOpening = true;
		UIMenuManager menus = MonoSingleton<UIMenuManager>.GetInstance;
		if (SortType == SortTypes.Card)
		{
			if (cardSortCache == null)
			{
				cardSortCache = new CardInventorySortCache();
				cardSortCache.OnConfirm += OnCacheConfirm;
			}
			// The menu starts from the sort and filter in force; what it edits reaches them only on
			// confirm.
			cardSortCache.TempCardSort.SetSort(MainUI_CardEntryContainer.CardSort.CurrentSort);
			cardSortCache.TempCardFilter.Copy(MainUI_CardEntryContainer.CardFilter);
			yield return menus.LoadUIMenu(UIMenuDefinitions.Menu.SortCard);
			UIMenu menu = menus.GetLoadedUIMenu(UIMenuDefinitions.Menu.SortCard);
			MainUI_CardSortController sortController = menu != null ? menu.MenuEventListener as MainUI_CardSortController : null;
			if (sortController != null)
			{
				sortController.SetCache(cardSortCache);
				yield return menus.OpenMenu(UIMenuDefinitions.Menu.SortCard);
			}
		}
		else
		{
			if (gadgetSortCache == null)
			{
				gadgetSortCache = new GadgetSortCache();
				gadgetSortCache.OnConfirm += OnCacheConfirm;
			}
			gadgetSortCache.TempCardSort.SetSort(MainUI_GadgetEntryContainer.GadgetSort.CurrentSort);
			gadgetSortCache.TempCardFilter.Copy(MainUI_GadgetEntryContainer.GadgetFilter);
			yield return menus.LoadUIMenu(UIMenuDefinitions.Menu.SortGadget);
			UIMenu menu = menus.GetLoadedUIMenu(UIMenuDefinitions.Menu.SortGadget);
			MainUI_GadgetSortController sortController = menu != null ? menu.MenuEventListener as MainUI_GadgetSortController : null;
			if (sortController != null)
			{
				sortController.SetCache(gadgetSortCache);
				yield return menus.OpenMenu(UIMenuDefinitions.Menu.SortGadget);
			}
		}
		isOpening = false;
	}

	private void OnCacheConfirm()
	{
		RefreshSortName();
		if (OnSortConfirmed != null)
		{
			OnSortConfirmed();
		}
	}

	private void RefreshSortName()
	{
		if (SortNameText != null)
		{
			string sortName = SortType == SortTypes.Card
				? MainUI_CardEntryContainer.CardSort.CurrentSort.ToString()
				: MainUI_GadgetEntryContainer.GadgetSort.CurrentSort.ToString();
			SortNameText.text = Localization.Get("Sort_" + sortName);
		}
	}
}
