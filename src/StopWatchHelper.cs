using System.Diagnostics;

/// <summary>
/// Times file loads: Start restarts the shared stop watch.
/// </summary>
public static class StopWatchHelper
{
	static readonly Stopwatch watch = new Stopwatch();

	public static void Start()
	{
		watch.Reset();
		watch.Start();
	}
}
