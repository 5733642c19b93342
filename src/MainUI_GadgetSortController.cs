using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The SortGadget menu, the gadget twin of MainUI_CardSortController: edits the sort key of a
/// gadget sort cache (gadgets are filtered by GadgetID alone, which the menu leaves as it is).
/// OnTap_Confirm readies the cache, raises its confirm events and closes.
/// </summary>
public class MainUI_GadgetSortController : AUIMenuEventListener
{
	/// <summary>
	/// The sort key chosen, e.g. "Level".
	/// </summary>
	public Text SortText;

	public GadgetSortCache Cache { get; private set; }

	public void SetCache(GadgetSortCache cache)
	{
		Cache = cache;
		Refresh();
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		Refresh();
	}

	public void OnTap_Sort(GadgetInventory_Sort.Sorts sort)
	{
		if (Cache != null)
		{
			Cache.TempCardSort.SetSort(sort);
			Refresh();
		}
	}

	/// <summary>
	/// Back to the default: sorted by level, nothing filtered.
	/// </summary>
	public void OnTap_Clear()
	{
		if (Cache != null)
		{
			Cache.Clear();
			Refresh();
		}
	}

	public void OnTap_Confirm()
	{
		if (Cache != null)
		{
			Cache.ReadyToConfirm();
			Cache.Confirm();
			Cache.ConfirmWithArgs();
		}
		MonoSingleton<UIMenuManager>.GetInstance.Back();
	}

	public void OnTap_Cancel()
	{
		MonoSingleton<UIMenuManager>.GetInstance.Back();
	}

	private void Refresh()
	{
		if (Cache != null && SortText != null)
		{
			SortText.text = Localization.Get("Sort_" + Cache.TempCardSort.CurrentSort);
		}
	}
}
