// Stand-in for the Adjust SDK: AdjustConfig, AdjustEnvironment and AdjustLogLevel, keeping the settings given.
namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox,
		Production
	}

	public enum AdjustLogLevel
	{
		Verbose = 1,
		Debug,
		Info,
		Warn,
		Error,
		Assert,
		Suppress
	}

	public class AdjustConfig
	{
		public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
		{
			AppToken = appToken;
			Environment = environment;
			AllowSuppressLogLevel = allowSuppressLogLevel;
		}

		public string AppToken { get; private set; }
		public AdjustEnvironment Environment { get; private set; }
		public bool AllowSuppressLogLevel { get; private set; }
		public AdjustLogLevel? LogLevel { get; private set; }
		public bool? SendInBackground { get; private set; }
		public bool? EventBufferingEnabled { get; private set; }
		public bool? LaunchDeferredDeeplink { get; private set; }

		public void setLogLevel(AdjustLogLevel logLevel)
		{
			LogLevel = logLevel;
		}

		public void setSendInBackground(bool sendInBackground)
		{
			SendInBackground = sendInBackground;
		}

		public void setEventBufferingEnabled(bool eventBufferingEnabled)
		{
			EventBufferingEnabled = eventBufferingEnabled;
		}

		public void setLaunchDeferredDeeplink(bool launchDeferredDeeplink)
		{
			LaunchDeferredDeeplink = launchDeferredDeeplink;
		}
	}
}
