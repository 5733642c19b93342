/*
 * Shows a modal list of the entries about to be sold and reports the user's choice. DoDialog sets
 * IsOpen, builds fresh card and gadget entries under Holder, switches the rarity text on or off,
 * and starts Opne. Opne waits until Update has settled the layout, or about one second has passed,
 * and then opens the menu. The confirm and cancel taps set LastResult and close the menu.
 * Deactivation hides and drops the generated entries. Callers poll IsOpen and then read
 * LastResult.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUI_SellRarityConfirmController : AUIMenuEventListener
{
	public RectTransform Holder;
	public RectTransform frame;
	public RectTransform view;
	public RectTransform element;
	public ScrollRect scroll_rect;
	private int content_num = 0;
	private bool m_LayoutSettingFlag = false;
	public GameObject rarity_confirum_txt;
	private readonly float _default_frame_height = 700.0f;
	private readonly float _default_dialog_height = 415.0f;
	private readonly float _limit_holder_height = 310.0f;
	private float m_PrevSize = 0;
	private List<UICardEntry> CardEntries = new List<UICardEntry>();
	private List<UIGadgetEntry> GadgetEntries = new List<UIGadgetEntry>();


	/// <summary>
	/// Gets a value indicating whether this instance is open.
	/// </summary>
	/// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
	public bool IsOpen { get; private set; }
	/// <summary>
	/// Gets a value indicating whether this instance last result.
	/// </summary>
	/// <value><c>true</c> if this instance last result; otherwise, <c>false</c>.</value>
	public bool LastResult { get; private set; }

	public override void OnGainFocus()
	{
		base.OnGainFocus();

		// Scrolling stays on only with more than 8 entries; DoDialog turns it on while the layout
		// is being settled.
		scroll_rect.enabled = (content_num > 8) ? true : false;
	}

	/// <summary>
	/// Dos the dialog.
	/// </summary>
	/// <param name="cards">Cards.</param>
	public void DoDialog(List<UICardEntry> cards, List<UIGadgetEntry> gadgets, bool in_rarity)
	{
		IsOpen = true;
		LastResult = false;
		scroll_rect.enabled = true;
		m_LayoutSettingFlag = false;
		m_PrevSize = 0;
		content_num = cards.Count + gadgets.Count;
		GenerateEntries(cards, gadgets);
		//レアリティのメッセージON/OFF
		rarity_confirum_txt.SetActive(in_rarity);
		gameObject.SetActive(true);
        StartCoroutine(Opne());
	}

    private IEnumerator Opne()
    {
        var timer = 0.0f;
        // The one-second cap opens the menu even if the layout never settles.
        while (false == m_LayoutSettingFlag && timer < 1.0f)
        {
            timer += Time.deltaTime;
            yield return null;
        }
		MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.SellRarityConfirm);
    }

    private void Update()
    {
		if (m_LayoutSettingFlag)
			return;

		if (null != frame && null != rarity_confirum_txt)
		{
			float ofs;
			// The element's height is Holder's height plus 20, capped at 310. A holder of 200
			// gives 220, and one of 400 gives 310.
			ofs = Holder.sizeDelta.y + 20.0f;
			if (_limit_holder_height < ofs)
				ofs = _limit_holder_height;
			element.sizeDelta = new Vector2(element.sizeDelta.x, ofs);
			// The frame's height is 700 plus however far view's height exceeds 415. A view of 500
			// gives a frame of 785.
			ofs = view.sizeDelta.y - _default_dialog_height;
			frame.sizeDelta = new Vector2(frame.sizeDelta.x, _default_frame_height + ofs);
			// The layout counts as settled once the frame height matches the previous frame's.
			// That stops further resizing and releases Opne.
			if (m_PrevSize == frame.sizeDelta.y) m_LayoutSettingFlag = true;
		}
		m_PrevSize = frame.sizeDelta.y;
    }



	public override void OnMenuDeactivate()
	{
		Clear();
		IsOpen = false;
		base.OnMenuDeactivate();
	}

	public void Clear()
	{
		// Entries are hidden and dropped from the lists here, not destroyed.
		while (CardEntries.Count > 0)
		{
			CardEntries[0].gameObject.SetActive(false);
			CardEntries.RemoveAt(0);
		}
		CardEntries.Clear();

		while (GadgetEntries.Count > 0)
		{
			GadgetEntries[0].gameObject.SetActive(false);
			GadgetEntries.RemoveAt(0);
		}
		GadgetEntries.Clear();

	}

	private void GenerateEntries(List<UICardEntry> cards, List<UIGadgetEntry> gadgets)
	{
		for (int i = 0; i < cards.Count; i++)
		{
			// New entries are built from each model by the entry containers, so the caller's
			// entries are never reparented under Holder.
			var card_entry	= SimpleSingleton<MainUI_CardEntryContainer>.GetInstance.GenerateNewEntry(cards[i].Card);
			card_entry.transform.SetParent(Holder, false);
			card_entry.transform.localScale = Vector3.one;
			CardEntries.Add(card_entry);
		}

		for (int i = 0; i < gadgets.Count; i++)
		{
			var gadget_entry		= SimpleSingleton<MainUI_GadgetEntryContainer>.GetInstance.GenerateNewEntry(gadgets[i].Gadget);
			gadget_entry.transform.SetParent(Holder, false);
			gadget_entry.transform.localScale = Vector3.one;
			GadgetEntries.Add(gadget_entry);
		}
	}

	/// <summary>
	/// ウィンドウを閉じる.
	/// </summary>
	private void CloseWindow()
	{
		IsOpen = false;
		// IsOpen is cleared before closing; OnMenuDeactivate clears it again along with the
		// entries.
		MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu();
	}

	public void OnTap_Confirm()
	{
		LastResult = true;
		CloseWindow();
	}

	public void OnTap_Cancel()
	{
		LastResult = false;
		CloseWindow();
	}

}
