/*
 * Drives an effect made of a root ParticleSystem and its child systems, cached together. Play
 * activates the object and starts each cached system. A soft stop, when SoftDeactivate allows it,
 * halts each system while leaving the object active; any other stop deactivates the object.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class FXController_Particle : AFXController
{
    public ParticleSystem ParticleSystem { get; private set; }
    private ParticleSystem[] ParticleSystems;

    public bool SoftDeactivate = true;

    public override bool IsPlaying
    {
        get { return ParticleSystem.isPlaying; }
    }

    protected override void Awake()
    {
        base.Awake();

        cacheParticleSystems();
    }

    private void cacheParticleSystems()
    {
        if(this.ParticleSystem == null)
        {
            this.ParticleSystem = this.GetComponent<ParticleSystem>();
            // Includes the root system itself, since GetComponentsInChildren also searches the
            // object it is called on.
            this.ParticleSystems = ParticleSystem.GetComponentsInChildren<ParticleSystem>();
        }
    }

    public override void Play()
    {
        this.gameObject.SetActive(true);
        for (int i = 0; i < this.ParticleSystems.Length; i++)
        {
            this.ParticleSystems[i].Play(false);
        }
    }

    public override void Stop(bool useSoftDeactivation)
    {
        if (useSoftDeactivation && SoftDeactivate)
        {
            cacheParticleSystems();

            for (int i = 0; i < ParticleSystems.Length; i++)
            {
                this.ParticleSystems[i].Stop(false);
            }
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }



}
