/*
 * Runs the base list's card-tap handling, then raises OnTap_CardEntry with the tapped entry for
 * any subscribers.
 */
using UnityEngine;

public class MainUI_CardInventoryController : ACardListController
{
	public event System.Action<UICardEntry> OnTap_CardEntry;

	protected override void OnTapped_CardEntry(UICardEntry cardEntry)
	{
		base.OnTapped_CardEntry(cardEntry);

		if (OnTap_CardEntry != null)
		{
			this.OnTap_CardEntry( cardEntry );
		}
	}
}
