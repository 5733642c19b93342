/*
 * Fetches the init JSON, picks the entry whose key pattern matches version "1.0.0", and loads it
 * into the game config, setting flags for a finished check and for maintenance. DoVersionCheck
 * resets the flags and the config before the request, and results arrive through the OnSuccess and
 * OnError overrides. No data leads to an init-failed dialog that resets the game, no valid match
 * leads to a dialog that opens the store page, and a request error shows its message and then
 * resets the game.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class VersionCheckController : JSONMonoBehaviour
{
	public bool IsVersionChecked
	{
		get;private set;
	}

    public bool IsInMaintenance
    {
        get;private set;
    }

	public Coroutine DoVersionCheck(bool useLoading)
	{
		// Callers polling these flags see false until a valid result arrives.
		IsVersionChecked = false;
        IsInMaintenance = false;

		return StartCoroutine(DoVersionCheck_IE(useLoading));
	}

	IEnumerator DoVersionCheck_IE(bool useLoading)
	{
		// Reset config
		GameConfig.ResetConfig();

		// Request
		yield return DoProcess("https://init.game-api.example/android.init.json", useLoading);
	}

    private void SetVersionData(Models.VersionModel newVersionModel)
    {
        // Set config
        if (newVersionModel.IsValid())
        {
            GameConfig.SetConfig(newVersionModel);
            IsVersionChecked = true;
            // Maintenance is taken from the loaded model, so it stays false when the model is
            // invalid.
            IsInMaintenance = newVersionModel.maintenance;
        }
    }

	protected override void OnSuccess(Hashtable data)
	{
		base.OnSuccess(data);

		if (data != null)
        {
            Models.VersionModel newVersionModel = new Models.VersionModel();

            // Compatible the JSON file that has the various versions

            foreach (string ver in data.Keys ) {
                // Each X or x stands for a group of digits, so the key "1.0.X" becomes
                // "1.0.([0-9]+)" and matches "1.0.0"; the first matching key in the Hashtable's
                // enumeration order is used.
                string key = ver.Replace("X", "([0-9]+)");
                key = key.Replace("x", "([0-9]+)");

                bool isMatch = Regex.IsMatch("1.0.0", key);
                if (isMatch)
                {
                    // data is hashtable_hashtable. same as the data before this version.
                    Hashtable newData = (Hashtable)data[ver];
                    newVersionModel.LoadData(newData);
                    break;
                }
            }

            // Without a match the model stays empty and fails IsValid, which leads to the
            // invalid-version dialog.
            if ( newVersionModel.IsValid() ) {
                SetVersionData( newVersionModel );
            } else {
                Debug.LogError("Version model is NOT valid for version : 1.0.0");
                OnVersionInvalid();
            }
		}
		else
		{
			OnVersionCheckFailed();
		}
	}
    
    protected override void OnError(string requestError)
	{
		DialogManager.OpenDialog_OK(
			requestError,
			ResetSceneController.ResetGame
		);
	}

	private void OnVersionCheckFailed()
	{
		Debug.LogError("Error setting game config");
		string errorMessageTerm = Localization.Get("ERROR_MSG_INIT_FAILED");

		DialogManager.OpenDialog_OK(
			errorMessageTerm,
			ResetSceneController.ResetGame
		);
	}

    private void OnVersionInvalid()
    {
        Debug.LogError("No version matching in the JSON file : 1.0.0");
        string errorMessageTerm = string.Empty;
        errorMessageTerm = "ERROR_MSG_VERSION_CHECK_FAILED_ANDROID";
        
		DialogManager.OpenDialog_OK(
			Localization.Get(errorMessageTerm),
			onConfirm_VersionInvalid
		);
    }

    private void onConfirm_VersionInvalid(){
            // Confirming the dialog opens the store page held in GameConfig.AppMarketURL.
            Application.OpenURL(GameConfig.AppMarketURL);
    }
}
