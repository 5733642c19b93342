/*
 * Holds SmartBeat settings set in the inspector. On Awake it picks an API key by environment and
 * initializes the referenced SmartBeatBehaviour. The other methods forward to that behaviour only
 * when it is assigned.
 */
using SmartBeat;
using UnityEngine;

public class SmartBeatManager : MonoSingleton<SmartBeatManager>
{
    [System.Serializable]
    public class tSmartBeatkey
    {
        public string Dev_AndroidApiKey;
        public string Rel_AndroidApiKey;
        public string Dev_iOSApiKey;
        public string Rel_iOSApiKey;
    }

    public SmartBeatBehaviour _sb_behaviour;

    [UnityEngine.SerializeField]
    public tSmartBeatkey _sb_data;
    [UnityEngine.SerializeField]
    public SmartBeatBehaviour.tSmartBeatParameter _sb_param;

    protected override void Awake()
    {
        if (_sb_behaviour == null)
        {
            Debug.LogError("SmartBeat Not Referrence ");
            return;
        }

        string sbkey = string.Empty;

        // Production and Review use the release key, and every other environment uses the
        // development key. Both branches read the Android key fields.
        bool bDev = VersionHolder.EnvType != GameConfig.EnvTypes.Production
        && VersionHolder.EnvType != GameConfig.EnvTypes.Review;

        if (!bDev)
        {
            sbkey = _sb_data.Rel_AndroidApiKey;
        }
        else
        {
            sbkey = _sb_data.Dev_AndroidApiKey;
        }

        // An empty key logs an error and skips Initialize, yet SetUserID and AddClashExtraData
        // still forward to the behaviour.
        if (sbkey == string.Empty)
        {
            Debug.LogError("SmartBeat API key Not Found ");
            return;
        }

        _sb_behaviour.Initialize(sbkey, _sb_param);
    }

    public void SetUserID(string user_id)
    {
        if (_sb_behaviour != null)
        {
            _sb_behaviour.SetUserID(user_id);
        }
    }

    public void AddClashExtraData(string key, string value)
    {
        if (_sb_behaviour != null)
        {
            _sb_behaviour.AddExtraData(key, value);
        }
    }


}
