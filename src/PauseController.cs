using UnityEngine;

/// <summary>
/// Pauses the battle: the device's back button toggles the pause, which stops game time.
/// </summary>
public static class PauseController
{
	/// <summary>
	/// Read from the time scale, which leaving a battle sets back to 1.
	/// </summary>
	public static bool IsPaused
	{
		get { return Time.timeScale == 0f; }
	}

	public static void OnPressed_BackButton()
	{
		Time.timeScale = IsPaused ? 1f : 0f;
	}
}
