using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// The challenge menu: one UIChallengeEntry per challenge of the master not yet completed, in
/// master order, rebuilt each time the menu opens.
/// </summary>
public class MainUI_ChallengeController : AUIMenuEventListener
{
	public UIChallengeEntry EntryPrefab;
	public Transform EntryHolder;

	public List<UIChallengeEntry> Entries { get; private set; } = new List<UIChallengeEntry>();

	private PoolSystem<UIChallengeEntry> entryPool = new PoolSystem<UIChallengeEntry>();

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		List<MasterData_Challenge> challenges = MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.Challenges.FindAll(x => !x.IsCompleted);
		entryPool.GeneratePoolFromPrefab(EntryPrefab, challenges.Count, EntryHolder);
		entryPool.DeactivateAll();
		Entries.Clear();
		foreach (MasterData_Challenge challenge in challenges)
		{
			UIChallengeEntry entry = entryPool.Get();
			entry.Initialize(challenge);
			entry.gameObject.SetActive(true);
			Entries.Add(entry);
		}
	}
}
