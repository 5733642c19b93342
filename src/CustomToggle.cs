using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// An on/off switch drawn with two objects: a tap flips it and raises OnValueChanged, while
/// setting IsOn from code only redraws it.
/// </summary>
public class CustomToggle : MonoBehaviour
{
	[Serializable]
	public class ToggleEvent : UnityEvent<bool> {}

	public Button Button;
	public GameObject OnObject;
	public GameObject OffObject;

	public ToggleEvent OnValueChanged = new ToggleEvent();

	bool isOn;

	/// <summary>
	/// Whether a tap switches it
	/// </summary>
	public bool Interactable
	{
		get { return Button == null || Button.interactable; }
		set
		{
			if (Button != null)
				Button.interactable = value;
		}
	}

	/// <summary>
	/// The state shown; setting it raises no event
	/// </summary>
	public bool IsOn
	{
		get { return isOn; }
		set
		{
			isOn = value;
			Refresh();
		}
	}

	void Awake()
	{
		if (Button != null)
			Button.onClick.AddListener(OnTap);
		Refresh();
	}

	/// <summary>
	/// Flips the state and reports it, when interactable
	/// </summary>
	public void OnTap()
	{
		if (!Interactable)
			return;

		IsOn = !isOn;
		OnValueChanged.Invoke(isOn);
	}

	void Refresh()
	{
		if (OnObject != null)
			OnObject.SetActive(isOn);
		if (OffObject != null)
			OffObject.SetActive(!isOn);
	}
}
