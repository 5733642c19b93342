/*
 * Queues API calls on a Unity singleton and sends them one at a time, then checks each response
 * before handing it back to callers. PushAPI gives each call a request ID, adds it to Tasks and
 * starts ProcessTasks_IE if no loop is running. That loop moves the head of the queue into
 * CurrentTask and waits on RequestApi_IE, which encodes the body, sends it with the session token,
 * and repeats when the player taps retry. A response with status 200 passes through decode,
 * timestamp, result-code and master-version checks in that order and ends in one OnApiResultEvent
 * call; a failed transfer opens a retry dialog instead. The static TimeStamp and
 * SinceStartTimeStamp pair the last server time with the local clock, so the time helpers can
 * estimate server time between responses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

public class ApiManager : MonoSingleton<ApiManager>
{
    public const string RESULT_KEY = "res";
    private	const string REQUEST_KEY = "eid";
    public const string MASTERDATA_VERSION_KEY = "ver";
    public const string MAINTENANCE_KEY = "maintenance";
    private const string MAINTENANCE_START_KEY = "opened_at";
    private const string MAINTENANCE_END_KEY = "closed_at";
    private const string MAINTENANCE_TYPE_KEY = "type";
    private const string MAINTENANCE_DISP_KEY = "term_disp_flg";
    private const string MAINTENANCE_ADMIN_KEY = "is_admin";
    private const string MAINTENANCE_MSG_KEY = "message";
    public const string TIMESTAMP_KEY = "ts";
    private const string EID_KEY = "eid";

    /// <summary>
    /// Each read uses up an ID, because the getter increments before returning. The first ID is 1.
    /// When 1999 is incremented to 2000 it wraps to 0, so IDs cycle through 0 to 1999.
    /// </summary>
    public static int NextRequestID
    {
        get
        {
            _requestID++;
            if (_requestID >= MaxRequestID) {
                _requestID = 0;
            }

            return _requestID;
        }
    }

    /// <summary>
    /// PushAPI checks this so that only one ProcessTasks_IE loop runs at a time.
    /// </summary>
    public bool IsRuning { get; private set; }
    public NetApiInfo CurrentTask { get; private set; }

    /// <summary>
    /// The arguments are the request ID, the error code and the decoded table. The table is null
    /// when the code is NO_JSON_DATA.
    /// </summary>
    public event Action<int, ApiConstants.RequestErrors, Hashtable> OnApiResultEvent;
    public int GetRemainTaskCount() { return Tasks.Count; }
    public int PushAPI(string url, Hashtable data)
    {
        NetApiInfo info = new NetApiInfo();
        info.URL = url;
        info.Data = data;
        info.RequestID = NextRequestID;
        // The task is added before the IsRuning check, so a loop that is already running picks it
        // up when it next tests Tasks.Count.
        Tasks.Add(info);
  
        if (!IsRuning) {
            StartCoroutine(ProcessTasks_IE());
        }
 		// Callers match this ID against the first argument of OnApiResultEvent.
 		return info.RequestID;
    }

    public void StopAllTasks()
    {
        Tasks.Clear();
        // ApiRequest starts its send coroutine on this instance, so this call also stops any send
        // in progress before OnDone can raise a callback.
        StopAllCoroutines();
        CancelInvoke();
        IsRuning = false;
        CurrentTask = null;
    }

    private IEnumerator ProcessTasks_IE()
    {
        IsRuning = true;
        // The count is tested again after every task, so calls pushed during a request still run,
        // in first-in first-out order.
        while (Tasks.Count > 0) {
            // CurrentTask stays set for the whole request, because DoResultEvent takes the request
            // ID from it.
            CurrentTask = Tasks[0];
            Tasks.RemoveAt(0);

            yield return DoTask_IE(CurrentTask);
        }

        IsRuning = false;
    }

    private IEnumerator DoTask_IE(NetApiInfo info)
    {       
        yield return StartCoroutine(RequestApi_IE(info));
        // This runs only after every retry pass has finished.
        CurrentTask = null; 
    }
    
    #region API RequestManager
    private List<NetApiInfo> Tasks = new List<NetApiInfo>();

    #region Public Method
    /// <summary>
    /// Adds the whole seconds elapsed since the last timestamp to that timestamp. Example: ts 1000
    /// received at realtime 50.0, now 62.7, gives (long)12.7 = 12, so the result is 1012.
    /// </summary>
    public static long GetCurrentServerTimeStamp()
    {
        return (long)(Time.realtimeSinceStartup - SinceStartTimeStamp) + TimeStamp;
    }

    public const string TimeFormat			= "yyyy-MM-dd HH:mm:ss";
    public const string DefaultTimeString	= "0000-00-00 00:00:00";
    /// <summary>
    /// Shared with OnTap_Retry, which sets it to true so the same NetApiInfo is sent again.
    /// </summary>
    private bool RequestApiRepeat = true;
    public IEnumerator RequestApi_IE(NetApiInfo info)
    {
        RequestApiRepeat = true;
        while (RequestApiRepeat) {
            // Each pass clears the flag, so the loop ends unless the retry button sets it again.
            RequestApiRepeat = false;
            WaitingForDialog = false;

            ApiRequest request = null;
            // The body is encoded again and a new ApiRequest is built on every pass, because the
            // previous HTTPRequest is disposed after it is sent.
            byte[] strContents = Encode(info.Data);
            request = new ApiRequest(info.URL, ApiRequest.RequestMethod.Method_Post, info.RequestID, strContents, GetCookieString());
            // The callbacks run inside this coroutine, so OnFail has already set WaitingForDialog
            // by the time the check below runs.
            yield return request.Send(OnSuccess, OnFail);

            while (WaitingForDialog) {
                yield return null;
            }
        }
    }
    #endregion

    #region Response Managements
    /// <summary>
    /// Any status other than 200 goes to the retry dialog. After that point each path raises
    /// exactly one result event.
    /// </summary>
    private void OnSuccess(ApiRequest finishedRequest, int reqID)
    {
        bool isResult = CheckStatus(finishedRequest);
        if (!isResult) {
            OnFail(finishedRequest);
            return;
        }

        Hashtable dataTable = Decode(finishedRequest);
        if (dataTable == null) {
            /* No Result data.*/
            DoResultEvent(ApiConstants.RequestErrors.NO_JSON_DATA, dataTable);
            return ;
        }

        bool isValidTime = false;
        // The timestamp is updated before the result code is checked, so error responses that
        // carry ts still refresh the server clock.
        isValidTime = UpdateTimeStamp(dataTable);
        if (!isValidTime) {
            DoResultEvent(ApiConstants.RequestErrors.NO_TIME_DATA, dataTable);
            return ;
        }

        // When the res key is missing, CheckResult returns -1, and this value is passed on cast to
        // RequestErrors as it is.
        int resultCode = CheckResult(dataTable);
        if (resultCode != (int)ApiConstants.RequestErrors.NO_ERROR) {
            if (ApiConstants.ErrorToLogs.Contains((ApiConstants.RequestErrors)resultCode) ) {
                Debug.LogError(string.Format("ERROR CODE : {0} in request : {1} --- response : {2}", resultCode, finishedRequest.URL, finishedRequest.Text));
            }

            DoResultEvent((ApiConstants.RequestErrors)resultCode, dataTable);
            return ;
        }

        // The lookup uses the relative URL given to PushAPI. The version is checked only for
        // responses whose result code is NO_ERROR.
        if (!ApiConstants.IgnoreMasterDataUpdateURLs.Contains(finishedRequest.URL) ) {
            isResult = CheckMasterVersion(dataTable);
            if (!isResult) {
                DoResultEvent(ApiConstants.RequestErrors.MASTER_DATA_VERSION, dataTable);
                return ;
            }
        }
        
        DoResultEvent(ApiConstants.RequestErrors.NO_ERROR, dataTable);
    }
    
    /// <summary>
    /// The flag is set before the dialog opens, so RequestApi_IE holds the queue until a button is
    /// tapped. Yes resends the same task and No resets the game.
    /// </summary>
    private void OnFail(ApiRequest finishedRequest)
    {
        string message = Localization.Get("ERROR_MSG_REQUEST_FAILED");
        WaitingForDialog = true;
        DialogManager.OpenDialog_YESNO(
			string.Empty
			,  message
            , Localization.Get("ERROR_MSG_RETRY_BUTTON_YES")
            , Localization.Get("ERROR_MSG_RETRY_BUTTON_NO")
            , OnTap_Retry
            , OnTap_Cancel
            , true
		);
    }

    private void DoResultEvent(ApiConstants.RequestErrors errorCode, Hashtable dataTable)
    {
        if(OnApiResultEvent != null)
        {
            // The ID comes from the task being processed, not from the response body.
            OnApiResultEvent(CurrentTask.RequestID, errorCode, dataTable);
        }
    }

    private bool WaitingForDialog;
    private void OnTap_Retry()
    {
        WaitingForDialog = false;
        RequestApiRepeat = true;
    }
    /// <summary>
    /// Leaves RequestApiRepeat false, so RequestApi_IE ends and the queue moves on to the next
    /// task.
    /// </summary>
    private void OnTap_Cancel()
    {
        WaitingForDialog = false;
        ResetSceneController.ResetGame();
    }
    #endregion

    // Get Cookie String
    public string GetCookieString()
    {
        // The token is sent only for a logged-in account. An empty string makes ApiRequest leave
        // out the session header.
        if (!WebModelData.GetInstance.UserAccount.IsLoggedIn)
            return string.Empty;

        return WebModelData.GetInstance.UserAccount.session;
    }

    #region Result Managements
    /// <summary>
    /// Only exactly 200 counts as success; any other code, 2xx included, takes the retry path.
    /// </summary>
    private static bool CheckStatus(ApiRequest request)
    {
        long status = request.ResponseCode;
        if (status == 200) {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// UseMsgPack picks the wire format and must match Decode. The MsgPack branch needs a Hashtable
    /// body because of the cast.
    /// </summary>
    private static byte[] Encode(object contents)
    {
        if(ApiConstants.UseMsgPack)
        {
			var memoryStream = new System.IO.MemoryStream();
            GameDevWare.Serialization.MsgPack.Serialize((Hashtable)contents, memoryStream);
            return memoryStream.ToArray();
        }
        else
        {
            string str = HTTP.JsonSerializer.Encode(contents);
            return Encoding.UTF8.GetBytes(str);
        }
    }

    /// <summary>
    /// MsgPack reads the raw response bytes, while JSON reads the decoded response text.
    /// </summary>
    private static Hashtable Decode(ApiRequest request)
    {
        if (ApiConstants.UseMsgPack) {
            var memoryStream = new System.IO.MemoryStream(request.Data);
            return GameDevWare.Serialization.MsgPack.Deserialize<Hashtable>(memoryStream);
        } else {
            string str = request.Text;
            return HTTP.JsonSerializer.Decode<Hashtable>(str);
        }
    }
    
    /// <summary>
    /// Tries a plain parse first, then removes every non-digit character and parses again. The loop
    /// runs backwards so that removing a character does not shift the ones not yet visited.
    /// Example: "1.2.3" becomes "123" and returns 123. "-5" parses directly to -5. Empty input, or
    /// digits too large for an int, return 0.
    /// </summary>
    private static int VersionStringToInt(string str)
    {
        if (string.IsNullOrEmpty(str) ) {
            return 0;
        }

        int version = 0;
        if (int.TryParse(str, out version) ) {
            return version;
        }

        int length = str.Length;
        for (int i = length - 1; i >= 0; i--)
        {
            if ( !char.IsDigit(str[i]) ) {
                str = str.Remove(i, 1);
            }
        }

        if (string.IsNullOrEmpty(str) ) {
            return 0;
        }

        if (int.TryParse(str, out version)) {
            return version;
        }

        return 0;
    }

    private static bool CheckRequestID(Hashtable result, int reqID)
    {
        if (!result.ContainsKey(REQUEST_KEY) ) {
            Debug.LogError("No REQUEST key in data.");
            return false;
        }

        // The cast unboxes, so the stored eid must be a boxed int.
        return ((int)result[REQUEST_KEY] == reqID);
    }

    private static int CheckResult(Hashtable result)
    {
        if (!result.ContainsKey(RESULT_KEY) ) {
            Debug.LogError("No RESULT key in data.");
            return -1;
        }
        // The decoders may store integers as long. The nullable probe picks which unboxing path to
        // use; any other type must be a boxed int.
        if ((result[RESULT_KEY] as long?) != null)
        {
            return (int)(long)result[RESULT_KEY];
        }
        else
        {
            return (int)result[RESULT_KEY];
        }
    }

    /// <summary>
    /// With no maintenance key, the stored maintenance info is reset. Otherwise the info is marked
    /// as in maintenance and loaded, and the method returns true except for admin accounts.
    /// </summary>
    private static bool CheckMaintenance(Hashtable result)
    {
        if (!result.ContainsKey(MAINTENANCE_KEY) ) {
            WebModelData.GetInstance.CurrentMaintenanceInfo.Reset();
            return false;
        }

        MonoSingleton<WebModelData>.GetInstance.CurrentMaintenanceInfo.IsInMaintenance = true;
        Hashtable maintenanceData = (Hashtable)result[MAINTENANCE_KEY];
        WebModelData.GetInstance.CurrentMaintenanceInfo.LoadData(maintenanceData);

        if (WebModelData.GetInstance.CurrentMaintenanceInfo.isAdmin) {
            return false;  // 관리자는 메인터넌스 무시.
        }

        return true;
    }

    /// <summary>
    /// A missing ver key fails the check. Otherwise the server version is stored first, whatever
    /// the outcome.
    /// </summary>
    private static bool CheckMasterVersion(Hashtable result)
    {
        if (!result.ContainsKey(MASTERDATA_VERSION_KEY) ) {
            Debug.LogError("No master data version in response.");
            return false;
        }

        int version = 0;
        if((result[MASTERDATA_VERSION_KEY] as long?) != null)
            version = (int)(long)result[MASTERDATA_VERSION_KEY];
        else
            version = (int)result[MASTERDATA_VERSION_KEY];
        WebModelData.GetInstance.CurrentVersionInfo.MasterDataVersion = version;


        // Version 체크하기
        if (WebModelData.GetInstance.MasterData.IsLoaded && version != WebModelData.GetInstance.MasterData.MasterVersion) {
            if (WebModelData.GetInstance.UserAccount.IsLoggedIn && !SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
                return true; // 튜토리얼 중일때에는 그냥 진행...

            return false;
        }

        return true;
    }

    /// <summary>
    /// Accepts any ts value whose ToString parses as a long, and records the local realtime at the
    /// same moment.
    /// </summary>
    private static bool UpdateTimeStamp(Hashtable result)
    {
        if (result == null ) {
            return false;
        }

        if (!result.ContainsKey(TIMESTAMP_KEY) ) {
            return false;
        }
        
        long ts = 0;
        if (!long.TryParse(result[TIMESTAMP_KEY].ToString(), out ts) ) {
            return false;
        }

        SinceStartTimeStamp = Time.realtimeSinceStartup;
        TimeStamp = ts;
        
        return true;
    }
    #endregion

    #region Time Utility
    /// <summary>
    /// Adds 9 hours to the UTC epoch result but keeps DateTimeKind.Utc. Example: a timestamp of 0
    /// gives 1970-01-01 09:00.
    /// </summary>
    public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        DateTime dt   = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        DateTime date = dt.AddSeconds(unixTimeStamp);
        DateTime dateToReturn = date.AddHours(9);
        return dateToReturn;
    }

    private const int HourOffsetFromUTCToLocal = 9;
    public static DateTime GetCurrentServerTime()
    {
        // Keeps fractional seconds, unlike GetCurrentServerTimeStamp.
        double timestamp = Time.realtimeSinceStartup - SinceStartTimeStamp + TimeStamp;
        return UnixTimeStampToDateTime(timestamp);
    }

    public static DateTime GetCurrentServerTimeInLocalTimezone()
    {
        DateTime date = GetCurrentServerTime();
        date.AddHours(HourOffsetFromUTCToLocal);
        return date;
    }

    public static string GetCurrentServerTimeString()
    {
        return GetCurrentServerTime().ToString(TimeFormat);
    }

    /// <summary>
    /// DefaultTimeString is not a valid DateTime, so it maps to MinValue. Any other string must
    /// match TimeFormat exactly, or ParseExact throws FormatException.
    /// </summary>
    public static DateTime GetDatetimeFromString(string dateTime)
    {
        if (dateTime == DefaultTimeString) {
            return DateTime.MinValue;
        }

        DateTime date = DateTime.ParseExact(dateTime, TimeFormat, CultureInfo.InvariantCulture);
        return date;
    }
    #endregion

    #region Fields
    private const int MaxRequestID = 2000;

    /// <summary>
    /// The last server Unix time in seconds; SinceStartTimeStamp is the realtimeSinceStartup value
    /// at which it arrived.
    /// </summary>
    private static long TimeStamp;
    private static float SinceStartTimeStamp;
    private static int _requestID;
    #endregion
    #endregion
}
