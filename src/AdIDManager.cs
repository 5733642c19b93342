/*
 * Fetches the advertising identifier once at Start and keeps it in a static field. WaitForAdID_IE
 * lets other coroutines wait until the callback has run or the request was refused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdIDManager : SimpleSingleton<AdIDManager>
{
    private static string _adID = string.Empty;

    public static string AdID { get { return _adID; } }

    private void Start()
    {
        IsProcessFinished = false;
    	bool result = Application.RequestAdvertisingIdentifierAsync (adIDCallback);
        // If the request is refused, finish now so WaitForAdID_IE does not wait forever.
        if (!result) IsProcessFinished = true;
    }

    public void adIDCallback( string advertisingId, bool trackingEnabled, string errorMsg )
    {
        if (!string.IsNullOrEmpty (advertisingId))
        {
            _adID = advertisingId;
        }
        IsProcessFinished = true;
    }

    public static IEnumerator WaitForAdID_IE ()
    {
        while (!IsProcessFinished) yield return null;
    }

    public static bool IsProcessFinished { get; private set; }

}
