/*
 * Copies text to the Android system clipboard through Unity's Java bridge, using header as the
 * clip label, or an empty label when header is null or empty.
 */
using UnityEngine;

public static class ClipboardWriter {

	public static void Write(string header, string body) {
		string label = string.Empty;
		if (!string.IsNullOrEmpty (header)) {
			label = header;
		}

		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		// Clipboard access is posted to the activity's UI thread, so the copy can finish after
		// Write returns.
		activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
			AndroidJavaObject clipboard = activity.Call<AndroidJavaObject>("getSystemService", "clipboard");
			AndroidJavaClass jo = new AndroidJavaClass("android.content.ClipData");
			AndroidJavaObject clip = jo.CallStatic<AndroidJavaObject>("newPlainText", label, body);
			clipboard.Call("setPrimaryClip", clip);
		}));
	}
}
