/*
 * Tracks one API request at a time for a component. DoAPI starts a coroutine that pushes the call
 * to ApiManager, keeps the returned ID and waits until the result event for that ID clears
 * IsProcessingRequest. Results arrive only while the component is enabled, because OnEnable
 * subscribes to the event and OnDisable unsubscribes and resets the pending state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class APIMonoBehaviour : MonoBehaviour 
{
    public bool IsProcessingRequest { get; private set; }

    /// <summary>
    /// -1 marks no pending request, so after OnDisable a result carrying the old ID no longer
    /// matches.
    /// </summary>
    private int currRequestID = -1;

    /// <summary>
    /// This function is called when the object becomes enabled and active
    /// </summary>
    protected virtual void OnEnable()
    {
        MonoSingleton<ApiManager>.GetInstance.OnApiResultEvent += OnApiResult;
    }

    /// <summary>
    /// This function is called when the behaviour becomes disabled ()
    /// </summary>
    protected virtual void OnDisable()
    {
        if (ASingleton<ApiManager>.HasInstance())
        {
            MonoSingleton<ApiManager>.GetInstance.OnApiResultEvent -= OnApiResult;
        }
        IsProcessingRequest = false;
        currRequestID = -1;
    }

    protected Coroutine DoAPI (string APICall, Hashtable param) 
    {
        return DoAPI (APICall, param, false);
    }

    protected Coroutine DoAPI (string APICall, Hashtable param, bool useLoading)
    {
        // Only one request may be pending, so a second call returns null and its request is
        // dropped.
        if (!IsProcessingRequest)
            return StartCoroutine (DoAPI_IE (APICall, param, useLoading));

        return null;
    }

    private IEnumerator DoAPI_IE (string APICall, Hashtable param, bool useLoading)
    {
        IsProcessingRequest = true;
        if (useLoading)
        {
            DialogManager.OpenDialog_LoadingIcon ();
        }
        currRequestID = MonoSingleton<ApiManager>.GetInstance.PushAPI (APICall, param);

        // The loop ends when OnApiResult sees the matching ID or OnDisable clears the flag, and
        // only then is the loading icon closed.
        while (IsProcessingRequest)
        {
            yield return null;
        }

        if (useLoading)
        {
            DialogManager.CloseDialog_LoadingIcon ();
        }
    }

    private void OnApiResult (int requestID, ApiConstants.RequestErrors requestError, Hashtable data)
    {
        if (requestID == currRequestID)
        {
            // The flag is cleared before the overrides run, so a handler can start a follow-up
            // request from inside them.
            IsProcessingRequest = false;
            OnApiResult(requestError, data);

            if(requestError == ApiConstants.RequestErrors.OK)
                OnApiSuccess(data);
        }
    }

    protected virtual void OnApiSuccess(Hashtable data) {}
    protected virtual void OnApiResult(ApiConstants.RequestErrors requestError, Hashtable data){}

    protected void DoError_APISuccessWithParsingError()
    {
        Debug.LogError("ERROR PARSING SUCCESSFUL API RESPONSE");
        string errorString = Localization.Get ("ERROR_MSG_API_SUCCESS_RESPONSE_FORMAT_UNEXPECTED");
        DialogManager.OpenDialog_OK (errorString, ResetSceneController.ResetGame);
    }
}
