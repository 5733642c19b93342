/*
 * Opens the new user menu, waits until a non-empty name is submitted and then closes it, leaving
 * the name in UserName. IsProcessing keeps a second run from starting; DoNewUserCreation returns
 * null while one is running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NewUserCreatorUIController : MonoBehaviour
{
	public UIMenu NewUserCreation;

	public Text NameText;

	public bool IsProcessing
	{
		get;
		private set;
	}

	public string UserName
	{
		get;
		private set;
	}

	public bool IsNameValid
	{
		get;
		private set;
	}

	public Coroutine DoNewUserCreation()
	{
		if (!IsProcessing)
		{
			return StartCoroutine(DoNewUserCreation_IE());
		}
		return null;
	}

	IEnumerator DoNewUserCreation_IE()
	{
		IsProcessing = true;

		UserName = string.Empty;
		IsNameValid = false;

		// Open menu
		MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(NewUserCreation);

		// Waiting for validation
		{
			IsNameValid = false;

			while (!IsNameValid)
			{
				yield return null;
			}

			// Close menu
			MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu();
		}


		IsProcessing = false;
	}

	public void OnTap_ValidateName()
	{
		// An empty name shows an error, and the menu stays open because IsNameValid stays false.
		if (string.IsNullOrEmpty(NameText.text))
		{
			DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_USERNAME_EMPTY"), null);
			return;
		}
		else
		{
			UserName = NameText.text;
			IsNameValid = true;
		}
	}
}
