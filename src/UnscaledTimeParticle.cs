/*
 * Steps the attached particle system by unscaled frame time, so it plays while the game is paused.
 * It deactivates the object once the system's time reaches its main duration. Reset restarts the
 * system at time zero.
 */
using UnityEngine;

[AddComponentMenu("Tools/UnscaledTimeParticle")]
public class UnscaledTimeParticle : MonoBehaviour
{
	private ParticleSystem ParticleSystem;

	private void Awake()
	{
		if (ParticleSystem == null)
		{
			ParticleSystem = GetComponent<ParticleSystem>();
		}
	}

	public void Reset()
	{
		if (ParticleSystem != null)
		{
			ParticleSystem.Simulate(0f, true, true);
		}
	}

	private void Update()
	{
		ParticleSystem.Simulate(Time.unscaledDeltaTime, true, false);
		if (this.ParticleSystem.time >= ParticleSystem.main.duration)
		{
			gameObject.SetActive(false);
		}
	}
}
