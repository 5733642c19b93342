/*
 * Manages the timed and permanent status effects on one entity. It creates effect objects by type
 * through reflection, keeps them in two lists, ticks them during the battle phase and stops the
 * timed ones on death or unspawn. When the model finishes loading, permanent effects are started
 * from the character's passive skills, or both kinds are started from save data when the quest is
 * resumed; SetLoadedEffects may deliver that data before or after the model load. Timed effects
 * can be blocked by counted resistance locks, and a second one of a type is refused unless that
 * type is stackable. The component turns itself off when both lists are empty, so Update runs only
 * while effects exist, and it forwards its own enable and disable callbacks to each effect.
 */
using System;
using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// RequireComponent makes Unity add an EntityController when this component is added, so the
/// GetComponent call in Awake has one to find.
/// </summary>
[RequireComponent(typeof(EntityController))]
public class EntityPassiveEffectController : MonoBehaviour
{
    ///////////////////////////////// Public Variables: /////////////////////////////////
    public List<APassiveEffect> PassiveEffects = new List<APassiveEffect>();
    /// <summary>
    /// Effects launched with an infinite duration. Update never prunes this list; entries leave it
    /// only through StopAnyPassiveEffect.
    /// </summary>
    public List<APassiveEffect> InfinitePassiveEffects = new List<APassiveEffect>();

    ///////////////////////////////// Delegates: /////////////////////////////////
    public event Action<APassiveEffect> OnLaunchPassiveEffect;
    /// <summary>
    /// Raised by stopEffect right after StopEffect, whether or not the effect is also removed from
    /// its list.
    /// </summary>
    public event Action<APassiveEffect> OnStopPassiveEffect;

    ///////////////////////////////// Private Variable: /////////////////////////////////
    private EntityController entityController;
    /// <summary>
    /// Counts resistance locks per effect type. A key exists only while its count is at least one,
    /// because RemovePassiveResist deletes it when the count reaches zero.
    /// </summary>
    private Dictionary<PassiveEffectData.PassiveEffects, int> PassiveResistLocks = new Dictionary<PassiveEffectData.PassiveEffects, int>();
    /// <summary>
    /// Save data is kept here until the model has loaded, because it can arrive through
    /// SetLoadedEffects before startPassiveEffects runs.
    /// </summary>
    private List<SaveManager.CharacterPassive> loadedPassiveEffects;
    private List<SaveManager.CharacterPassive> loadedInfinitePassiveEffects;
    /// <summary>
    /// Set at the end of startPassiveEffects. It tells SetLoadedEffects whether it can launch at
    /// once or must wait for the model load to pick the data up.
    /// </summary>
    private bool isModelLoaded = false;

    /// <summary>
    /// Duration in seconds that the inspector debug actions below pass to DoStatusEffect.
    /// </summary>
    private const float DEBUG_EffectTimer = 10f;

    ///////////////////////////////// Class Methods: /////////////////////////////////

    /// <summary>
    /// MonoBehaviour method.
    /// </summary>
    private void Awake()
    {
        // Cached in Awake so that Start and the launch methods can rely on it. The
        // RequireComponent attribute guarantees the component is there.
        entityController = GetComponent<EntityController>();
    }

    /// <summary>
    /// MonoBehaviour method.
    /// </summary>
    private void Start()
    {
        // Death and unspawn both go through OnDeath, so timed effects are stopped either way.
        entityController.DeathController.OnDeath += OnDeath;
        entityController.DeathController.OnUnspawn += OnDeath;
        // Effects are started only after the model loader reports completion, because
        // startPassiveEffects reads the character's passive skills and the quest's save flag at
        // that point.
        entityController.ModelLoader.AddModelLoadedEvent(startPassiveEffects);
    }

    /// <summary>
    /// Forwards the enable callback to every effect. Assigning enabled = true elsewhere in this
    /// class also triggers it when the game object is active.
    /// </summary>
    void OnEnable()
    {
        for (int I = 0; I < PassiveEffects.Count; I++)
        {
            PassiveEffects[I].OnEnable();
        }

        for (int I = 0; I < InfinitePassiveEffects.Count; I++)
        {
            InfinitePassiveEffects[I].OnEnable();
        }
    }

    /// <summary>
    /// Forwards the disable callback to every effect. Assigning enabled = false in
    /// startPassiveEffects or Update also triggers it.
    /// </summary>
    void OnDisable()
    {
        for (int I = 0; I < PassiveEffects.Count; I++)
        {
            PassiveEffects[I].OnDisable();
        }

        for (int I = 0; I < InfinitePassiveEffects.Count; I++)
        {
            InfinitePassiveEffects[I].OnDisable();
        }
    }

