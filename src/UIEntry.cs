using System;
using UnityEngine;

/// <summary>
/// Base of the list entries that show one model: Initialize keeps the model, then lets the entry
/// draw it; a tap on the entry (its button calls OnTap) raises OnTapEntry with the entry.
/// </summary>
public abstract class UIEntry<T> : MonoBehaviour
{
	public T Model { get; private set; }

	public event Action<UIEntry<T>> OnTapEntry;

	/// <summary>
	/// Model is already set to model when OnInitialize runs. The handlers of an earlier use are
	/// dropped, so a list that reuses a pooled entry and subscribes again keeps one.
	/// </summary>
	public void Initialize(T model)
	{
		Model = model;
		OnTapEntry = null;
		OnInitialize(model);
	}

	public virtual void OnInitialize(T model)
	{
	}

	/// <summary>
	/// Called by the entry's button.
	/// </summary>
	public void OnTap()
	{
		if (OnTapEntry != null)
		{
			OnTapEntry(this);
		}
	}
}
