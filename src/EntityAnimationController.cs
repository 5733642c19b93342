/*
 * Drives an entity's Animator. Parameter names are hashed once in Awake, while the Animator itself
 * arrives only when the model loader reports a loaded model, and every setter does nothing until
 * that Animator exists and is initialized. Other components call the public setters to raise
 * triggers and set bools, ints and floats. They also subscribe to OnAnimationEvent, which forwards
 * events from the model's AnimatorEventDispatcher, and to OnAnimatorMoveEvent, which fires through
 * the model's AnimatorRootMove. Playback speed is a base speed times a clamped speed factor, and
 * stop motion drives the base speed to zero for a while.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(EntityController))]
public class EntityAnimationController : MonoBehaviour
{
    private EntityController entityController;
    public Animator Animator { get; private set; }
    public bool IsInitialized { get; private set; }

    public AnimatorRootMove AnimatorRootMove { get; private set; }
    public event Action OnAnimatorMoveEvent;
    public float ForwardMoveValue { get; private set; }

    public enum DodgeTypes
    {
        Forward, Back, Left, Right
    }

    #region ANIMATOR VALUES

    private const string STAG_Locomotion = "LocomotionTag";
    private int TAG_Locomotion;

    public const string SFLOAT_ForwardRatio = "ForwardRatio";
    private int FLOAT_ForwardRatio;

    public const string SFLOAT_ABSMoveValue = "ABSMoveValue";
    private int FLOAT_ABSMoveValue;

    public const string SFLOAT_ChargeLevel = "ChargeLevel";
    private int FLOAT_ChargeLevel;

    private const string STRIGGER_Attack = "Attack";
    private int TRIGGER_Attack;

    private const string STRIGGER_Death = "Death";
    private int TRIGGER_Death;

    private const string STRIGGER_Knockback = "Knockback";
    private int TRIGGER_Knockback;

    private const string STRIGGER_Reset = "Reset";
    private int TRIGGER_Reset;

    private const string SBOOL_IsInSwipeAction = "IsInSwipeAction";
    private int BOOL_IsInSwipeAction;

    private const string SBOOL_UseSwipeAttack = "UseSwipeAttack";
    private int BOOL_UseSwipeAttack;

    private const string SBOOL_IsDead = "IsDead";
    private int BOOL_IsDead;

    private const string SBOOL_IsFlyingOffscreen = "IsFlyingOffscreen";
    private int BOOL_IsFlyingOffscreen;

    private const string SBOOL_IsStunned = "IsStunned";
    private int BOOL_IsStunned;

    private const string SBOOL_IsCharging = "IsCharging";
    private int BOOL_IsCharging;

    private const string SINT_AttackIndex = "AttackIndex";
    private int INT_AttackIndex;

    private const string SINT_SkillIndex = "SkillIndex";
    private int INT_SkillIndex;

    private const string SFLOAT_LocomotionSpeed = "LocomotionSpeed";
    private int FLOAT_LocomotionSpeed;

    #endregion

    public event Action<AnimatorEventDispatcher.AnimEvents, AnimationEvent> OnAnimationEvent;

    /// <summary>
    /// Bounds applied to SpeedFactor only when it is pushed to the Animator; the stored factor
    /// itself is not clamped.
    /// </summary>
    private const float MinSpeedFactor = .5f;
    private const float MaxSpeedFactor = 1.5f;

    private float _speedFactor = 1.0f;
    private float _animatorSpeed = 1.0f;
    public float SpeedFactor
    {
        get { return _speedFactor; }
        set 
        {
            _speedFactor = value;
            // The self-assignment re-runs the Speed setter, so a new factor reaches Animator.speed
            // immediately.
            Speed = Speed;
        }
    }
    public float Speed
    {
        get { return _animatorSpeed; }
        private set
        {
            _animatorSpeed = value;
            if (Animator != null)
                Animator.speed = _animatorSpeed * Mathf.Clamp(SpeedFactor, MinSpeedFactor, MaxSpeedFactor);
        }
    }

    private bool _applyRootMotion = true;
    public bool ApplyRootMotion
    {
        get { return _applyRootMotion; }
        set
        {
            _applyRootMotion = value;
            if (Animator != null)
                Animator.applyRootMotion = true;
        }
    }

    private void Awake()
    {
        // Caches the sibling EntityController and converts every parameter and tag name to the
        // integer id the setters use, so the ids exist before OnEnable and Start run.
        entityController = GetComponent<EntityController>();

        TAG_Locomotion = Animator.StringToHash(STAG_Locomotion);

        FLOAT_ForwardRatio = Animator.StringToHash(SFLOAT_ForwardRatio);
        FLOAT_ABSMoveValue = Animator.StringToHash(SFLOAT_ABSMoveValue);
        FLOAT_ChargeLevel = Animator.StringToHash(SFLOAT_ChargeLevel);

        TRIGGER_Attack = Animator.StringToHash(STRIGGER_Attack);
        TRIGGER_Death = Animator.StringToHash(STRIGGER_Death);
        TRIGGER_Knockback = Animator.StringToHash(STRIGGER_Knockback);
        TRIGGER_Reset = Animator.StringToHash(STRIGGER_Reset);

        BOOL_IsDead = Animator.StringToHash(SBOOL_IsDead);
        BOOL_IsInSwipeAction = Animator.StringToHash(SBOOL_IsInSwipeAction);
        BOOL_UseSwipeAttack = Animator.StringToHash(SBOOL_UseSwipeAttack);
        BOOL_IsFlyingOffscreen = Animator.StringToHash(SBOOL_IsFlyingOffscreen);
        BOOL_IsStunned = Animator.StringToHash(SBOOL_IsStunned);
        BOOL_IsCharging = Animator.StringToHash(SBOOL_IsCharging);

        INT_SkillIndex = Animator.StringToHash(SINT_SkillIndex);
        INT_AttackIndex = Animator.StringToHash(SINT_AttackIndex);

        FLOAT_LocomotionSpeed = Animator.StringToHash(SFLOAT_LocomotionSpeed);
    }

    private void Start()
    {
        // Subscribed here, after Awake has cached entityController. OnModelLoaded is the only
        // place Animator gets assigned.
        entityController.ModelLoader.AddModelLoadedEvent(OnModelLoaded);
    }

    private void OnEnable()
    {
        // Unity calls OnEnable before Start, so on the first enable Animator is still null and
        // Reset's setters do nothing. OnModelLoaded applies the locomotion speed and swipe flag
        // itself once the model exists.
        Reset();
    }

    public void Reset()
    {
        // Skipped while the object is inactive in the hierarchy. Otherwise it puts the Animator
        // back to its starting parameters: reset trigger, skill index -1, not dead and not
        // charging.
        if (gameObject.activeInHierarchy)
        {
            SetResetTrigger();
            ResetSkill();
            SetIsDead(false);
            SetCharge(false);
            SetLocomotionSpeed();
            SetUseSwipeAttack();
        }
    }

    private void SetLocomotionSpeed()
    {
        // Needs both a locomotion controller and model infos; without them the Animator keeps its
        // current LocomotionSpeed.
        if (entityController.LocomotionController != null && entityController.ModelLoader.ModelInfos != null)
        {
            SetFloatValue(FLOAT_LocomotionSpeed, entityController.ModelLoader.ModelInfos.LocomotionSpeedFactor);
        }
    }

    private void SetUseSwipeAttack()
    {
        if (entityController.ModelLoader.ModelInfos != null && entityController.ModelLoader.ModelInfos.ModelAbilityInfos != null)
        {
            // Only ever sets the flag to true. When the model cannot swipe, the bool is left as it
            // is.
            if (entityController.ModelLoader.ModelInfos.ModelAbilityInfos.CanUseSwipeAttack)
            {
                SetBoolValue(BOOL_UseSwipeAttack, true);
            }
        }
    }

    public void SetResetTrigger()
    {
        SetTrigger(TRIGGER_Reset);
    }

    private void OnModelLoaded(ModelInfos modelInfos)
    {
        if (modelInfos != null)
        {
            // Animator is replaced on every load, and each load also subscribes
            // dispatchAnimationEvent to the new model's dispatcher.
            Animator = modelInfos.Animator;

            if (Animator != null)
            {
                Animator.logWarnings = false;
                // InitAnimator does its setup only once, guarded by IsInitialized. A later model's
                // Animator is assigned here but is not hooked to its root-move component.
                InitAnimator();
            }

            if (modelInfos.AnimatorEventDispatcher != null)
            {
                modelInfos.AnimatorEventDispatcher.OnAnimationEvent += dispatchAnimationEvent;
            }

            SetLocomotionSpeed();
            SetUseSwipeAttack();
        }
    }

    private void dispatchAnimationEvent(AnimatorEventDispatcher.AnimEvents animEventType, AnimationEvent animEvent)
    {
        // Relays dispatcher events unchanged to OnAnimationEvent subscribers, such as the attack
        // controller.
        if (OnAnimationEvent != null)
        {
            OnAnimationEvent(animEventType, animEvent);
        }
    }

    private void OnAnimatorMove()
    {
        // Root-motion work happens only when both the local flag and the Animator's own
        // applyRootMotion are on.
        if (_applyRootMotion && Animator.applyRootMotion)
        {
            // Scale is copied onto the loaded model only when the root-move component asks for it
            // and the value is above zero, so a zero scale never collapses the model.
            if (AnimatorRootMove.UpdateRootScale && AnimatorRootMove.Scale > float.Epsilon)
            {
                entityController.ModelLoader.LoadedModel.transform.localScale = Vector3.one*AnimatorRootMove.Scale;
            }

            if (OnAnimatorMoveEvent != null)
                OnAnimatorMoveEvent();
        }
    }

    private void InitAnimator()
    {
        if (Animator != null && !IsInitialized)
        {
            IsInitialized = true;

            // These self-assignments push values stored before the Animator existed onto it now.
            ApplyRootMotion = ApplyRootMotion;
            Speed = Speed;

            // OnAnimatorMove is reached through this component's event, which is subscribed here
            // once.
            AnimatorRootMove = Animator.GetComponent<AnimatorRootMove>();
            if (AnimatorRootMove != null)
            {
                AnimatorRootMove.OnAnimatorMoveEvent += OnAnimatorMove;
            }
        }
    }

    public void SetAnimSpeed(float speed)
    {
        Speed = speed;
    }

    private float stopMotionDuration = 0f;
    /// <summary>
    /// Durations add up, and only one coroutine runs. A 0.1 second call followed by a 0.05 second
    /// call while the first is active keeps the animation frozen for about 0.15 seconds in total.
    /// </summary>
    public void DoStopMotion(float duration)
    {
        stopMotionDuration += duration;

        if (!IsInStopMotion && stopMotionDuration > float.Epsilon)
            StartCoroutine(StopMotion_IE());
    }
    public bool IsInStopMotion { get; private set; }
    /// <summary>
    /// Freezes by setting the base speed to 0 and counts the remaining duration down by
    /// TimeManager.DeltaTime each frame. It then sets the base speed to 1.
    /// </summary>
    private IEnumerator StopMotion_IE()
    {
        IsInStopMotion = true;
        SetAnimSpeed(0f);

        while (stopMotionDuration > 0f)
        {
            stopMotionDuration -= TimeManager.DeltaTime;
            yield return null;
        }

        SetAnimSpeed(1f);
        IsInStopMotion = false;
        yield break;
    }

    #region FLOAT

    /// <summary>
    /// Every setter in these regions checks both that the Animator has been assigned and that Unity
    /// reports it initialized, so calls made before the model loads are dropped.
    /// </summary>
    private void SetFloatValue(int hashID, float value)
    {
        if (Animator != null && Animator.isInitialized)
        {
            Animator.SetFloat(hashID, value);
        }
    }

    #endregion

    #region BOOL

    private void SetBoolValue(int hashID, bool value)
    {
        if (Animator != null && Animator.isInitialized)
        {
            Animator.SetBool(hashID, value);
        }
    }

    #endregion

    #region INT

    private void SetIntValue(int hashID, int value)
    {
        if (Animator != null && Animator.isInitialized)
        {
            Animator.SetInteger(hashID, value);
        }
    }

    #endregion

    #region TRIGGER

    private void SetTrigger(int triggerID)
    {
        if (Animator != null && Animator.isInitialized)
        {
            Animator.SetTrigger(triggerID);
        }
    }

    private void ResetTrigger(int triggerID)
    {
        if (Animator != null && Animator.isInitialized)
        {
            Animator.ResetTrigger(triggerID);
        }
    }

    #endregion

    #region LOCOMOTION

    public bool IsInLocomotionState()
    {
        if (Animator != null && Animator.isInitialized)
        {
            // Reads only the current state of layer 0. A state counts as locomotion when its tag
            // is LocomotionTag, and the method returns false before the Animator is ready.
            return Animator.GetCurrentAnimatorStateInfo(0).tagHash == TAG_Locomotion;
        }

        return false;
    }

    public void SetMoveValues(float forwardValue, float turnValue, float dampValue)
    {
        // Skipped while Speed is zero, as during stop motion, so ForwardMoveValue keeps its last
        // value until playback resumes.
        if (Animator != null && Animator.isInitialized && Speed > 0f)
        {
            ForwardMoveValue = forwardValue;
            // Damped write: the animator eases ForwardRatio toward forwardValue over dampValue
            // seconds, using this frame's delta time.
            Animator.SetFloat(FLOAT_ForwardRatio, forwardValue, dampValue, Time.deltaTime);
            // Abs of each before summing, so opposite forward and turn values still add up; for
            // example 0.5 and -0.5 give 1.
            Animator.SetFloat(FLOAT_ABSMoveValue, Mathf.Abs(forwardValue) + Mathf.Abs(turnValue));
        }
    }

    #endregion

    #region CHARGE

    public void SetCharge(bool isCharging)
    {
        SetBoolValue(BOOL_IsCharging, isCharging);
    }

    public void SetChargeLevel(int chargeLevel)
    {
        // The int level is written into a float parameter.
        SetFloatValue(FLOAT_ChargeLevel, chargeLevel);
    }

    #endregion

    #region SWIPE ACTION

    public void SetSwipeAction(bool swipeAction)
    {
        SetBoolValue(BOOL_IsInSwipeAction, swipeAction);
    }

    #endregion

    #region ATTACK

    public void SetAttack()
    {
        SetTrigger(TRIGGER_Attack);
    }

    public void SetAttackIndex(int attackIndex)
    {
        SetIntValue(INT_AttackIndex, attackIndex);
    }

    public void ResetAttackIndex()
    {
        // Writes -1 as the reset value; ExecuteAction's automatic combo steps start at 0.
        SetIntValue(INT_AttackIndex, -1);
    }

    public void ResetAttack()
    {
        ResetTrigger(TRIGGER_Attack);
    }

    #endregion

    #region DEATH

    public void SetDeath()
    {
        SetTrigger(TRIGGER_Death);
    }

    public void SetIsDead(bool isDead)
    {
        SetBoolValue(BOOL_IsDead, isDead);
    }

    #endregion

    public void SetKnockback()
    {
        SetTrigger(TRIGGER_Knockback);
    }

    public void SetStunned(bool isStunned)
    {
        SetBoolValue(BOOL_IsStunned, isStunned);
    }

    #region SKILL

    public void SetSkill(int skillIndex)
    {
        SetIntValue(INT_SkillIndex, skillIndex);
    }

    public void ResetSkill()
    {
        // Uses the same -1 reset value as ResetAttackIndex. Reset calls this on every enable.
        SetIntValue(INT_SkillIndex, -1);
    }
    #endregion

    #region FLYING

    public void SetFlying(bool isFlyingOffscreen)
    {
        SetBoolValue(BOOL_IsFlyingOffscreen, isFlyingOffscreen);
    }

    #endregion
}
