// Stand-in for the SmartBeat crash-report SDK: the static SmartBeat API; a plain stand-in that
// logs its start and reports nothing.
using UnityEngine;

namespace SmartBeat
{
	public static class SmartBeat
	{
		public static void init(string apiKey, bool enabled)
		{
			if (enabled)
				Debug.Log("SmartBeat: started");
		}
		public static void enableScreenshot() {}
		public static void enableLog() {}
		public static void enableDebugLog(string logTag) {}
		public static void enableLogRedirect(string logTag) {}
		public static void onPause(bool pause) {}
		public static void setUserId(string userId) {}
		public static void addExtraData(string key, string value) {}
	}
}
