using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Decides the death of the entity when its HP reaches zero, plays it (animation, voice, network,
/// fly-off for a smash) and, after a delay, unspawns it: the dead model replaces the live one.
/// </summary>
[RequireComponent(typeof(EntityController))]
public class EntityDeathController : MonoBehaviour
{
    /// <summary>
    /// Seconds between the death and the unspawn, time for the death animation to play.
    /// </summary>
    public float UnspawnDelay = 2f;

    public event Action OnDeath;
    public event Action OnRespawn;
    public event Action OnUnspawn;

    public bool IsDead { get; private set; }

    private EntityController entityController;
    /// <summary>
    /// Set when HP drops to zero; the damage event that follows in SubHP knows whether it was a smash.
    /// </summary>
    private bool isDeathPending;
    private Coroutine unspawnRoutine;

    protected virtual void Awake()
    {
        entityController = GetComponent<EntityController>();

        if (entityController.CharacteristicsController != null)
        {
            entityController.CharacteristicsController.OnHPChanged += OnHPChanged;
            entityController.CharacteristicsController.OnHPDamage += OnHPDamage;
        }
    }

    protected virtual void OnDestroy()
    {
        if (entityController != null && entityController.CharacteristicsController != null)
        {
            entityController.CharacteristicsController.OnHPChanged -= OnHPChanged;
            entityController.CharacteristicsController.OnHPDamage -= OnHPDamage;
        }
    }

    #region HP watch
    private void OnHPChanged()
    {
        if (!IsDead && entityController.CharacteristicsController.CurrHP <= 0)
        {
            isDeathPending = true;
        }
    }

    /// <summary>
    /// SubHP raises this after the smash direction is known, so a smash kill flies off that way.
    /// </summary>
    private void OnHPDamage(int damage, bool isCriticalHit, bool isGuardedDamage, bool isSmashAttack)
    {
        if (isDeathPending)
        {
            SetDead(isSmashAttack, entityController.CharacteristicsController.LastSmashDamageDirection);
        }
    }

    /// <summary>
    /// HP set to zero without a damage event (save data, network sync) kills at the end of the frame.
    /// </summary>
    private void LateUpdate()
    {
        if (isDeathPending)
        {
            SetDead(false, Vector3.zero);
        }
    }
    #endregion

    #region Death
    /// <summary>
    /// Kills the entity once; a smash sends a smashable villain flying off the screen along smashDirection.
    /// </summary>
    public void SetDead(bool isSmash, Vector3 smashDirection)
    {
        isDeathPending = false;
        if (IsDead)
        {
            return;
        }
        IsDead = true;

        if (entityController.AnimationController != null)
        {
            entityController.AnimationController.SetDeath();
            entityController.AnimationController.SetIsDead(true);
        }

        if (entityController.ChargeController != null)
        {
            entityController.ChargeController.ReleaseCharge();
        }

        if (entityController.NetworkController != null)
        {
            entityController.NetworkController.SendAction_Death(isSmash, smashDirection);
        }

        entityController.VoiceController.SetBattleVoice((int)EntityVoiceController.eBattle.Death, EntityVoiceController.VoicePriorities.Death);

        if (isSmash && entityController.KnockbackController != null && entityController.KnockbackController.AllowFlyOutScreen)
        {
            entityController.KnockbackController.DoSpecificKnockback(EntityKnockbackController.KnockbackTypes.DeathFly_Outscreen, smashDirection, 0f);
        }

        if (OnDeath != null)
        {
            OnDeath();
        }

        if (isActiveAndEnabled)
        {
            unspawnRoutine = StartCoroutine(Unspawn_IE());
        }
        else
        {
            Unspawn();
        }
    }

    private IEnumerator Unspawn_IE()
    {
        float timer = UnspawnDelay;
        while (timer > 0f || (entityController.KnockbackController != null && entityController.KnockbackController.IsFlying))
        {
            timer -= TimeManager.DeltaTime;
            yield return null;
        }

        unspawnRoutine = null;
        if (IsDead)
        {
            Unspawn();
        }
    }

    /// <summary>
    /// Shows the dead model in place of the live one and tells the listeners the entity is gone.
    /// </summary>
    protected virtual void Unspawn()
    {
        SetDeadModelVisible(true);

        if (OnUnspawn != null)
        {
            OnUnspawn();
        }
    }

    private void SetDeadModelVisible(bool isDeadVisible)
    {
        EntityModelLoader modelLoader = entityController.ModelLoader;
        if (modelLoader == null || modelLoader.LoadedDeadModel == null)
        {
            return;
        }

        if (isDeadVisible && modelLoader.LoadedModel != null)
        {
            modelLoader.LoadedDeadModel.transform.position = modelLoader.LoadedModel.transform.position;
            modelLoader.LoadedDeadModel.transform.rotation = modelLoader.LoadedModel.transform.rotation;
        }

        modelLoader.LoadedDeadModel.SetActive(isDeadVisible);
        if (modelLoader.LoadedModel != null)
        {
            modelLoader.LoadedModel.SetActive(!isDeadVisible);
        }
    }
    #endregion

    /// <summary>
    /// Brings the live model back; EntityController.Respawn restores the stats first.
    /// </summary>
    public void Respawn()
    {
        isDeathPending = false;
        if (unspawnRoutine != null)
        {
            StopCoroutine(unspawnRoutine);
            unspawnRoutine = null;
        }

        bool wasDead = IsDead;
        IsDead = false;

        SetDeadModelVisible(false);
        if (entityController.AnimationController != null)
        {
            entityController.AnimationController.SetIsDead(false);
        }

        if (wasDead && OnRespawn != null)
        {
            OnRespawn();
        }
    }
}
