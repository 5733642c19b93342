/*
 * Approaches a target until it is within short attack range, then hands off to an inner
 * EntityAttackCommand. Each ExecuteCommand either returns InProgress while walking or runs the
 * attack. Once the attack has started, LastAttackResult is no longer None, and later calls go
 * straight to the attack with the stored Target. StartCommand must run before each new use to
 * reset that state, since the instance is reused.
 */
using UnityEngine;

public class EntityMoveAndAttackCommand : AEntityCommand
{
    /// <summary>
    /// Reset at the start of each execution, and true only after SetDestination returned
    /// InProgress.
    /// </summary>
    public bool IsMoving { get; private set; }

    private EntityController Target;

    public EntityAttackCommand AttackCommand = new EntityAttackCommand();

    private ActionResult LastAttackResult = ActionResult.None;

    public override float BufferTime
    {
        get { return base.BufferTime * 2; }
    }

    bool CheckFailure(EntityController entity)
    {
        if (entity == null)
        {
            return true;
        }

        if (entity.AttackController == null)
        {
            return true;
        }

        if (entity.KnockbackController.IsInKnockback)
        {
            return true;
        }

        if (!entity.CanExecuteAction())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// While walking, anything but an attack interrupts. Once attacking, the inner attack's rule
    /// applies.
    /// </summary>
    public override bool IsOverridenByCommand(EntityController entity, EntityCommandController.Command command)
    {
        if (IsMoving && command.playerAction != EntityCommandController.PlayerActions.Attack)
        {
            return true;
        }
        if (!IsMoving && AttackCommand.IsOverridenByCommand(entity, command))
        {
            return true;
        }

        return base.IsOverridenByCommand(entity, command);
    }

    /// <summary>
    /// Returns Failure when the target is missing or invalid or the entity has no
    /// DestinationController. Otherwise it passes through SetDestination's result.
    /// </summary>
    ActionResult AutoMoveToTarget(EntityController entity, EntityController target, float range)
    {
        if (target != null && target.IsValid() && entity.DestinationController != null)
        {
            var retVal = entity.DestinationController.SetDestination(target.LocalTransform, range);
            return retVal;
        }

        return ActionResult.Failure;
    }

    public override void OnRemoveCommand(EntityController entity)
    {
        base.OnRemoveCommand(entity);
        // Only movement is stopped here.
        if (IsMoving)
        {
            entity.DestinationController.StopMove();
        }
    }

    public override bool StartCommand(EntityController entity)
    {
        Target = null;
        LastAttackResult = ActionResult.None;

        return base.StartCommand(entity);
    }

    #region implemented abstract members of AEntityCommand

    public override ActionResult ExecuteCommand(EntityController entity, CommandParameters param)
    {
        return ExecuteCommand(entity, param, entity.TargetController.Target);
    }

    public ActionResult ExecuteCommand(EntityController entity, CommandParameters param, EntityController target)
    {
        IsMoving = false;

        // The target is chosen and the range checked only before the attack starts. Afterwards the
        // target argument is ignored.
        if (LastAttackResult == ActionResult.None)
        {
            Target = target;
            if (Target != null && Target.IsValid())
            {
                bool inRange = entity.AttackController.IsInShortRange(Target);
                if (!inRange)
                {
                    // A move result other than InProgress falls through and starts the attack
                    // where the entity stands. A missing or invalid target also goes straight to
                    // the attack.
                    var moveResult = AutoMoveToTarget(entity, Target, entity.AttackController.InitialRange);
                    IsMoving = moveResult == ActionResult.InProgress;
                    if (moveResult == ActionResult.InProgress)
                    {
                        // LastAttackResult stays None, so the next call takes the target argument
                        // again and rechecks the range from scratch.
                        return moveResult;
                    }
                }
            }

            AttackCommand.StartCommand(entity);
        }

        LastAttackResult = AttackCommand.ExecuteCommand(entity, Target);

        return LastAttackResult;
    }

    #endregion
}
