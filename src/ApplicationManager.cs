/*
 * Sets the frame rate and screen sleep at startup, then raises OnDeviceOrientationChange whenever
 * the polled orientation changes.
 */
using System;
using UnityEngine;

public class ApplicationManager : MonoSingleton<ApplicationManager>
{
	public event Action OnDeviceOrientationChange;

	public static void Reset()
	{
		ResetSceneController.ResetGame();
	}

	protected override void Awake()
	{
		base.Awake();

		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	DeviceOrientation _currentOrientation;

	void Update()
	{
		// The field starts at its default value, so the first known orientation also fires the
		// event.
		if(_currentOrientation != Input.deviceOrientation)
		{
			_currentOrientation = Input.deviceOrientation;

			if(OnDeviceOrientationChange != null)
			{
				OnDeviceOrientationChange();
			}
		}
	}
}