    /// <summary>
    /// Called when this Entity dies.
    /// </summary>
    private void OnDeath()
    {
        // Only the timed list is stopped here, and its entries are not removed from the list by
        // this call.
        StopAllPassiveEffects();
    }

    private void startPassiveEffects(ModelInfos modelInfos)
    {
        // A fresh quest builds the permanent effects from the character's passive skills. A
        // resumed quest instead restores both timed and permanent effects from whatever save data
        // SetLoadedEffects has stored so far.
        if (!WebModelData.GetInstance.CurrentQuestModel.Data.IsLoadFromSave)
        {
            StartInfinitePassiveEffects();
        }
        else
        {
            StartLoadedPassiveEffects();
        }
        // With no effects of either kind, the component is switched off so Update does not run.
        // Any later launch switches it back on.
        enabled = InfinitePassiveEffects.Count > 0 || PassiveEffects.Count > 0;
        // Set after launching, so a SetLoadedEffects call that arrives later launches its data
        // directly instead of only storing it.
        isModelLoaded = true;
    }

    /// <summary>
    /// Starts all of this Entity's infinite passive effects. Called on initialization.
    /// </summary>
    private void StartInfinitePassiveEffects()
    {
        // Every non-null effect entry of every passive skill becomes one permanent effect. For
        // example, two skills with three entries each give six effects. These launches bypass the
        // resistance and stacking checks.
        for (int I = 0; I < entityController.ModelCharacter.PassiveSkills.Count; I++)
        {
            MasterData_PassiveSkill passiveSkill = entityController.ModelCharacter.PassiveSkills[I];
            for (int J = 0; J < passiveSkill.SkillEffects.Count; J++)
            {
                MasterData_PassiveSkillEffect skillEffect = passiveSkill.SkillEffects[J];

                if (skillEffect != null)
                {
                    LaunchInfinitePassiveEffect(skillEffect.EffectType, skillEffect.EffectTick, skillEffect.effect_value);
                }
            }
        }
    }

    /// <summary>
    /// Stores the save lists in every case. The lists are launched now only if the model has
    /// already loaded; otherwise startPassiveEffects launches them when loading completes.
    /// </summary>
    public void SetLoadedEffects(List<SaveManager.CharacterPassive> passiveEffects, List<SaveManager.CharacterPassive> infinitePassiveEffects)
    {
        loadedPassiveEffects = passiveEffects;
        loadedInfinitePassiveEffects = infinitePassiveEffects;
        if (isModelLoaded)
        {
            StartLoadedPassiveEffects();
        }
    }

    /// <summary>
    /// Either list may be null and is then skipped. Saved times are in milliseconds and are divided
    /// by 1000, so an effectTime of 2500 becomes 2.5 seconds. Timed entries go through
    /// LaunchPassiveEffect, so resistance and stacking checks apply to them.
    /// </summary>
    private void StartLoadedPassiveEffects()
    {
        if (loadedPassiveEffects != null)
        {
            for (int I = 0; I < loadedPassiveEffects.Count; I++)
            {
                SaveManager.CharacterPassive passiveEffect = loadedPassiveEffects[I];
                // The saved type is cast through int to the enum, and the saved value is cast to
                // int before it is passed on.
                LaunchPassiveEffect((PassiveEffectData.PassiveEffects)(int)passiveEffect.effectType, passiveEffect.effectTime / 1000f, passiveEffect.effectTickTime / 1000f, (int)passiveEffect.effectValue);
            }
        }

        if (loadedInfinitePassiveEffects != null)
        {
            for (int I = 0; I < loadedInfinitePassiveEffects.Count; I++)
            {
                SaveManager.CharacterPassive infinitePassiveEffect = loadedInfinitePassiveEffects[I];
                // Restored permanent effects take only the tick time and value; their duration is
                // always infinite.
                LaunchInfinitePassiveEffect((PassiveEffectData.PassiveEffects)(int)infinitePassiveEffect.effectType, infinitePassiveEffect.effectTickTime / 1000f, (int)infinitePassiveEffect.effectValue);
            }
        }
    }

    /// <summary>
    /// Adds a lock on a passive effect to prevent its effect on this Entity.
    /// </summary>
    /// <param name="effectType">The type of effect to resist.</param>
    public void AddPassiveResist(PassiveEffectData.PassiveEffects effectType)
    {
        // Locks are counted, so two calls for the same type leave a count of 2, and two removals
        // are needed before the type is allowed again.
        if (PassiveResistLocks.ContainsKey(effectType))
        {
            PassiveResistLocks[effectType] += 1;
        }
        else
        {
            PassiveResistLocks.Add(effectType, 1);
        }
    }

