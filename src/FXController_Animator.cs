/*
 * Plays an effect by restarting the Animator's Default state at the start of layer 0, and counts
 * it as playing until that state's normalized time reaches 1. Stop ignores the soft flag and
 * deactivates the object every time.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class FXController_Animator : AFXController
{
    private const string DefaultStateName = "Default";

    private int STATE_Default;

    public Animator Animator { get; private set; }

    public override bool IsPlaying
    {
        get { return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1; }
    }

    protected override void Awake()
    {
        base.Awake();
        this.Animator = this.GetComponent<Animator>();
        this.STATE_Default = Animator.StringToHash(DefaultStateName);
    }

    public override void Play()
    {
        this.gameObject.SetActive(true);
        this.Animator.Play(this.STATE_Default, 0, 0);
    }

    public override void Stop(bool useSoftDeactivation)
    {
        this.Animator.Stop();
        this.gameObject.SetActive(false);
    }


}
