using UnityEngine;

/// <summary>
/// The screen logic behind a UIMenu: the menu forwards each step of its lifecycle here. Every
/// step does nothing by default, so a controller overrides only the ones it needs.
/// </summary>
public abstract class AUIMenuEventListener : MonoBehaviour
{
	/// <summary>
	/// Called once when the menu's scene registers the menu. A returned coroutine is waited on
	/// before the next menu of the scene is initialized; the default has nothing to wait for.
	/// </summary>
	public virtual Coroutine Initialize()
	{
		return null;
	}

	/// <summary>
	/// The form the menu calls, with itself. Overrides needing the menu (its Canvas, say) use this
	/// one; the default goes on to OnMenuActivate().
	/// </summary>
	public virtual void OnMenuActivate(UIMenu menu)
	{
		OnMenuActivate();
	}

	/// <summary>The menu is shown, before its opening animation.</summary>
	public virtual void OnMenuActivate()
	{
	}

	/// <summary>The menu is hidden, after its closing animation.</summary>
	public virtual void OnMenuDeactivate()
	{
	}

	public virtual void OnGainFocus()
	{
	}

	public virtual void OnLoseFocus()
	{
	}

	/// <summary>The menu is about to close or be replaced, before its animation.</summary>
	public virtual void OnPrepareDeactivate()
	{
	}

	/// <summary>The menu left its history, so Back can no longer return to it.</summary>
	public virtual void OnRemoveFromHistory()
	{
	}
}
