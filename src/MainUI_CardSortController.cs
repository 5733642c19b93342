using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The SortCard menu: edits the sort key and the element and type filters of a card sort cache.
/// Nothing reaches the list until OnTap_Confirm, which readies the cache (the inventory's copies
/// its values into the shared card sort and filter), raises its confirm events and closes.
/// </summary>
public class MainUI_CardSortController : AUIMenuEventListener
{
	/// <summary>
	/// The sort key chosen, e.g. "Level".
	/// </summary>
	public Text SortText;

	/// <summary>
	/// The elements and types shown, e.g. "Fire, Water / All".
	/// </summary>
	public Text FilterText;

	public ACardSortCache Cache { get; private set; }

	public void SetCache(ACardSortCache cache)
	{
		Cache = cache;
		Refresh();
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		Refresh();
	}

	public void OnTap_Sort(CardInventory_Sort.Sorts sort)
	{
		if (Cache != null)
		{
			Cache.TempCardSort.SetSort(sort);
			Refresh();
		}
	}

	/// <summary>
	/// Shows (on) or hides (off) the cards of that element. All shown is the mask int.MaxValue,
	/// the filter being off.
	/// </summary>
	public void OnToggle_Element(ApiConstants.CardElements element, bool on)
	{
		if (Cache != null)
		{
			Cache.TempCardFilter.elementFilter = SetBit(Cache.TempCardFilter.elementFilter, (int)element, on);
			Refresh();
		}
	}

	/// <summary>
	/// Shows (on) or hides (off) the cards of that type, as OnToggle_Element.
	/// </summary>
	public void OnToggle_Type(ApiConstants.CardTypes type, bool on)
	{
		if (Cache != null)
		{
			Cache.TempCardFilter.typeFilter = SetBit(Cache.TempCardFilter.typeFilter, (int)type, on);
			Refresh();
		}
	}

	/// <summary>
	/// Back to the default: sorted by element, nothing filtered.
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

	internal static int SetBit(int mask, int bit, bool on)
	{
		return on ? mask | (1 << bit) : mask & ~(1 << bit);
	}

	/// <summary>
	/// The names of the values of T whose bit the mask holds, or "All" when it holds them all.
	/// </summary>
	internal static string MaskText<T>(int mask) where T : struct, Enum
	{
		var shown = new List<string>();
		int count = 0;
		foreach (T value in Enum.GetValues(typeof(T)))
		{
			int bit = Convert.ToInt32(value);
			if (bit <= 0)
			{
				continue;
			}
			count++;
			if ((mask & (1 << bit)) != 0)
			{
				shown.Add(value.ToString());
			}
		}
		return shown.Count == count ? Localization.Get("Sort_Filter_All") : string.Join(", ", shown);
	}

	private void Refresh()
	{
		if (Cache == null)
		{
			return;
		}
		if (SortText != null)
		{
			SortText.text = Localization.Get("Sort_" + Cache.TempCardSort.CurrentSort);
		}
		if (FilterText != null)
		{
			FilterText.text = MaskText<ApiConstants.CardElements>(Cache.TempCardFilter.elementFilter) + " / " + MaskText<ApiConstants.CardTypes>(Cache.TempCardFilter.typeFilter);
		}
	}
}