    /// <summary>
    /// Removes a lock on a passive to allow its effect on this Entity.
    /// </summary>
    /// <param name="effectType">The type of effect to resist.</param>
    public void RemovePassiveResist(PassiveEffectData.PassiveEffects effectType)
    {
        // Removing a type with no lock does nothing. A count of 2 drops to 1 and the type stays
        // blocked; at 0 the key is deleted.
        if (PassiveResistLocks.ContainsKey(effectType))
        {
            PassiveResistLocks[effectType] -= 1;
            if (PassiveResistLocks[effectType] <= 0)
            {
                PassiveResistLocks.Remove(effectType);
            }
        }
    }

    /// <summary>
    /// Is the current effect blocked by any resistances based on any effect flags?
    /// </summary>
    /// <param name="effectType">The effect type.</param>
    /// <returns><c>true</c> if the effect is blocked by a resistance; otherwise, <c>false</c>.</returns>
    public bool HasPassiveResist(PassiveEffectData.PassiveEffects effectType)
    {
        // Forwards with a value of 0.
        return HasPassiveResist(effectType, 0.0f);
    }

    /// <summary>
    /// Is the current effect blocked by any resistances based on any effect flags?
    /// </summary>
    /// <param name="effectType">The effect type.</param>
    /// <returns><c>true</c> if the effect is blocked by a resistance; otherwise, <c>false</c>.</returns>
    public bool HasPassiveResist(PassiveEffectData.PassiveEffects effectType, float effectValue)
    {
        // The effect value is not consulted; the answer depends only on whether the type has a
        // positive lock count.
        return PassiveResistLocks.ContainsKey(effectType) && PassiveResistLocks[effectType] > 0;
    }

    /// <summary>
    /// Starts a passive effect with infinite time.
    /// </summary>
    /// <param name="effectType">The passive effect type.</param>
    /// <param name="tickTime">The effect's tick time in seconds.</param>
    /// <param name="effectValue">The effect's value.</param>
    public void LaunchInfinitePassiveEffect(PassiveEffectData.PassiveEffects effectType, float tickTime, int effectValue)
    {
        // Don't launch effect if this character is dead
        if (entityController.DeathController.IsDead)
        {
            // A dead entity gets no new permanent effect. Unlike the timed path, no resistance or
            // stacking check follows.
            return;
        }

        Type effectClass = null;
        // A type with no mapping, or one mapped to null, is silently ignored.
        if (PassiveEffectData.GetEffectTypeForId.TryGetValue(effectType, out effectClass) && effectClass != null)
        {
            // The effect instance is created by reflection from the type mapped to the effect id.
            APassiveEffect newEffect = Activator.CreateInstance(effectClass) as APassiveEffect;
            // Add effect to slot
            newEffect.LaunchEffect(entityController, float.PositiveInfinity, tickTime, effectValue);
            // The effect is launched before it is added, so subscribers to OnLaunchPassiveEffect
            // see an effect that has already started.
            InfinitePassiveEffects.Add(newEffect);
            // Turning the component on ensures Update ticks the new effect.
            enabled = true;
            if (OnLaunchPassiveEffect != null)
            {
                OnLaunchPassiveEffect(newEffect);
            }

            // When the object is inactive, setting enabled does not raise OnEnable, and the other
            // effects have already been sent OnDisable. Disabling the new one keeps it in step
            // with the rest, so reactivation sends OnEnable to all of them together.
            if (!gameObject.activeInHierarchy)
            {
                newEffect.OnDisable();
            }
        }
    }

