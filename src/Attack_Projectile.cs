/*
 * Fires pooled projectiles instead of hitting directly. DoAttack starts a coroutine that, for up
 * to ProjectilePerAttack rounds, launches one projectile per target, waits DelayBetweenProjectile
 * seconds when that is positive, and stops early once the owner dies or Cancel runs. Projectiles
 * report hits back through DoProjectileEffects into the base hit-effect pipeline.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Attack_Projectile : AAttack
{
    public AProjectile ProjectilePrefab;
    public int ProjectilePerAttack = 1;

    public ModelBoneAttacher.Bones BoneFROM;

    public float DelayBetweenProjectile;
    private WaitForSeconds WaitBetweenProjectile;

    private int CancelCount;

    private PoolSystem<AProjectile> ProjectilePool = new PoolSystem<AProjectile>();

    protected override void Awake()
    {
        base.Awake();
        ProjectilePool.GeneratePoolFromPrefab(ProjectilePrefab, ProjectilePerAttack, this.transform);

        WaitBetweenProjectile = new WaitForSeconds(DelayBetweenProjectile);
    }

    public override void DoAttack(EntityController from, List<EntityController> targets)
    {
        gameObject.SetActive(true);
        StartCoroutine(DoAttack_IE(from, targets));
    }

    private IEnumerator DoAttack_IE(EntityController from, List<EntityController> inTargets)
    {
        Activate();
        // Cancel only increments CancelCount, so the coroutine detects it by comparing against the
        // value it saw at the start; with two overlapping attacks, one Cancel stops both.
        int cancelCountAtStart = CancelCount;

        // Copied so that later changes to the caller's list, such as AAttack's shared Targets
        // being cleared for the next attack, do not alter the rounds still to fire.
        List<EntityController> currentTargets = new List<EntityController>(inTargets);

        int currentCount = 0;
        // Cancel bumps the cancel count, so the loop ends before its next round.
        while (currentCount < ProjectilePerAttack && cancelCountAtStart == CancelCount)
        {
            for (int i = 0; i < currentTargets.Count; i++)
            {
                AProjectile projectile = ProjectilePool.Get();
                if (projectile != null)
                {
                    projectile.LaunchProjectile(this, from, currentTargets[i]);
                }
            }
            if (DelayBetweenProjectile > 0)
            {
                yield return WaitBetweenProjectile;
            }
            if (from != null)
            {
                if(from.DeathController != null)
                {
                    if (from.DeathController.IsDead)
                    break;
                }
            }
            currentCount++;
        }
        Deactivate();
        yield break;
    }

    public void DoProjectileEffects(List<EntityController> targets)
    {
        DoEffects(targets);
    }

    public override void Cancel()
    {
        base.Cancel();
        CancelCount++;
    }

    /// <summary>
    /// Deactivate hides the object only when this count falls to zero, so overlapping coroutines
    /// keep it active until the last one ends.
    /// </summary>
    private int activateCount = 0;
    public void Activate()
    {
        activateCount++;
        gameObject.SetActive(true);
    }
    public void Deactivate()
    {
        activateCount--;
        if (activateCount <= 0)
        {
            activateCount = 0;
            gameObject.SetActive(false);
        }
    }
}
