/*
 * Logs in an already-created account. DoLogin posts the stored id, password and ad id to
 * "user/login", then waits until the account reports it is logged in. On a response with no
 * request error, OnApiResult loads the user info and login info from the data. If either load
 * throws, an error dialog resets the game. With no created account, DoLogin logs an error and
 * returns null.
 */
using System.Collections;
using UnityEngine;

public class LoginController : APIMonoBehaviour
{
    public bool FailedToLogIn { get; private set; }

	public Coroutine DoLogin()
	{
        if (!MonoSingleton<WebModelData>.GetInstance.UserAccount.IsCreated)
        {
            Debug.LogError("Can't login with current credidentials. Create a user before ?");
            return null;
        }
		return StartCoroutine( DoLogin_IE() );
	}

    IEnumerator DoLogin_IE()
    {
        FailedToLogIn = false;
        SendLogin();
        // The coroutine finishes only once the account's IsLoggedIn turns true, which happens
        // through the login info set in OnApiResult.
        while (!MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn)
        {
            yield return null;
        }
        
        while (FailedToLogIn)
        {
            yield return null;
        }
    }

    void SendLogin()
    {
        Hashtable postData = new Hashtable();
        postData.Add("id", MonoSingleton<WebModelData>.GetInstance.UserAccount.auth_id);
        postData.Add("pass", MonoSingleton<WebModelData>.GetInstance.UserAccount.password);
        postData.Add("ad_id", AdIDManager.AdID);
        DoAPI("user/login", postData);
    }

	protected override void OnApiResult(ApiConstants.RequestErrors requestError, Hashtable data)
	{
        // The base handler runs first, then the data is applied only when the request had no
        // error.
        base.OnApiResult(requestError, data);

        if ( requestError == ApiConstants.RequestErrors.None)
        {
            try
            {
                MonoSingleton<WebModelData>.GetInstance.UserInfos.LoadData(data);
                MonoSingleton<WebModelData>.GetInstance.UserAccount.SetLoginInfo(data);
            }
            catch (System.Exception ex)
            {
                // Only the stack trace is logged; the dialog's callback resets the game rather
                // than retrying.
                Debug.LogError(ex.StackTrace);
                
                string message = Localization.Get("ERROR_USER_LOGIN_FAILURE");
                DialogManager.OpenDialog_OK(message, ResetSceneController.ResetGame);
            }
        }
	}
}