    /// <summary>
    /// Starts a passive effect for a limited time.
    /// </summary>
    /// <param name="effectType">The passive effect type.</param>
    /// <param name="effectTime">Length of the effect in seconds.</param>
    /// <param name="tickTime">The effect's tick time in seconds.</param>
    /// <param name="effectValue">The effect's value.</param>
    public void LaunchPassiveEffect(PassiveEffectData.PassiveEffects effectType, float effectTime, float tickTime, float effectValue)
    {
        // Don't launch effect if this character is dead
        if (entityController.DeathController.IsDead)
        {
            return;
        }

        // Checks run in this order: dead, resisted, unknown type, already present. Any failure
        // returns without launching and without raising an event.
        bool isBlocked = HasPassiveResist(effectType, effectValue);
        if (isBlocked)
        {
            return;
        }

        Type effectClass = null;
        // As in the permanent path, a type with no mapping, or one mapped to null, is silently
        // ignored.
        if (PassiveEffectData.GetEffectTypeForId.TryGetValue(effectType, out effectClass) && effectClass != null)
        {
            // Effect is already running - only stackable effects may be added again.
            APassiveEffect existingEffect = PassiveEffects.Find(x => x.EffectType == effectType);

            // Find matches an existing entry of the same type whether or not it is still running.
            // A non-stackable type is therefore refused while such an entry remains in the list.
            if (existingEffect != null && !PassiveEffectData.StackableEffects.Contains(effectType))
            {
                return;
            }

            APassiveEffect newEffect = Activator.CreateInstance(effectClass) as APassiveEffect;
            // Add effect to slot
            newEffect.LaunchEffect(entityController, effectTime, tickTime, effectValue);
            PassiveEffects.Add(newEffect);
            enabled = true;
            if (OnLaunchPassiveEffect != null)
            {
                OnLaunchPassiveEffect(newEffect);
            }

            // As in the permanent path, the new effect is disabled so that it matches the other
            // effects on an inactive object.
            if (!gameObject.activeInHierarchy)
            {
                newEffect.OnDisable();
            }
        }
    }

    /// <summary>
    /// Stops all passive effects on this Entity.
    /// </summary>
    public void StopAllPassiveEffects()
    {
        // Each timed effect is stopped and announced, but the list itself is left unchanged.
        for (int I = 0; I < PassiveEffects.Count; I++)
        {
            stopEffect(PassiveEffects[I]);
        }
    }

    /// <summary>
    /// Shared by every stop path. It stops the effect and raises the stop event, but it does not
    /// remove the effect from either list.
    /// </summary>
    private void stopEffect(APassiveEffect passiveEffect)
    {
        passiveEffect.StopEffect();
        if (OnStopPassiveEffect != null)
        {
            OnStopPassiveEffect(passiveEffect);
        }
    }

    /// <summary>
    /// Stop and remove any effect of the specified passive effect type.
    /// </summary>
    /// <param name="passiveEffect">Passive effect.</param>
    /// <returns><c>true</c>, if the effect was found and removed, <c>false</c> otherwise.</returns>
    public bool StopAnyPassiveEffect(PassiveEffectData.PassiveEffects passiveEffect)
    {
        // Removes at most one effect per call: the first running one of the type, looking in the
        // timed list first. A stacked type needs one call per instance.
        APassiveEffect p = PassiveEffects.Find(x => x.EffectType == passiveEffect && x.IsRunning);
        if (p != null)
        {
            PassiveEffects.Remove(p);
        }

        // Check infinite passive list if finite effect was not found
        if (p == null)
        {
            // The permanent list is searched only when no running timed effect of the type was
            // found.
            p = InfinitePassiveEffects.Find(x => x.EffectType == passiveEffect && x.IsRunning);
            if (p != null)
            {
                InfinitePassiveEffects.Remove(p);
            }
        }

        if (p != null)
        {
            // The effect is removed from its list before it is stopped, so subscribers to
            // OnStopPassiveEffect no longer find it in the list.
            stopEffect(p);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Determines whether this Entity has any effect of the specified passive effect type.
    /// </summary>
    /// <param name="passiveEffect">Passive effect.</param>
    public bool HasEffect(PassiveEffectData.PassiveEffects passiveEffect)
    {
        // An effect counts only while IsRunning is true, so stopped entries still waiting to be
        // pruned do not count.
        bool hasEffect = PassiveEffects.Exists(x => x.EffectType == passiveEffect && x.IsRunning);
        if (!hasEffect)
        {
            // Check infinite passive list if finite effect was not found
            hasEffect = InfinitePassiveEffects.Exists(x => x.EffectType == passiveEffect && x.IsRunning);
        }
        return hasEffect;
    }

    private void Update()
    {
        // Effects do not advance outside the battle phase, and timed effects do not expire there
        // either.
        if (SimpleSingleton<BattlePhaseManager>.GetInstance.CurrentState == BattlePhaseManager.States.Battle)
        {
            // Permanent effects are only updated; they have no expiry check.
            for (int I = 0; I < InfinitePassiveEffects.Count; I++)
            {
                InfinitePassiveEffects[I].UpdateEffect();
            }

            for (int I = 0; I < PassiveEffects.Count; I++)
            {
                PassiveEffects[I].UpdateEffect();

                // A timed effect is stopped once its remaining time drops to zero or below. Its
                // list entry is removed by the RemoveAll call below, not here.
                if (PassiveEffects[I].TimeRemaining <= 0.0f)
                {
                    stopEffect(PassiveEffects[I]);
                }
            }

            // Drops every timed entry whose IsRunning is false. This covers effects stopped in
            // this frame as well as those stopped earlier through StopAllPassiveEffects.
            PassiveEffects.RemoveAll(x => !x.IsRunning);

            // With nothing left to tick, the component turns itself off until the next launch
            // turns it back on.
            if (PassiveEffects.Count <= 0 && InfinitePassiveEffects.Count <= 0)
            {
                enabled = false;
            }
        }
    }

    /// <summary>
    /// The inspector context-menu actions apply one status effect to this entity, with the entity
    /// as both source and target, through DamageManager.DoStatusEffect. They use DEBUG_EffectTimer
    /// and fixed numbers as arguments.
    /// </summary>
    [ContextMenu("ATK UP")]
    public void DEBUG_ATKUp()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.PARAM_ATK_Up, DEBUG_EffectTimer, 1.0f, 25);
    }

