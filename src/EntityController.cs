using System.Collections;
using Models;
using UnityEngine;

/// <summary>
/// Hub of one battle entity: finds its controllers on the same object (lazily, so any of them may
/// read another during its own Awake), holds its container and character model, and runs the
/// set-up, warp, respawn and map switch steps that concern all of them.
/// </summary>
public class EntityController : MonoBehaviour
{
    #region Controllers
    private EntityAnimationController _animationController;
    public EntityAnimationController AnimationController
    {
        get { return GetLazy(ref _animationController); }
    }

    private EntityLocomotionController _locomotionController;
    /// <summary>
    /// Null for entities that never move.
    /// </summary>
    public EntityLocomotionController LocomotionController
    {
        get { return GetLazy(ref _locomotionController); }
    }

    private EntityAttackController _attackController;
    public EntityAttackController AttackController
    {
        get { return GetLazy(ref _attackController); }
    }

    private EntitySkillController _skillController;
    public EntitySkillController SkillController
    {
        get { return GetLazy(ref _skillController); }
    }

    private EntityChargeController _chargeController;
    public EntityChargeController ChargeController
    {
        get { return GetLazy(ref _chargeController); }
    }

    private EntityDodgeController _dodgeController;
    public EntityDodgeController DodgeController
    {
        get { return GetLazy(ref _dodgeController); }
    }

    private EntityGuardController _guardController;
    public EntityGuardController GuardController
    {
        get { return GetLazy(ref _guardController); }
    }

    private EntityDestinationController _destinationController;
    public EntityDestinationController DestinationController
    {
        get { return GetLazy(ref _destinationController); }
    }

    private EntityTargetController _targetController;
    public EntityTargetController TargetController
    {
        get { return GetLazy(ref _targetController); }
    }

    private EntityAbilityController _abilityController;
    public EntityAbilityController AbilityController
    {
        get { return GetLazy(ref _abilityController); }
    }

    private EntityCharacteristicsController _characteristicsController;
    public EntityCharacteristicsController CharacteristicsController
    {
        get { return GetLazy(ref _characteristicsController); }
    }

    private EntityInvincibilityController _invincibilityController;
    public EntityInvincibilityController InvincibilityController
    {
        get { return GetLazy(ref _invincibilityController); }
    }

    private EntityKnockbackController _knockbackController;
    public EntityKnockbackController KnockbackController
    {
        get { return GetLazy(ref _knockbackController); }
    }

    private EntityHitboxController _hitboxController;
    public EntityHitboxController HitboxController
    {
        get { return GetLazy(ref _hitboxController); }
    }

    private EntityNetworkController _networkController;
    public EntityNetworkController NetworkController
    {
        get { return GetLazy(ref _networkController); }
    }

    private EntityPassiveEffectController _passiveController;
    public EntityPassiveEffectController PassiveController
    {
        get { return GetLazy(ref _passiveController); }
    }

    private EntityDeathController _deathController;
    public EntityDeathController DeathController
    {
        get { return GetLazy(ref _deathController); }
    }

    private EntityVoiceController _voiceController;
    public EntityVoiceController VoiceController
    {
        get { return GetLazy(ref _voiceController); }
    }

    private EntityUIController _uiController;
    public EntityUIController UIController
    {
        get { return GetLazy(ref _uiController); }
    }

    private EntityModelLoader _modelLoader;
    public EntityModelLoader ModelLoader
    {
        get { return GetLazy(ref _modelLoader); }
    }

    private EntityTriggerDispatcher _eventTriggerDispatcher;
    public EntityTriggerDispatcher EventTriggerDispatcher
    {
        get { return GetLazy(ref _eventTriggerDispatcher); }
    }

    private EntityFXController _fxController;
    /// <summary>
    /// Plays FX on the bones of the loaded model.
    /// </summary>
    public EntityFXController FXController
    {
        get { return GetLazy(ref _fxController); }
    }
    #endregion

    #region Properties
    private Transform _localTransform;
    public Transform LocalTransform
    {
        get
        {
            if (_localTransform == null)
            {
                _localTransform = transform;
            }
            return _localTransform;
        }
    }

    private Rigidbody _rigidBody;
    public Rigidbody RigidBody
    {
        get { return GetLazy(ref _rigidBody); }
    }

    public AEntityContainer Container { get; private set; }
    public BattleCharacterModel ModelCharacter { get; private set; }

    /// <summary>
    /// The element of the character's card; None without a character.
    /// </summary>
    public ApiConstants.CardElements Element
    {
        get { return ModelCharacter != null && ModelCharacter.MasterCard != null ? ModelCharacter.MasterCard.Element : ApiConstants.CardElements.None; }
    }
    #endregion

    private Coroutine forwardRoutine;

    /// <summary>
    /// A component is looked up once, on first use; a missing one stays null and is looked up again.
    /// </summary>
    private T GetLazy<T>(ref T field) where T : Component
    {
        if (field == null)
        {
            field = GetComponent<T>();
        }
        return field;
    }

