/*
 * Base list controller that tracks whether a list is displayed and updates a counter with total
 * and maximum entry counts from subclasses. While displayed, it ties sort confirmation from the
 * sort button to the subclass's OnConfirmSort.
 */
using DG.Tweening;
using Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class AListController : AUIMenuEventListener
{
	public UIList_SortButtonController SortButtonController;
	public UIList_CounterController CounterController;

	/// <summary>
	/// wasDisplayed keeps the last requested state so that OnMenuActivate can restore it after a
	/// deactivate forced it to false.
	/// </summary>
	bool isDisplayed { get; set; }
	bool wasDisplayed;

	protected abstract UIList_SortButtonController.SortTypes SortType { get; }
	protected abstract int TotalEntryCount { get; }
	protected abstract int MaxEntryCount { get; }

	private void RefreshCounter() {
		if (CounterController != null) {
			CounterController.SetCounter(TotalEntryCount, MaxEntryCount);
		}
	}

    /// <summary>
    /// The counter is refreshed only while displayed.
    /// </summary>
    public virtual void RefreshEntries()
    {
		OnRefreshEntries();
		if (isDisplayed) {
			RefreshCounter();
		}
    }

	protected abstract void OnSetDisplayed(bool setDisplayed);
	protected abstract void OnConfirmSort();
	protected abstract void OnRefreshEntries();

	public override void OnMenuActivate() {
		setDisplayedInternal(wasDisplayed);
		base.OnMenuActivate();
	}

	public override void OnMenuDeactivate() {
		setDisplayedInternal(false);
		base.OnMenuDeactivate();
	}

	public void SetDisplayed(bool display) {
		wasDisplayed = display;
		setDisplayedInternal(display);
	}

	private void setDisplayedInternal(bool displayed) {
		// Acts only on an actual change, so repeated calls never add or remove the sort handler
		// twice.
		if (isDisplayed != displayed) {
			isDisplayed = displayed;
			if (displayed) {
				if (SortButtonController != null) {
					SortButtonController.OnSortConfirmed += OnConfirmSort;
					SortButtonController.SetSortType(SortType);
				}
			} else {
				if (SortButtonController != null) {
					SortButtonController.OnSortConfirmed -= OnConfirmSort;
					SortButtonController.SetSortType(SortType);
				}
			}
			OnSetDisplayed(displayed);

			RefreshCounter();
		}
	}
}