    [ContextMenu("ATK DOWN")]
    public void DEBUG_ATKDown()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.PARAM_ATK_Down, DEBUG_EffectTimer, 1.0f, 25);
    }

    [ContextMenu("DEF UP")]
    public void DEBUG_DEFUp()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.PARAM_DEF_Up, DEBUG_EffectTimer, 1.0f, 25);
    }

    [ContextMenu("DEF DOWN")]
    public void DEBUG_DEFDown()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.PARAM_DEF_Down, DEBUG_EffectTimer, 1.0f, 25);
    }

    [ContextMenu("Speed UP")]
    public void DEBUG_SpeedUP()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.Speed_Up, DEBUG_EffectTimer, DEBUG_EffectTimer, 50);
    }

    [ContextMenu("Speed DOWN")]
    public void DEBUG_SpeedDOWN()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.Speed_Down, DEBUG_EffectTimer, DEBUG_EffectTimer, 50);
    }

    [ContextMenu("STEALTH")]
    public void DEBUG_Stealth()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.Stealth, DEBUG_EffectTimer, 1f, 1f);
    }

    [ContextMenu("Burn")]
    public void DEBUG_Burn()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.Burn, DEBUG_EffectTimer, 0.5f, 5);
    }

    [ContextMenu("Poison")]
    public void DEBUG_Poison()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.Poison, DEBUG_EffectTimer, 1f, 1);
    }

    [ContextMenu("Freeze")]
    public void DEBUG_Freeze()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.Freeze, DEBUG_EffectTimer, 1f, 1);
    }

    [ContextMenu("Stun")]
    public void DEBUG_Stun()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.Stun, DEBUG_EffectTimer, 1f, 1);
    }

    [ContextMenu("Lock skill")]
    public void DEBUG_LockSkill()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.LockSkill, DEBUG_EffectTimer, DEBUG_EffectTimer, 1);
    }

    [ContextMenu("Lock attack")]
    public void DEBUG_LockAttack()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.LockAttack, DEBUG_EffectTimer, DEBUG_EffectTimer, 1);
    }

    [ContextMenu("Lock move")]
    public void DEBUG_LockMove()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.LockMove, DEBUG_EffectTimer, DEBUG_EffectTimer, 1);
    }

    [ContextMenu("Lock dodge")]
    public void DEBUG_LockDodge()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.LockDodge, DEBUG_EffectTimer, DEBUG_EffectTimer, 1);
    }

    [ContextMenu("Lock Character switch")]
    public void DEBUG_LockCharaSwitch()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.LockCharacterSwitch, DEBUG_EffectTimer, DEBUG_EffectTimer, 1);
    }

    [ContextMenu("Disable auto target")]
    public void DEBUG_DisableAutoTarget()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.TargetDisable, DEBUG_EffectTimer, DEBUG_EffectTimer, 1);
    }

    [ContextMenu("Regen")]
    public void DEBUG_Regen()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.Regen, DEBUG_EffectTimer, 2f, DEBUG_EffectTimer);
    }

    [ContextMenu("RegenSP")]
    public void DEBUG_RegenSP()
    {
        SimpleSingleton<DamageManager>.GetInstance.DoStatusEffect(entityController, entityController, PassiveEffectData.PassiveEffects.RegenSP, DEBUG_EffectTimer, 2f, DEBUG_EffectTimer);
    }
}
