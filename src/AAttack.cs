/*
 * Base component for one attack. The single-target DoAttack records the owner, refills the shared
 * Targets list, calls Reset (which re-arms one-time effects and fires every AHitLaunch on this
 * GameObject) and then calls the subclass's list DoAttack. Subclasses report hits through
 * DoEffects, which runs the AHitEffect components on this GameObject: OnHitProcess once per reset
 * for the whole list, then OnHitContact for each target that is not null and not invincible.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AAttack : MonoBehaviour
{
    public enum AttackTargets
    {
        None,
        Enemies,
        Allies,
        Both,
    }

    public AttackTargets Target;
    public float RepeatDelay;

    protected EntityController Owner;
    private List<EntityController> Targets = new List<EntityController>();

    /// <summary>
    /// Cleared only by Reset, so OnHitProcess fires once per attack even when DoEffects runs
    /// several times, for example once per projectile.
    /// </summary>
    private bool executedUniqueHitEffects = false;
    private AHitLaunch[] HitLaunches;
    private AHitEffect[] HitEffects;
    protected virtual void Awake()
    {
        HitEffects = GetComponents<AHitEffect>();
        HitLaunches = GetComponents<AHitLaunch>();
        if (HitEffects != null)
        {
            for (int i = 0; i < HitEffects.Length; i++)
            {
                HitEffects[i].Initialize();
            }
        }
    }

    public abstract void DoAttack(EntityController from, List<EntityController> targets);

    public virtual void Cancel()
    {
    }

    public virtual void Reset(EntityController from)
    {
        executedUniqueHitEffects = false;
        if (HitLaunches != null)
        {
            for (int i = 0; i < HitLaunches.Length; i++)
            {
                HitLaunches[i].OnLaunch(from);
            }
        }
    }

    public void DoAttack(EntityController from, EntityController target)
    {
        Owner = from;
        Targets.Clear();
        Targets.Add(target);
        Reset(from);
        DoAttack(from, Targets);
    }

    public void DoAttack(EntityController from)
    {
        // The null still goes into the list, so the subclass gets a one-entry list holding null,
        // which DoEffects skips.
        DoAttack(from, (EntityController)null);
    }

    private void DoHitProcs(List<EntityController> targets)
    {
        if (!executedUniqueHitEffects)
        {
            for (int i = 0; i < HitEffects.Length; i++)
            {
                HitEffects[i].OnHitProcess(Owner, targets);
            }
            executedUniqueHitEffects = true;
        }

    }
    protected void DoEffects(List<EntityController> targets)
    {
        if (HitEffects != null)
        {
            DoHitProcs(targets);
            for (int t = 0; t < targets.Count; t++)
            {
                if (targets[t] == null)
                    continue;
                if (targets[t].CharacteristicsController.IsInvincible == false)
                {
                    for (int i = 0; i < HitEffects.Length; i++)
                    {
                        HitEffects[i].OnHitContact(Owner, targets[t]);
                    }
                }
            }
        }
    }
}
