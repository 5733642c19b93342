/*
 * Creates a new account. It shows the agreement dialog, and if the player does not accept, it
 * resets the game and sets Cancelled. Otherwise it waits for the ad id, posts the localized
 * default name, device id and ad id to "user/create", and waits until the response marks the
 * account as created. IsCreatingUser stops a second run from starting while one is in progress.
 */
using System.Collections;
using UnityEngine;

public class NewUserCreatorController : APIMonoBehaviour
{
    public bool IsCreatingUser { get; private set; }
    public bool Cancelled { get; private set; }

    public NewUserCreatorUIController newUserCreatorUIController;

	public Coroutine DoNewUserCreate()
	{
        if (!IsCreatingUser)
        {
            return StartCoroutine( DoNewUserCreate_IE() );
        }
        // A second call during creation logs an error and returns null.
        Debug.LogError("Already in creating user process.");
		return null;
	}

    IEnumerator DoNewUserCreate_IE()
    {
        IsCreatingUser = true;
        // Cancelled is cleared on each run, so callers read only this run's result.
        Cancelled = false;

        DialogManager.OpenDialog_Agreement();
        while (MonoSingleton<DialogManager>.GetInstance.AgreementController.IsOpen)
        {
            yield return null;
        }
        // Any result other than YES counts as refusal.
        if (MonoSingleton<DialogManager>.GetInstance.AgreementController.LastResult != DialogYESNOController.Results.YES)
        {
            ResetSceneController.ResetGame();
            Cancelled = true;
            yield break;
        }
        yield return StartCoroutine( AdIDManager.WaitForAdID_IE() );

        string userName = Localization.Get("DEFAULT_ACCOUNT_NAME");
        // Cleared before the request so that a true from an earlier run cannot end the wait below.
        isUserCreated = false;
        doNewUserRequest(userName);
        // If the device id check fails or the response does not create the account, this loop
        // keeps waiting. The device id path opens a dialog whose action resets the game.
        while (!isUserCreated)
        {
            yield return null;
        }
        IsCreatingUser = false;
    }
    
    bool isUserCreated = false;
    void doNewUserRequest(string userName) {

        string uuid = DeviceIDManager.GetDeviceID();
        // A null or empty device id stops before any request is sent.
        if (string.IsNullOrEmpty(uuid))
        {
            Debug.LogError("Invalid UUID : " + uuid);
            
            string message = Localization.Get("ERROR_MSG_INVALID_UUID");
            DialogManager.OpenDialog_OK(message, ResetSceneController.ResetGame);
            return;
        }

        Hashtable postData = new Hashtable();
        postData.Add("name", userName);
        postData.Add("uuid", uuid);
        postData.Add("ad_id", AdIDManager.AdID);
        DoAPI("user/create", postData);
    }

	protected override void OnApiResult(ApiConstants.RequestErrors requestError, Hashtable data)
	{
        base.OnApiResult(requestError, data);

        if ( requestError == ApiConstants.RequestErrors.None)
        {
            MonoSingleton<WebModelData>.GetInstance.UserAccount.SetNewUserInfo(data);
            // The flag is read back from the account after applying the response, rather than
            // assumed from the absence of an error.
            isUserCreated = MonoSingleton<WebModelData>.GetInstance.UserAccount.IsCreated;
            if ( !isUserCreated )
            {
                Debug.LogError("Error creating user");
            }
        }
    }
}
