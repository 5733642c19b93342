using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One screen of the menu framework, driven by UIMenuManager: it is activated, animated, given
/// and robbed of focus, prepared for deactivation and deactivated, and forwards each of these
/// steps to its MenuEventListener. An inactive menu stays in its scene with its Canvas disabled,
/// so its listener can still run coroutines (Initialize) while nothing of it is shown.
/// </summary>
public class UIMenu : MonoBehaviour
{
	/// <summary>
	/// Inverted types are played when going back through a history: ReplaceFromSelfInverted
	/// brings back the menu that ReplaceFromSelf sent away, ReplaceToSelfInverted sends away the
	/// menu that ReplaceToSelf brought in.
	/// </summary>
	public enum AnimationTypes
	{
		Open,
		Close,
		ReplaceFromSelf,
		ReplaceToSelf,
		ReplaceFromSelfInverted,
		ReplaceToSelfInverted,
	}

	/// <summary>
	/// The type this menu registers under when its scene is loaded. Undefined menus are not
	/// registered and can only be opened through a direct reference.
	/// </summary>
	public UIMenuDefinitions.Menu MenuType = UIMenuDefinitions.Menu.Undefined;

	/// <summary>
	/// Receives every lifecycle call of this menu. Found on the same object when not set.
	/// </summary>
	public AUIMenuEventListener MenuEventListener;

	/// <summary>
	/// Sorted by SetDepth and disabled while the menu is inactive. Found on the same object when
	/// not set.
	/// </summary>
	public Canvas Canvas;

	/// <summary>Raised after the listener's OnMenuActivate.</summary>
	public event Action OnActivateAction;

	/// <summary>Raised after the listener's OnPrepareDeactivate.</summary>
	public event Action OnPrepareDeactivateAction;

	public bool IsInAnimation { get; private set; }

	/// <summary>True from OnActivate until OnDeactivate.</summary>
	public bool IsMenuActive { get; private set; }

	/// <summary>True from OnPrepareDeactivate until the menu is deactivated or activated again.</summary>
	public bool IsDeactivating { get; private set; }

	public bool HasFocus { get; private set; }

	/// <summary>
	/// Counts the animations started on this menu. A transition running on its own coroutine
	/// stops as soon as this changes, so a newer animation never fights an older one.
	/// </summary>
	internal int AnimationSerial { get; private set; }

	private Coroutine animationCoroutine;
	private CanvasGroup canvasGroup;

	#region MonoBehaviour

	/// <summary>
	/// A menu that has not been activated yet is hidden as soon as its scene is loaded.
	/// </summary>
	protected virtual void Awake()
	{
		FindReferences();

		if (!IsMenuActive)
		{
			SetVisible(false);
		}
	}

	#endregion

	private void FindReferences()
	{
		if (Canvas == null) Canvas = GetComponent<Canvas>();
		if (MenuEventListener == null) MenuEventListener = GetComponent<AUIMenuEventListener>();
		if (canvasGroup == null) canvasGroup = GetComponent<CanvasGroup>();
	}

	private void SetVisible(bool visible)
	{
		if (Canvas != null) Canvas.enabled = visible;
	}

	private void SetInteractable(bool interactable)
	{
		if (canvasGroup != null) canvasGroup.interactable = interactable;
	}

	/// <summary>
	/// Called once when the menu's scene registers it. Returns the listener's initialization
	/// coroutine, or null when there is nothing to wait for.
	/// </summary>
	public Coroutine Initialize()
	{
		FindReferences();

		if (MenuEventListener != null)
		{
			return MenuEventListener.Initialize();
		}
		return null;
	}

	/// <summary>
	/// Draw order among the open menus; UIMenuManager gives each one its place in the histories.
	/// </summary>
	public void SetDepth(int depth)
	{
		if (Canvas == null) FindReferences();
		if (Canvas != null)
		{
			Canvas.sortingOrder = depth;
		}
	}

	#region Lifecycle

