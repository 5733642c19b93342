using System;
using UnityEngine;

/// <summary>
/// Passes the engine's trigger callbacks of this object on as events.
/// </summary>
public class TriggerEventDispatcher : MonoBehaviour
{
    public event Action<Collider> OnTriggerEnterEvent;
    public event Action<Collider> OnTriggerExitEvent;

    private void OnTriggerEnter(Collider other)
    {
        if (OnTriggerEnterEvent != null)
        {
            OnTriggerEnterEvent(other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (OnTriggerExitEvent != null)
        {
            OnTriggerExitEvent(other);
        }
    }
}
