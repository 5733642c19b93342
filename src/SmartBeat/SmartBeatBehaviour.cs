/*
 * Wraps the static SmartBeat API in a MonoBehaviour. Initialize calls SmartBeat.init with the key,
 * then turns on the features selected in tSmartBeatParameter. The component also forwards app
 * pause events, user IDs and extra key-value data to SmartBeat.
 */
using UnityEngine;
using System;
using HTTP;

namespace SmartBeat
{
    public class SmartBeatBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Feature switches applied once by init.
        /// </summary>
        [Serializable]
        public class tSmartBeatParameter
        {
            public bool ScreenShot;
            public bool Log;
            public bool DebugLog;
            public bool LogRedirect;
        }

        public void Initialize(string api_key, tSmartBeatParameter param)
        {
            SmartBeat.init(api_key, shouldEnable());
            init(param);
        }

        private void init(tSmartBeatParameter param)
        {
            // Screenshots are enabled only in debug builds. The other options apply in any build.
            if (Debug.isDebugBuild)
            {
                if (param.ScreenShot)
                {
                    SmartBeat.enableScreenshot();
                }
            }

            if (param.Log)
            {
                SmartBeat.enableLog();
            }
            if (param.DebugLog)
            {
                SmartBeat.enableDebugLog("LogTag");
            }

            if (param.LogRedirect)
            {
                SmartBeat.enableLogRedirect("Unity");
            }
        }
        /// <summary>
        /// Returns true, so init is always called with enabling on.
        /// </summary>
        private bool shouldEnable()
        {
            bool enable = true;
            return enable;
        }

        /// <summary>
        /// Unity calls this when the app pauses or resumes, and the state is passed on to
        /// SmartBeat.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            SmartBeat.onPause(pauseStatus);
        }

        public void SetUserID(string user_id)
        {
            SmartBeat.setUserId(user_id);
        }

        public void AddExtraData(string key, string value)
        {
            SmartBeat.addExtraData(key, value);
        }
    }
}
