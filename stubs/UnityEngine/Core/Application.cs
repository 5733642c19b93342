// Stand-in for the Unity engine: Application, Screen and SystemInfo of a player on this machine.
// The data folder (persistentDataPath, PlayerPrefs) is named by the setting GAME_DATA_DIR.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Gives fixed or settable values. Unlike Unity, platform and the Screen sizes can be set.
	/// </summary>
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		WSAPlayerARM = 20,
		TizenPlayer = 23,
		PS4 = 25,
		XboxOne = 27,
		tvOS = 31
	}

	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}

	public static class Application
	{
		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (logMessageReceived != null)
				logMessageReceived(condition, stackTrace, type);
		}

		public static int targetFrameRate { get; set; } = -1;
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static string bundleIdentifier { get; set; } = "com.example.game";
		public static string version { get; set; } = "1.0.0";
		public static bool runInBackground { get; set; }

		/// <summary>The last URL that OpenURL was asked to open.</summary>
		public static string LastOpenedURL { get; private set; }

		/// <summary>
		/// Unity uses a fixed folder for each platform. Here the folder comes from GAME_DATA_DIR,
		/// or else from .gamedata under the working directory, and it is created on each read.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(folder))
					folder = Path.Combine(Directory.GetCurrentDirectory(), ".gamedata");
				Directory.CreateDirectory(folder);
				return Path.GetFullPath(folder);
			}
		}

		public static string dataPath
		{
			get { return Path.Combine(persistentDataPath, "Assets"); }
		}

		public static string temporaryCachePath
		{
			get { return Path.Combine(persistentDataPath, "cache"); }
		}

		/// <summary>
		/// Unity opens the URL; this only records it and logs it.
		/// </summary>
		public static void OpenURL(string url)
		{
			LastOpenedURL = url;
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>
		/// Unity ends the player. This only logs and sends OnApplicationQuit, and the process keeps
		/// running.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.SendToAll("OnApplicationQuit");
		}

		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
		{
			string id = PlayerPrefs.GetString("__advertising_id", "");
			if (id == "")
			{
				id = Guid.NewGuid().ToString();
				PlayerPrefs.SetString("__advertising_id", id);
			}
			EngineLoop.AtEndOfFrame(() => delegateMethod(id, true, null));
			return true;
		}
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1334;
		public static int height { get; set; } = 750;
		public static float dpi { get; set; } = 326f;
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public enum ScreenOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		AutoRotation
	}

	public static class SystemInfo
	{
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string deviceModel { get { return "StandIn"; } }
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
	}
}
