/*
 * Base for a per-hit reaction component: AAttack's Awake calls Initialize, AAttack calls
 * OnHitProcess once per attack with the whole hit list, and it calls OnHitContact per target,
 * which drops null targets and forwards the rest to the subclass's OnTargetContact.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AHitEffect : MonoBehaviour
{
    protected virtual void OnInitialize() { }
    public void Initialize()
    {
        OnInitialize();
    }

    public virtual void OnHitProcess(EntityController attacker, List<EntityController> targets)
    {
    }

    public virtual void OnHitContact(EntityController attacker, EntityController target)
    {
        if (target != null)
        {
            OnTargetContact(attacker, target);
        }
    }

    public virtual void OnHitContact(EntityController attacker, List<EntityController> targets)
    {
        if(targets != null)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                OnHitContact(attacker, targets[i]);
            }
        }
    }

    protected abstract void OnTargetContact(EntityController attacker, EntityController target);
}
