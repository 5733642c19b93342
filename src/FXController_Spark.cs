/*
 * Wraps an SPFXInstance so it can be played and stopped as an effect. A soft stop kicks the
 * TRIGGER_Stop trigger and calls Stop directly when KickTrigger returns false. A hard stop, or a
 * soft stop with SoftDeactivate off, deactivates the object.
 */
using UnityEngine;
using SPFX;

[RequireComponent(typeof(SPFXInstance))]
class FXController_Spark : AFXController
{
    const int TRIGGER_Stop = 1;

    public SPFXInstance SPFXInstance { get; private set; }

    public bool SoftDeactivate = true;

    public override bool IsPlaying
    {
        get { return SPFXInstance.Playing; }
    }

    protected override void Awake()
    {
        base.Awake();

        this.SPFXInstance = this.GetComponent<SPFXInstance>();
    }

    public override void Play()
    {
        this.gameObject.SetActive(true);
        this.SPFXInstance.Play();
    }

    public override void Stop(bool useSoftDeactivation)
    {
        if (useSoftDeactivation && SoftDeactivate)
        {
            bool bindTargetReturn = this.SPFXInstance.KickTrigger(TRIGGER_Stop);
            if (!bindTargetReturn)
            {
                this.SPFXInstance.Stop();
            }
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void SetBindTarget(Transform target)
    {
        // Setting the trigger target to null resets to identity
        this.SPFXInstance.TargetTransform = target;
        // The offset is reset on every bind, so an offset set earlier never carries over to a new
        // target.
        this.SPFXInstance.TargetTransformOffset = Vector3.zero;
    }
}
