/*
 * Initialize subscribes OnApiResult to the required APIGenericController, so each activation's
 * present/list reply rebuilds the models, the sorted order, the stored total and the pooled
 * entries.
 */
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// The present box menu: the presents waiting (present/list), newest first, one UIPresentEntry
/// each; the list is asked for each time the menu opens, and the box's total follows it.
/// </summary>
[RequireComponent(typeof(APIGenericController))]
public class MainUI_PresentController : AUIMenuEventListener
{
	public UIPresentEntry EntryPrefab;
	public Transform EntryHolder;
	public GameObject EmptyNotice;

	public List<UIPresentEntry> Entries { get; private set; } = new List<UIPresentEntry>();

	private PoolSystem<UIPresentEntry> entryPool = new PoolSystem<UIPresentEntry>();
	private APIGenericController APIController;

	public override Coroutine Initialize()
	{
		APIController = GetComponent<APIGenericController>();
		APIController.OnReceivedApiResult += OnApiResult;
		return null;
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		APIController.LaunchRequest("present/list", new Hashtable());
	}

	private void OnApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
	{
		// On an error the entries shown and the stored total stay as they were.
		if (errorCode != ApiConstants.RequestErrors.OK)
		{
			return;
		}
		var presents = new List<UserPresentModel>();
		// A reply without a list, or whose list is not an ArrayList, yields zero presents, a total
		// of 0 and the empty notice.
		ArrayList list = data["list"] as ArrayList;
		if (list != null)
		{
			foreach (object row in list)
			{
				var present = new UserPresentModel();
				present.LoadData(row as Hashtable);
				presents.Add(present);
			}
		}
		// Ties on create_at fall back to id, higher first: two presents created at the same time
		// with ids 3 and 7 show 7 then 3.
		presents.Sort((a, b) => a.create_at != b.create_at ? b.create_at.CompareTo(a.create_at) : b.id.CompareTo(a.id));
		MonoSingleton<WebModelData>.GetInstance.UserInfos.present.total = presents.Count;

		entryPool.GeneratePoolFromPrefab(EntryPrefab, presents.Count, EntryHolder);
		// All pooled entries are hidden first, so entries left from a longer earlier list stay
		// hidden.
		entryPool.DeactivateAll();
		Entries.Clear();
		foreach (UserPresentModel present in presents)
		{
			UIPresentEntry entry = entryPool.Get();
			entry.Initialize(present);
			entry.gameObject.SetActive(true);
			Entries.Add(entry);
		}
		EmptyNotice.SetActive(presents.Count == 0);
	}
}
