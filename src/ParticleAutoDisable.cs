/*
 * Deactivates its GameObject once at least minDelayBeforeCheck seconds have passed and no child
 * particle system is alive. When an SPFX.SPFXInstance is on the same object, its PlayEnded must
 * also be true.
 */
using UnityEngine;

[AddComponentMenu("Tools/ParticleAutoDisable")]
public class ParticleAutoDisable : MonoBehaviour
{
    #region METHODS
	void Awake()
	{
		particleSys = GetComponentsInChildren<ParticleSystem>();
		spfxInstance = GetComponent<SPFX.SPFXInstance> ();
	}

    void Update()
    {
		timer += Time.deltaTime;
		if (timer >= minDelayBeforeCheck) 
		{
			bool canDisable = true;
			for (int i = 0; i < particleSys.Length; ++i)
			{
				if(particleSys[i].IsAlive(false))
				{
					canDisable = false;
					break;
				}
			}

			if (canDisable && spfxInstance != null)
			{
				canDisable = spfxInstance.PlayEnded;
			}
			
			if(canDisable)
			{
				// Resetting the timer here makes the delay apply again after the object is
				// reactivated.
				timer = 0f;
				gameObject.SetActive(false);
			}
		}
    }
    #endregion // METHODS

    #region MEMBERS
    public float minDelayBeforeCheck;
	private float timer;
	ParticleSystem[] particleSys;
	SPFX.SPFXInstance spfxInstance;
    #endregion // MEMBERS
}
