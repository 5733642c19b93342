/*
 * Lets the base gadget list handle a tap first, then passes the same entry to OnTap_GadgetEntry
 * subscribers, if there are any.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainUI_GadgetInventoryController : AGadgetListController
{
	public event Action<UIGadgetEntry> OnTap_GadgetEntry;
	
	protected override void OnTapped_GadgetEntry(UIGadgetEntry cardEntry)
	{
		base.OnTapped_GadgetEntry(cardEntry);
		
		if (OnTap_GadgetEntry != null)
		{
			this.OnTap_GadgetEntry( cardEntry );
		}
	}
}
