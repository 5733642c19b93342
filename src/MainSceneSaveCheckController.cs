/*
 * When SaveManager reports a valid save, asks yes or no whether to load it or clear it, and
 * returns a coroutine that ends when the dialog closes; otherwise returns null.
 */
using System.Collections;
using UnityEngine;

public class MainSceneSaveCheckController : MonoBehaviour
{
	public Coroutine DoSaveLoadingProcess()
	{
		if (SaveManager.GetInstance.HasValidSave())
		{
			return StartCoroutine(DoSaveLoadingProcess_IE());
		}
		else
		{
			return null;
		}
	}

	private IEnumerator DoSaveLoadingProcess_IE()
	{
		DialogManager.OpenDialog_YESNO(
			Localization.Get("Main_SaveData_SaveDataFound"),
			Load,
			Clear
		);

		while(MonoSingleton<DialogManager>.GetInstance.YESNOController.IsOpen)
		{
			yield return null;
		}
	}

	private void Load()
	{
		// Load
		SaveManager.GetInstance.DoLoadProcess();
	}

	private void Clear()
	{
		SaveManager.GetInstance.ClearSave();
	}
}
