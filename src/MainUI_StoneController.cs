using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// Lists the user's stones, one UIStoneEntry per held stone kind, and passes taps to
/// OnTap_StoneEntry.
/// </summary>
public class MainUI_StoneController : AUIMenuEventListener
{
	public UIStoneEntry StoneEntryPrefab;
	public Transform StoneEntryHolder;

	protected List<UIStoneEntry> StoneEntries = new List<UIStoneEntry>();

	private PoolSystem<UIStoneEntry> entryPool = new PoolSystem<UIStoneEntry>();

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		Refresh();
	}

	/// <summary>
	/// Rebuilds the list from UserInfos.stone; kinds without a master row are left out.
	/// </summary>
	public void Refresh()
	{
		foreach (UIStoneEntry entry in StoneEntries)
		{
			entry.OnTapped -= OnTap_StoneEntry;
		}
		StoneEntries.Clear();
		entryPool.DeactivateAll();

		foreach (UserStone userStone in MonoSingleton<WebModelData>.GetInstance.UserInfos.stone)
		{
			if (userStone.Stone == null)
			{
				continue;
			}
			if (entryPool.GetCount() <= StoneEntries.Count)
			{
				entryPool.GeneratePoolFromPrefab(StoneEntryPrefab, 1, StoneEntryHolder);
			}
			UIStoneEntry entry = entryPool.Get();
			entry.Initialize(userStone);
			entry.OnTapped += OnTap_StoneEntry;
			entry.gameObject.SetActive(true);
			StoneEntries.Add(entry);
		}
	}

	/// <summary>
	/// The entry shown for the stone, null when the user holds none of that kind.
	/// </summary>
	public UIStoneEntry GetEntryForStoneID(int stoneID)
	{
		return StoneEntries.Find(x => x.Stone != null && x.Stone.stone_id == stoneID);
	}

	protected virtual void OnTap_StoneEntry(UIStoneEntry stoneEntry)
	{
	}
}
