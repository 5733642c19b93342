/*
 * Sends one sale request for the selected card and gadget entries and, on success, updates the
 * local user data. DoSellAPI copies both lists into private fields and resets Success. It starts
 * the request coroutine only if there is something to sell, and returns null otherwise. The
 * request carries arrays of user card and gadget ids. OnApiSuccess merges the returned items,
 * removes each sold card and gadget from UserInfos, refreshes the user info display and empties
 * the copies. Callers yield on the returned coroutine and then read Success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メイン画面から販売するAPIの処理.
/// </summary>
public class MainUI_SellAPIController : APIMonoBehaviour
{
    /// <summary>
    /// 販売成功しているか.
    /// </summary>
	public bool Success { get; private set; }

    /// <summary>
    /// 販売処理を開始.
    /// </summary>
    /// <returns>The sell API.</returns>
    /// <param name="cards">Cards.</param>
    /// <param name="gadgets">Gadgets.</param>
	public Coroutine DoSellAPI(List<UICardEntry> cards, List<UIGadgetEntry> gadgets)
	{
		Success = false;
		// The lists are copied, so later changes to the caller's lists do not change what is sent
		// or removed here.
		cardToSell.Clear();
		cardToSell.AddRange(cards);
		gadgetToSell.Clear();
		gadgetToSell.AddRange(gadgets);
		if (cardToSell.Count > 0 || gadgetToSell.Count > 0)
		{
			return StartCoroutine(DoSellAPI_IE());
		}
		// A null return means no request was made, and Success stays false.
		return null;
	}

	private IEnumerator DoSellAPI_IE()
	{
		var data = new Hashtable();
		if (cardToSell.Count > 0)
		{
			// The ids sent come from each entry's Card.id, the same id later passed to
			// RemoveUserCard.
			var array = new int[cardToSell.Count];
			for (int i = 0; i < cardToSell.Count; i++)
			{
				array[i] = cardToSell[i].Card.id;
			}
			data.Add("user_card_id", array);
		}
		if (gadgetToSell.Count > 0)
		{
			var array2 = new int[gadgetToSell.Count];
			for (int j = 0; j < gadgetToSell.Count; j++)
			{
				array2[j] = gadgetToSell[j].Gadget.id;
			}
			data.Add("user_gadget_id", array2);
		}
		yield return DoAPI("object/sale", data, true);
	}

	protected override void OnApiSuccess(Hashtable data)
	{
		base.OnApiSuccess(data);
		Success = true;
		// Items returned by the server are merged before the sold cards and gadgets are removed
		// locally.
		MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeItemsFromHashtable(data);
		for (int i = 0; i < cardToSell.Count; i++)
		{
			MonoSingleton<WebModelData>.GetInstance.UserInfos.RemoveUserCard(cardToSell[i].Card.id);
		}
		for (int j = 0; j < gadgetToSell.Count; j++)
		{
			MonoSingleton<WebModelData>.GetInstance.UserInfos.RemoveUserGadget(gadgetToSell[j].Gadget.id);
		}
		MainUI_UserInfoController.Refresh();
		cardToSell.Clear();
		gadgetToSell.Clear();
	}

	private List<UICardEntry> cardToSell = new List<UICardEntry>();
	private List<UIGadgetEntry> gadgetToSell = new List<UIGadgetEntry>();
}