    protected virtual void Awake()
    {
        _localTransform = transform;
        // The FX controller is the entity's own helper, so every entity gets one.
        if (FXController == null)
        {
            _fxController = gameObject.AddComponent<EntityFXController>();
        }
    }

    #region Set up
    /// <summary>
    /// Called by the loader right after the entity is instantiated, before the model character is set.
    /// </summary>
    public void SetContainer(AEntityContainer container)
    {
        Container = container;
    }

    /// <summary>
    /// Sets the character and runs the initialisers of the controllers that read it: stats, skills,
    /// the HP gauge, and the start-of-life states (spawn invincibility, no charge, no knockback).
    /// </summary>
    public void SetModelCharacter(BattleCharacterModel modelCharacter)
    {
        ModelCharacter = modelCharacter;

        if (CharacteristicsController != null)
        {
            CharacteristicsController.SetUserCharacter(modelCharacter);
        }

        if (SkillController != null)
        {
            SkillController.InitializeSkillController();
        }

        if (UIController != null)
        {
            UIController.Initialize();
        }

        ResetStates();
    }

    private void ResetStates()
    {
        if (InvincibilityController != null)
        {
            InvincibilityController.Reset();
        }

        if (ChargeController != null)
        {
            ChargeController.Reset();
        }

        if (KnockbackController != null)
        {
            KnockbackController.StopKnockback();
        }
    }
    #endregion

    #region States
    /// <summary>
    /// False when destroyed, inactive, or (when checkDead) dead.
    /// </summary>
    public bool IsValid(bool checkDead = true)
    {
        if (this == null || !isActiveAndEnabled)
        {
            return false;
        }

        if (checkDead && DeathController != null && DeathController.IsDead)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// An entity acts only when alive, not knocked back and not locked by its container.
    /// </summary>
    public bool CanExecuteAction()
    {
        if (!IsValid())
        {
            return false;
        }

        if (KnockbackController != null && KnockbackController.IsInKnockback)
        {
            return false;
        }

        if (Container != null && Container.Input != null && Container.Input.IsActionLocked)
        {
            return false;
        }

        return true;
    }
    #endregion

    #region Transform
    public void SetForward(Vector3 forward)
    {
        SetForward(forward, 0f);
    }

    /// <summary>
    /// Faces the flattened direction, at once or turning over damping seconds; a zero direction is ignored.
    /// </summary>
    public void SetForward(Vector3 forward, float damping)
    {
        forward.y = 0f;
        if (forward.sqrMagnitude <= float.Epsilon)
        {
            return;
        }
        forward.Normalize();

        if (forwardRoutine != null)
        {
            StopCoroutine(forwardRoutine);
            forwardRoutine = null;
        }

        if (damping <= 0f || !gameObject.activeInHierarchy)
        {
            LocalTransform.rotation = Quaternion.LookRotation(forward, Vector3.up);
        }
        else
        {
            forwardRoutine = StartCoroutine(SetForward_IE(forward, damping));
        }
    }

    private IEnumerator SetForward_IE(Vector3 forward, float damping)
    {
        Quaternion from = LocalTransform.rotation;
        Quaternion to = Quaternion.LookRotation(forward, Vector3.up);
        float time = 0f;

        while (time < damping)
        {
            time += Time.deltaTime;
            LocalTransform.rotation = Quaternion.Slerp(from, to, Mathf.Clamp01(time / damping));
            yield return null;
        }

        LocalTransform.rotation = to;
        forwardRoutine = null;
    }

    public void WarpToPosition(Vector3 position, Vector3 forward)
    {
        if (LocomotionController != null)
        {
            LocomotionController.WarpToPosition(position);
        }
        else
        {
            LocalTransform.position = position;
        }

        SetForward(forward);
    }
    #endregion

    #region Life cycle
    /// <summary>
    /// Brings the entity back with full stats; the death controller tells the listeners.
    /// </summary>
    public void Respawn()
    {
        if (CharacteristicsController != null)
        {
            CharacteristicsController.Reset();
        }

        if (AnimationController != null)
        {
            AnimationController.Reset();
        }

        ResetStates();

        if (DeathController != null)
        {
            DeathController.Respawn();
        }
    }

    /// <summary>
    /// Drops any running action before the map is unloaded.
    /// </summary>
    public void OnStartMapSwitch()
    {
        if (ChargeController != null)
        {
            ChargeController.ReleaseCharge();
        }

        if (DestinationController != null)
        {
            DestinationController.StopMove();
        }

        if (KnockbackController != null)
        {
            KnockbackController.StopKnockback();
        }
    }

    /// <summary>
    /// The entity arrives on the new map standing still.
    /// </summary>
    public void OnEndMapSwitch()
    {
        if (LocomotionController != null)
        {
            LocomotionController.ResetAnimatorValues();
        }

        if (RigidBody != null && !RigidBody.isKinematic)
        {
            RigidBody.velocity = Vector3.zero;
        }
    }
    #endregion
}
