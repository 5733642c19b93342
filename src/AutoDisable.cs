using UnityEngine;

/// <summary>
/// Deactivates its object once the time set has passed, returning a pooled object to its pool.
/// </summary>
public class AutoDisable : MonoBehaviour
{
	float disableTime;

	public void SetTimedDisable(float duration)
	{
		disableTime = Time.unscaledTime + duration;
	}

	void Update()
	{
		if (Time.unscaledTime >= disableTime)
			gameObject.SetActive(false);
	}
}
