using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The tutorial overlay: shows tutorial dialogs one by one, each until a tap; points at what must
/// be tapped next and passes the tap on to it; shows the gesture helper in battle. While a dialog
/// shows or a tap is awaited, its input block covers the screen, so that taps reach the tutorial
/// only (the battle's input leaves out touches over UI). Must be scene-placed, as SimpleSingleton
/// only finds.
/// </summary>
public class TutorialUIController : SimpleSingleton<TutorialUIController>
{
	#region fields

	public GameObject InputBlock;

	public GameObject DialogFrame;
	public Text DialogText;
	/// <summary>
	/// The places of the frame, by TutorialDialog.FrameAnchors.
	/// </summary>
	public Transform FrameAnchor_Center;
	public Transform FrameAnchor_Top;

	public GameObject Navigator;
	/// <summary>
	/// The places of the navigator, by TutorialDialog.NaviAnchors.
	/// </summary>
	public Transform NaviAnchor_Left;
	public Transform NaviAnchor_Right;

	/// <summary>
	/// The hand that points at the tap target.
	/// </summary>
	public GameObject TapCursor;

	public GameObject InputHelper;
	public Text InputHelperText;
	public Animator InputHelperAnimator;

	#endregion

	#region properties

	public bool IsActive { get; private set; }

	/// <summary>
	/// True while DoExplanation runs through its dialogs.
	/// </summary>
	public bool IsInExplanation { get; private set; }

	/// <summary>
	/// The dialog shown, null when none is.
	/// </summary>
	public TutorialDialog CurrentDialog { get; private set; }

	/// <summary>
	/// What DoWaitForTap waits to be tapped, null when it waits for nothing.
	/// </summary>
	public Transform TapTarget { get; private set; }

	#endregion

	#region message

	protected override void Awake()
	{
		base.Awake();
		InputBlock.SetActive(false);
		DialogFrame.SetActive(false);
		Navigator.SetActive(false);
		TapCursor.SetActive(false);
		InputHelper.SetActive(false);
	}

	#endregion

	#region method

	public void Activate()
	{
		IsActive = true;
	}

	/// <summary>
	/// Hides the whole overlay.
	/// </summary>
	public void Deactivate()
	{
		IsActive = false;
		HideDialog();
		HideInputHelper();
		TapCursor.SetActive(false);
		InputBlock.SetActive(false);
	}

	/// <summary>
	/// Shows the dialogs one after the other, each until a tap. Yield it to wait for the last tap.
	/// </summary>
	public Coroutine DoExplanation(List<TutorialDialog> dialogs)
	{
		return StartCoroutine(Explanation_IE(dialogs));
	}

	IEnumerator Explanation_IE(List<TutorialDialog> dialogs)
	{
		IsInExplanation = true;
		foreach (TutorialDialog dialog in dialogs)
		{
			DisplayDialog(dialog);
			yield return StartCoroutine(WaitForTap_IE());
		}
		HideDialog();
		IsInExplanation = false;
	}

	/// <summary>
	/// Shows the dialog's localized text in the frame, at its anchors; it stays until HideDialog.
	/// </summary>
	public void DisplayDialog(TutorialDialog dialog)
	{
		CurrentDialog = dialog;
		DialogText.text = Localization.Get(dialog.ContentKey);
		DialogFrame.transform.SetParent(dialog.FrameAnchor == TutorialDialog.FrameAnchors.Top ? FrameAnchor_Top : FrameAnchor_Center, false);
		Navigator.transform.SetParent(dialog.NaviAnchor == TutorialDialog.NaviAnchors.Right ? NaviAnchor_Right : NaviAnchor_Left, false);
		DialogFrame.SetActive(true);
		Navigator.SetActive(true);
		InputBlock.SetActive(true);
	}

	public void HideDialog()
	{
		CurrentDialog = null;
		DialogFrame.SetActive(false);
		Navigator.SetActive(false);
		InputBlock.SetActive(false);
	}

	/// <summary>
	/// Points at the target until a tap, then passes the tap on to it as a click. Yield it to wait
	/// for the tap.
	/// </summary>
	public Coroutine DoWaitForTap(Transform target)
	{
		return StartCoroutine(WaitForTargetTap_IE(target));
	}

	IEnumerator WaitForTargetTap_IE(Transform target)
	{
		TapTarget = target;
		TapCursor.transform.position = target.position;
		TapCursor.SetActive(true);
		InputBlock.SetActive(true);
		yield return StartCoroutine(WaitForTap_IE());
		TapCursor.SetActive(false);
		InputBlock.SetActive(CurrentDialog != null);
		TapTarget = null;

		PointerEventData eventData = new PointerEventData(EventSystem.current);
		eventData.position = Input.mousePosition;
		ExecuteEvents.Execute(target.gameObject, eventData, ExecuteEvents.pointerClickHandler);
	}

	/// <summary>
	/// Ends on the next tap from the next frame on, so that the tap which ended a previous wait
	/// does not end this one too.
	/// </summary>
	IEnumerator WaitForTap_IE()
	{
		do
		{
			yield return null;
		}
		while (!Input.GetMouseButtonDown(0));
	}

	/// <summary>
	/// Shows the gesture helper: its text and the animation state that mimes the gesture.
	/// </summary>
	public void DisplayInputHelper(string text, string animation)
	{
		InputHelperText.text = text;
		// Callers show it again every frame: the animation starts only when it appears.
		if (!InputHelper.activeSelf)
		{
			InputHelper.SetActive(true);
			InputHelperAnimator.Play(animation);
		}
	}

	public void HideInputHelper()
	{
		InputHelper.SetActive(false);
	}

	#endregion
}
