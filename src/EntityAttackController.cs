/*
 * Runs an entity's attack combos as a polled action and turns animation events into hits. A
 * command calls ExecuteAction repeatedly. The first call in state None sets the combo index, fires
 * the Attack trigger, turns toward the target and sends a network action, and later calls report
 * InProgress. When animation events move State to End the result is Success, and when a knockback
 * moves it to Cancelled the result is Failure. Animation events from the animation controller also
 * activate and deactivate hitboxes and visual hitboxes, launch the current attack, open the
 * command-override window, and end or reset the combo.
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(EntityController))]
public class EntityAttackController : MonoBehaviour
{
    // controlled manually through the animator
    public enum AttackStates
    {
        None,
        Attack,
        End,
        Cancelled,
    }

    private EntityController entityController;
    /// <summary>
    /// Target of the latest ExecuteAction call, passed to CurrentAttack.DoAttack on LaunchAttack
    /// events.
    /// </summary>
    private EntityController Target;
    public AttackStates State { get; private set; }
    public bool AllowCommandOverride { get; private set; }

    /// <summary>
    /// Index of the last combo step started. While it is -1 the next automatic step is 0, and
    /// ResetCombo events set it back to -1.
    /// </summary>
    private int currentComboIndex = -1;

    private AAttack CurrentAttack;
    /// <summary>
    /// Reused buffer for the overlap query; at most 20 colliders are looked at per check.
    /// </summary>
    private Collider[] rangeColliders = new Collider[20];

    private AttackHolder AttackHolder
    {
        // Read through the loaded model's infos each time, so it always reflects the model
        // currently loaded.
        get { return entityController.ModelLoader.ModelInfos.ModelAttackInfos.AttackHolder; }
    }
    public float InitialRange
    {
        get
        {
            return entityController.ModelLoader.ModelInfos.ModelAttackInfos.InitialRange;
        }
    }
    public float InitialRangeAngle
    {
        get
        {
            return entityController.ModelLoader.ModelInfos.ModelAttackInfos.InitialRangeAngle;
        }
    }

    private const float DirectionDamping = .05f;

    private void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    private void Start()
    {
        entityController.AnimationController.OnAnimationEvent += OnAnimationEvent;

        if (entityController.KnockbackController != null)
        {
            // A knockback cancels the attack in progress.
            entityController.KnockbackController.OnStartKnockback += CancelAttack;
        }
    }   

    public static EntityHitboxController.Hitboxes GetHitBoxType(AnimationEvent animEvent)
    {
        // The hitbox enum value is carried in the event's float parameter and rounded first, so
        // 1.9999 becomes hitbox 2.
        var hitboxIndex = (int)Mathf.Round(animEvent.floatParameter);
        var hitboxType = (EntityHitboxController.Hitboxes)(hitboxIndex);
        return hitboxType;
    }

    public static int GetAttackIndex(AnimationEvent animEvent)
    {
        var attackIndex = animEvent.intParameter;
        return attackIndex;
    }

    /// <summary>
    /// Called from animation events.
    /// All of the properties should be set in the animation events.
    /// </summary>
    private void DoAttack(AnimatorEventDispatcher.AnimEvents animEventType, AnimationEvent animEvent)
    {
        if (this.AttackHolder == null)
            return;
        
        var attackIndex = GetAttackIndex(animEvent);
        // CurrentAttack is overwritten before the null check, so a missing attack for this index
        // clears it.
        CurrentAttack = this.AttackHolder.GetAttackForType(attackIndex);

        if (CurrentAttack == null)
            return;

        // StartHitAttack arms a hitbox of the given type with the attack. The only other event
        // OnAnimationEvent sends here is LaunchAttack, which runs the attack directly against
        // Target.
        if (animEventType == AnimatorEventDispatcher.AnimEvents.StartHitAttack)
        {
            var hitboxType = GetHitBoxType(animEvent);
            var hitbox = entityController.HitboxController.GetAvailableHitbox(hitboxType);

            if (hitbox != null)
            {
                hitbox.Activate(CurrentAttack, hitboxType);
            }
        }

        else
        {            
            CurrentAttack.DoAttack(entityController, Target);
        }
    }

    private void DisplayCollider(AnimationEvent animEvent)
    {
        var hitboxType = GetHitBoxType(animEvent);
        var hitbox = entityController.HitboxController.GetAvailableVisualHitbox(hitboxType);

        if (hitbox != null)
        {            
            hitbox.Activate(hitboxType);
        }
    }

    public void EndAttack()
    {
        // Acts only from Attack, so repeated end events do nothing more. It drops all hitboxes,
        // cancels the attack and closes the override window.
        if (State == AttackStates.Attack)
        {
            entityController.HitboxController.DeactivateAllHitboxes();

            if (CurrentAttack != null)
                CurrentAttack.Cancel();


            AllowCommandOverride = false;
            State = AttackStates.End;
        }
    }

    public void CancelAttack()
    {
        // Clears the Attack trigger first, so a trigger that is still pending cannot start the
        // animation after the cancel.
        entityController.AnimationController.ResetAttack();
        EndAttack();

        // Both a running attack, which EndAttack has just moved to End, and one already at End but
        // not yet collected by ExecuteAction become Cancelled. ExecuteAction then returns Failure
        // instead of Success.
        if (State == AttackStates.End)
        {
            State = AttackStates.Cancelled;
        }
    }

    private void OnAnimationEvent(AnimatorEventDispatcher.AnimEvents animEventType, AnimationEvent animEvent)
    {
        if (animEventType == AnimatorEventDispatcher.AnimEvents.ShowVisualCollider)
        {
            DisplayCollider(animEvent);
        }


        // hide a visual hitbox
        else if (animEventType == AnimatorEventDispatcher.AnimEvents.HideVisualCollider)
        {
            var hitboxType = GetHitBoxType(animEvent);
            var hitboxes = entityController.HitboxController.GetActiveVisualHitboxes(hitboxType);
            for (int i = 0; i < hitboxes.Count; i++)
            {
                if (hitboxes[i] != null)
                {
                    hitboxes[i].Deactivate();
                }
            }
        }


        // These checks are separate ifs, independent of the visual-collider branch above.
        if (animEventType == AnimatorEventDispatcher.AnimEvents.StartHitAttack ||
           animEventType == AnimatorEventDispatcher.AnimEvents.LaunchAttack)
        {
            DoAttack(animEventType, animEvent);
        }


        // Stop hitting with a hitbox
        if (animEventType == AnimatorEventDispatcher.AnimEvents.StopHitAttack)
        {
            var hitboxType = GetHitBoxType(animEvent);
            var hitboxes = entityController.HitboxController.GetActiveHitboxes(hitboxType);
            for (int i = 0; i < hitboxes.Count; i++)
            {
                if (hitboxes[i] != null)
                {
                    hitboxes[i].Deactivate();
                }
            }
        }

        // The override window opens only during an active attack, so an event arriving after End
        // or after a cancel is ignored.
        if (animEventType == AnimatorEventDispatcher.AnimEvents.AllowCommandOverride &&
            State == AttackStates.Attack)
        {
            AllowCommandOverride = true;
        }

        if (animEventType == AnimatorEventDispatcher.AnimEvents.EndCommand_Attack)
        {
            EndAttack();
        }

        if (animEventType == AnimatorEventDispatcher.AnimEvents.ResetCombo)
        {
            // Clears the combo, so the next ExecuteAction without an explicit index starts again
            // at step 0.
            currentComboIndex = -1;
            EndAttack();
        }
    }

    private bool IsInRange(EntityController target, float range)
    {
        bool isInRange = false;

        if (target != null && entityController.LocalTransform != null)
        {
            // The overlap uses only the target's layer as its mask. A collider counts when its
            // rigidbody is the target's and the direction to the target lies within
            // InitialRangeAngle degrees of this entity's forward.
            var count = Physics.OverlapSphereNonAlloc(entityController.LocalTransform.position, range, rangeColliders,
                1 << target.gameObject.layer);

            for (int i = 0; i < count; i++)
            {
                if (!isInRange)
                {
                    if (rangeColliders[i] != null &&
                        rangeColliders[i].attachedRigidbody == target.RigidBody)
                    {
                        var rayDir = target.LocalTransform.position - entityController.LocalTransform.position;
                        var result = Vector3.Angle(entityController.LocalTransform.forward, rayDir.normalized);

                        if (result <= InitialRangeAngle)
                        {
                            isInRange = true;
                        }
                    }
                }

                // Every returned buffer slot is cleared, even after a match, so no collider
                // reference is kept between checks.
                rangeColliders[i] = null;
            }
        }

        return isInRange;
    }

    public bool IsInShortRange(EntityController target)
    {
        return IsInRange(target, InitialRange);
    }

    public void StartAction()
    {
        // Called before a new attack action so that ExecuteAction starts from None.
        State = AttackStates.None;
        AllowCommandOverride = false;
    }

    public AEntityCommand.ActionResult ExecuteAction(EntityController target)
    {
        return ExecuteAction(target, -1);
    }

    public AEntityCommand.ActionResult ExecuteAction(EntityController target, int attackIndex)
    {
        var result = AEntityCommand.ActionResult.InProgress;

        // Fails at once, without touching State, when the entity cannot act or attacking is
        // locked.
        if (!entityController.CanExecuteAction() || !entityController.AbilityController.CanAttack)
            return AEntityCommand.ActionResult.Failure;

        Target = target;

        if (State == AttackStates.None)
        {
            // Example: with ComboCount 3 and no explicit index, successive attacks use 0, 1 and 2,
            // and the fourth gets 3 and fails. An explicit index replaces the automatic step.
            currentComboIndex = attackIndex != -1 ? attackIndex : currentComboIndex + 1;

            // The new index is already stored when this fails, and State stays None.
            if (currentComboIndex >= this.AttackHolder.ComboCount)
            {
                return AEntityCommand.ActionResult.Failure;
            }

            // set indices
            entityController.AnimationController.SetAttackIndex(currentComboIndex);

            State = AttackStates.Attack;
            entityController.AnimationController.SetAttack();

            // Turns toward the target with damping only when auto-targeting is not locked.
            if (Target != null && entityController.AbilityController.CanAutoTarget)
            {
                // update forward direction
                Vector3 forward = Target.LocalTransform.position - entityController.LocalTransform.position;
                entityController.SetForward(forward, DirectionDamping);
            }

            // send network action
            entityController.NetworkController.SendAction_Attack(entityController.LocalTransform.position, entityController.LocalTransform.forward, currentComboIndex);
        }

        // Checked after the start block, so the call that starts the attack itself returns
        // InProgress.
        if (State == AttackStates.End)
        {
            State = AttackStates.None;
            result = AEntityCommand.ActionResult.Success;
        }
        else if (State == AttackStates.Cancelled)
        {
            State = AttackStates.None;
            result = AEntityCommand.ActionResult.Failure;
        }

        return result;
    }
}
