using UnityEngine;

/// <summary>
/// Pauses the battle: the device's back button toggles the pause, which stops game time.
/// </summary>
public static class PauseController
{
	public static bool IsPaused { get; private set; }

	public static void OnPressed_BackButton()
	{
		IsPaused = !IsPaused;
		Time.timeScale = IsPaused ? 0f : 1f;
	}
}
