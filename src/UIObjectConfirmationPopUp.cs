/*
 * Open records the object, sets IsOpen, shows the tweener's object and plays it forward, then
 * fills Details with the card or gadget. Close clears both, resets the tweener and hides its
 * object. A confirm reads the object, closes the pop-up, and only then raises OnConfirm.
 */
using Models;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pop-up that shows a card's or a gadget's details before it is chosen (combine or evolution
/// base, deck slot); ConfirmButton raises OnConfirm with the shown object.
/// </summary>
public class UIObjectConfirmationPopUp : MonoBehaviour
{
	public UITweener VisibilityTweener;
	public UIObjectDetails Details;
	public Button ConfirmButton;

	public ObjectConfirmationEvent OnConfirm = new ObjectConfirmationEvent();

	public AEntityData_Leveled CurrentObject { get; private set; }

	public bool IsOpen { get; private set; }

	void Awake()
	{
		if (ConfirmButton != null)
		{
			ConfirmButton.onClick.AddListener(OnTap_Confirm);
		}
	}

	public void Open(UserCard userCard)
	{
		open(userCard);
		if (Details != null)
		{
			Details.Initialize(userCard);
		}
	}

	public void Open(UserGadget userGadget)
	{
		open(userGadget);
		if (Details != null)
		{
			Details.Initialize(userGadget);
		}
	}

	private void open(AEntityData_Leveled model)
	{
		CurrentObject = model;
		IsOpen = true;
		VisibilityTweener.gameObject.SetActive(true);
		VisibilityTweener.PlayForward();
	}

	public void OnTap_Confirm()
	{
		// Ignores a tap after Close or before any Open, so OnConfirm never receives null.
		if (!IsOpen || CurrentObject == null)
		{
			return;
		}
		// Kept here because Close sets CurrentObject to null; listeners still receive the object
		// even though the pop-up is already closed.
		AEntityData_Leveled model = CurrentObject;
		Close();
		if (OnConfirm != null)
		{
			OnConfirm.Invoke(model);
		}
	}

	public void OnTap_Close()
	{
		Close();
	}

	public void Close()
	{
		IsOpen = false;
		CurrentObject = null;
		VisibilityTweener.ResetToBeginning();
		VisibilityTweener.gameObject.SetActive(false);
	}
}