	/// <summary>
	/// Shows the menu, before its opening animation starts.
	/// </summary>
	public virtual void OnActivate()
	{
		FindReferences();

		IsMenuActive = true;
		IsDeactivating = false;

		// Awake of a menu stored inactive in its scene runs here, and sees it already active.
		if (!gameObject.activeSelf) gameObject.SetActive(true);

		SetVisible(true);
		SetInteractable(true);

		if (MenuEventListener != null) MenuEventListener.OnMenuActivate(this);
		if (OnActivateAction != null) OnActivateAction();
	}

	/// <summary>
	/// Hides the menu. A menu left in a history is deactivated when it is replaced and again when
	/// its history closes: only the first call reaches the listener. While an animation still
	/// runs, the menu is hidden when it ends.
	/// </summary>
	public virtual void OnDeactivate()
	{
		bool wasActive = IsMenuActive;

		IsMenuActive = false;
		IsDeactivating = false;
		HasFocus = false;

		if (!IsInAnimation)
		{
			SetVisible(false);
		}

		if (wasActive && MenuEventListener != null) MenuEventListener.OnMenuDeactivate();
	}

	/// <summary>
	/// Called before the closing animation; input to the menu is turned off from here.
	/// </summary>
	public virtual void OnPrepareDeactivate()
	{
		IsDeactivating = true;
		SetInteractable(false);

		if (MenuEventListener != null) MenuEventListener.OnPrepareDeactivate();
		if (OnPrepareDeactivateAction != null) OnPrepareDeactivateAction();
	}

	/// <summary>
	/// The menu became the top of the topmost history and takes the player's input (and the
	/// back button).
	/// </summary>
	public virtual void OnGainFocus()
	{
		HasFocus = true;

		if (MenuEventListener != null) MenuEventListener.OnGainFocus();
	}

	public virtual void OnLoseFocus()
	{
		HasFocus = false;

		if (MenuEventListener != null) MenuEventListener.OnLoseFocus();
	}

	/// <summary>
	/// The menu left its history: Back can no longer return to it.
	/// </summary>
	public virtual void OnRemoveFromHistory()
	{
		if (MenuEventListener != null) MenuEventListener.OnRemoveFromHistory();
	}

	#endregion

	#region Animation

	/// <summary>
	/// Starts the animation; IsInAnimation stays true until it ends. A newer animation stops the
	/// running one. With skip, the menu goes straight to the animation's end state.
	/// </summary>
	public Coroutine DoAnimation(AnimationTypes animType, bool skip = false)
	{
		if (animationCoroutine != null)
		{
			StopCoroutine(animationCoroutine);
			animationCoroutine = null;
		}

		AnimationSerial += 1;
		IsInAnimation = true;

		// An inactive object cannot run coroutines: the animation then ends at once.
		if (!gameObject.activeInHierarchy)
		{
			EndAnimation();
			return null;
		}

		int serial = AnimationSerial;
		Coroutine coroutine = StartCoroutine(DoAnimationAndEnd_IE(animType, skip, serial));
		// An animation that ended within this call has already cleared IsInAnimation.
		if (IsInAnimation && AnimationSerial == serial)
		{
			animationCoroutine = coroutine;
		}
		return coroutine;
	}

	private IEnumerator DoAnimationAndEnd_IE(AnimationTypes animType, bool skip, int serial)
	{
		// Nested rather than started, so stopping this coroutine stops the animation with it.
		yield return DoAnimation_IE(animType, skip);

		if (AnimationSerial == serial)
		{
			animationCoroutine = null;
			EndAnimation();
		}
	}

	/// <summary>
	/// A menu deactivated, or being deactivated, while it animated is hidden once the animation
	/// is over.
	/// </summary>
	private void EndAnimation()
	{
		IsInAnimation = false;

		if (!IsMenuActive || IsDeactivating)
		{
			SetVisible(false);
		}
	}

	/// <summary>
	/// The animation itself. The plain menu has none: it appears and disappears at once.
	/// UIMenuTweener and UIMenuAnimator play their own.
	/// </summary>
	protected virtual IEnumerator DoAnimation_IE(AnimationTypes animType, bool skip)
	{
		yield break;
	}

	#endregion
}
