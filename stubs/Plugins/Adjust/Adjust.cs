// Stand-in for the Adjust SDK: the Adjust component; a plain stand-in that logs what it is given
// and sends nothing.
using UnityEngine;

namespace com.adjust.sdk
{
	public class Adjust : MonoBehaviour
	{
		public string appToken = "{Your App Token}";
		public AdjustLogLevel logLevel = AdjustLogLevel.Info;
		public bool eventBuffering = false;
		public bool sendInBackground = false;
		public bool launchDeferredDeeplink = true;

		/// <summary>A null config is refused with an error, as the SDK does.</summary>
		public static void start(AdjustConfig adjustConfig)
		{
			if (adjustConfig == null)
			{
				Debug.LogError("Adjust: Missing config to start.");
				return;
			}
			Debug.Log("Adjust: started");
		}

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			if (adjustEvent == null)
			{
				Debug.LogError("Adjust: Missing event to track.");
				return;
			}
			Debug.Log("Adjust: event tracked");
		}
	}
}
