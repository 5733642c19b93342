/*
 * Exposes the base request flow to outside callers: LaunchRequest starts a request through DoAPI,
 * and each result matching this component's request is passed on to subscribers of
 * OnReceivedApiResult.
 */
using System;
using System.Collections;
using UnityEngine;

public class APIGenericController : APIMonoBehaviour
{
    public event Action<ApiConstants.RequestErrors, Hashtable> OnReceivedApiResult;

    public Coroutine LaunchRequest(string apiURL, Hashtable data, bool useLoading)
    {
        // Returns null and sends nothing while an earlier request from this component is still
        // pending.
        return DoAPI(apiURL, data, useLoading);
    }

    public Coroutine LaunchRequest(string apiURL, Hashtable data)
    {
        return LaunchRequest(apiURL, data, true); //default use loading icon
    }

    protected override void OnApiResult (ApiConstants.RequestErrors requestError, Hashtable data)
    {
        base.OnApiResult (requestError, data);

        if (OnReceivedApiResult != null)
        {
            OnReceivedApiResult.Invoke (requestError, data);
        }
    }
}
