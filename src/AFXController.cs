/*
 * Base for visual effects that are placed at a position and facing, then played, and stopped
 * either softly or by deactivation. Play with a position sets the transform and then calls the
 * subclass's Play; disabling the object stops the effect.
 */
using UnityEngine;

public abstract class AFXController : MonoBehaviour
{
    public Transform LocalTransform { get; private set; }

    public abstract bool IsPlaying { get; }
    public void Stop()
    {
        this.Stop(true);
    }
    public abstract void Stop(bool useSoftDeactivation);

    protected virtual void Awake()
    {
        this.LocalTransform = this.transform;
    }

    protected virtual void OnDisable()
    {
        this.Stop();
        this.gameObject.SetActive(false);
    }

    public virtual void Play(Vector3 position, Vector3 forward)
    {
        this.Play(position, forward, false);
    }

    public virtual void Play(Vector3 position, Vector3 forward, bool localPosition)
    {
        // Caches the transform again when Play runs before Awake, such as on an object that has
        // never been active.
        if (this.LocalTransform == null)
        {
            this.LocalTransform = this.transform;
        }

        if (localPosition)
        {
            this.LocalTransform.localPosition = position;
        }
        else
        {
            this.LocalTransform.position = position;
        }

        this.LocalTransform.forward = forward;

        this.Play();
    }

    public abstract void Play();
}
