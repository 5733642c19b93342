/*
 * Wraps a single BestHTTP request for ApiManager. The constructor sets the method, identifying
 * headers, an optional session header and the body. Send stores the callbacks and runs Send_IE on
 * the ApiManager singleton, which waits for the request to finish. OnDone then calls the fail
 * callback unless the state is Finished, and otherwise calls the success callback with the request
 * ID. The request is disposed only after the callbacks have read Data, Text and ResponseCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BestHTTP;

public class ApiRequest
{
    #region Parameter Define
    private int _requestID;
    private float _requestStartTime;

    private HTTPRequest _request;
    #endregion
    
    #region Event Functions
    private Action<ApiRequest, int> onRequestSuccess;
    private Action<ApiRequest> onRequestFail;
    #endregion
    
    #region Constructor
    /// <summary>
    /// The uri is appended to GameConfig.ApiURL, which is empty until SetConfig runs, and a
    /// relative uri then makes the Uri constructor throw. Post, Put and Delete are sent as
    /// such; anything else is sent as GET.
    /// </summary>
    public ApiRequest(string uri, RequestMethod method, int requestID, byte[] contents = null, string session = null)
    {
        _requestID = requestID;
        URL = uri;

        Uri api_uri = new Uri(GameConfig.ApiURL + uri);
        if (method == RequestMethod.Method_Post) {
            _request = new HTTPRequest(api_uri, HTTPMethods.Post);
        } else if (method == RequestMethod.Method_Put) {
            _request = new HTTPRequest(api_uri, HTTPMethods.Put);
        } else if (method == RequestMethod.Method_Delete) {
            _request = new HTTPRequest(api_uri, HTTPMethods.Delete);
        } else {
            _request = new HTTPRequest(api_uri, HTTPMethods.Get);
        }

        // The agent header combines device type, operating system and device model; the version
        // header is fixed.
        string user_agent = string.Format(userAgentFormat, SystemInfo.deviceType, SystemInfo.operatingSystem, SystemInfo.deviceModel);
        _request.AddHeader(HeaderAgentkey, user_agent);
        _request.AddHeader(HeaderVersionKey, "1.0.0");
        
        if (!string.IsNullOrEmpty(session))
        {
            _request.AddHeader(HeaderSessionIDKey, session);
        }

        // A null body sends a request with no payload.
        _request.RawData = contents;
    }

    public string URL { get; private set; }
    #endregion
    
    #region Send Functions
    public Coroutine Send()
    {
        return Send(null, null);
    }

    /// <summary>
    /// New callbacks replace any earlier ones. The returned Coroutine lets callers yield until
    /// OnDone and Dispose have both run.
    /// </summary>
    public Coroutine Send(Action<ApiRequest, int> onSuccess, Action<ApiRequest> onFail)
    {
        onRequestSuccess = onSuccess;
        onRequestFail = onFail;
        _requestStartTime = Time.realtimeSinceStartup;
        
        return MonoSingleton<ApiManager>.GetInstance.StartCoroutine(Send_IE());
    }
    
    private IEnumerator Send_IE()
    {       
        _request.Send();

        // Yields the HTTPRequest itself as an enumerator, which waits until the request completes.
        yield return MonoSingleton<ApiManager>.GetInstance.StartCoroutine(_request);
        
        OnDone(_request);
        _request.Dispose();
    }
    #endregion
    
    #region Response Functions
    /// <summary>
    /// Finished means a response arrived, whatever its status code. Errors, aborts and timeouts
    /// take the fail path. Status codes are filtered by the success handler.
    /// </summary>
    private void OnDone(HTTPRequest finishedRequest)
    {
        if (finishedRequest.State != HTTPRequestStates.Finished) {
            string errorMessage = finishedRequest.Exception != null ? finishedRequest.Exception.Message : finishedRequest.State.ToString();
            Debug.LogError("Request error : " + errorMessage);
            if (onRequestFail != null) {
                onRequestFail(this);
            }
            return ;
        }
        
        if (onRequestSuccess != null) {
            onRequestSuccess(this, _requestID);
        }
    }
    #endregion
    
    #region Utility Functions

    public enum RequestMethod
    {
        Method_Get = 0,
        Method_Post,
        Method_Put,
        Method_Delete,
    }
    private static readonly Dictionary<RequestMethod, string> MethodNameForMethods = new Dictionary<RequestMethod, string>()
    {
        {RequestMethod.Method_Get,      "GET"       },
        {RequestMethod.Method_Put,      "PUT"       },
        {RequestMethod.Method_Delete,   "DELETE"    },
        {RequestMethod.Method_Post,     "POST"      }
    };

    /// <summary>
    /// When the method is missing, TryGetValue leaves methodName null, so null is returned after
    /// the error is logged.
    /// </summary>
    private static string GetMethodName(RequestMethod method)
    {
        string methodName = string.Empty;
        bool isResult     = MethodNameForMethods.TryGetValue(method, out methodName);
        
        if (!isResult) {
            Debug.LogError("No correct method name found for " + method.ToString());
        }
        
        return methodName;
    }
    #endregion

    #region API Accessors
    public byte[] Data
    {
        get
        {
			// Valid only after a response has arrived; the callbacks in OnDone read it before
			// Dispose.
			return _request.Response.Data;
        }
    }

    private string _text;
    public string  Text
    {
        get
        {
            // The text is cached after the first read. An empty result is not cached, so it is
            // checked again on the next call.
            if(_text != null)
                return _text;

            if (Data == null) {
                return string.Empty;
            }
            
            _text = _request.Response.DataAsText;        
            return _text;
        }
    }

    public long    ResponseCode
    {
        get
        {
            return _request.Response.StatusCode;
        }
    }
    #endregion
    #region Defines
    /// <summary>
    /// Header Key
    /// </summary>
    private const string HeaderSessionIDKey = "SessionID";
    private const string HeaderAgentkey = "Agent";
    private const string HeaderVersionKey = "Ver";

    private const string userAgentFormat = "Marble({0},{1}, {2})";

    private const string methodName_POST = "POST";
    #endregion

}
