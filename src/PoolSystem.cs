/*
 * Pools instances of a prefab component, treating an inactive GameObject as free and an active one
 * as in use. GeneratePoolFromPrefab stores the prefab and parent and fills the pool. Get hands out
 * an inactive instance or instantiates a new one, and the caller then activates it. Destroyed
 * entries are purged from the list before each lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PoolLibrary
{
}

public class PoolSystem<T>
where T : UnityEngine.Component
{
	public	List<T>				Pool = new List<T>();
	public bool IsInitialized {	get; private set; }

	T				Prefab;
	Transform		Parent;

	public PoolSystem()
	{
		IsInitialized = false;
	}

	~PoolSystem()
	{
		Pool.Clear();
		Pool = null;
		Parent = null;
		Prefab = null;
	}

	public void GeneratePoolFromPrefab(T prefab, int count)
	{
		GeneratePoolFromPrefab(prefab, count, null);
	}

	public void GeneratePoolFromPrefab(T prefab, int count, Transform parent)
	{
		Prefab = prefab;
		Parent = parent;
		SetPoolCount(count);
		
		IsInitialized = Prefab != null;
	}

	/// <summary>
	/// This only grows the pool. A count below the current size leaves it unchanged, and nothing is
	/// added before a prefab is set.
	/// </summary>
	public int SetPoolCount(int count) 
	{
		if (Prefab != null)
	    {
		    while(Pool.Count < count)
		    {
		    	AddToPoolFromPrefab(Prefab);
		    }
		}
		
		return GetCount();
	}

	public T AddToPoolFromPrefab(T prefab)
	{
		if (prefab == null)
		{
			Debug.LogError("Couldn't generate new object from prefab : " + prefab);
			return null;
		}

		GameObject go = UnityEngine.Object.Instantiate(prefab.gameObject) as GameObject;
		go.SetActive(false);

		Vector3 savedLocalPosition = go.transform.localPosition;
		Vector3 savedLocalScale = go.transform.localScale;

		// Reparenting with worldPositionStays false and then restoring the local position and
		// scale keeps the prefab's own local values under the new parent.
		go.transform.SetParent(Parent, false);
		go.transform.localPosition = savedLocalPosition;
		go.transform.localScale = savedLocalScale;

		T component = go.GetComponent<T>();

		Pool.Add(component);

		return component;
	}

	public T Get()
	{
		T found = null;
		
		Pool.RemoveAll(x => x == null);
		found = Pool.Find(x => !x.gameObject.activeSelf);
		
		// Every instance is busy, so the pool grows by one. With no prefab set, this logs an error
		// and returns null.
		if (found == null)
		{
			found = AddToPoolFromPrefab(Prefab);
		}

		return found;
	}

	public T GetCurrentlyUsed()
	{
		T found = null;

		Pool.RemoveAll(x => x == null);
		found = Pool.Find(x => x.gameObject.activeSelf);

		return found;
	}

	public void RemoveFromPool(T element) 
	{
		if (element != null)
		{
			Pool.Remove(element);
		}
	}

	public List<T> GetAllCurrentlyUsed()
	{
		List<T> found = new List<T>();
		
		Pool.RemoveAll(x => x == null);
		found = Pool.FindAll(x => x.gameObject.activeSelf);
		
		return found;
	}

	/// <summary>
	/// Deactivates every object of the pool, so that each can be taken again by Get.
	/// </summary>
	public void DeactivateAll()
	{
		Pool.RemoveAll(x => x == null);
		for (int i = 0; i < Pool.Count; i++)
		{
			Pool[i].gameObject.SetActive(false);
		}
	}

	public int GetCount() 
	{
	    return Pool.Count;
	}
}
