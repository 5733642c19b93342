/*
 * Player command that attacks a nearby target if there is one, and otherwise walks toward the
 * directional arrow's target. On the first execution it forces a target refresh and falls back to
 * the closest essential enemy. If that finds a target, it starts the inner
 * EntityMoveAndAttackCommand and stays in Attacking. Removal forwards to that inner command and
 * stops any movement.
 */
using UnityEngine;

public class EntityPlayerAttackOrMoveCommand : AEntityCommand
{
    public enum State
    {
        None,
        Attacking,
    }
    State state;

    public EntityMoveAndAttackCommand AttackCommand = new EntityMoveAndAttackCommand();

    EntityController CurrentTarget;

    /// <summary>
    /// Before attacking, any command other than this same instance interrupts. While attacking, the
    /// inner command decides.
    /// </summary>
    public override bool IsOverridenByCommand(EntityController entity, EntityCommandController.Command command)
    {
        if (state == State.Attacking)
        {
            return AttackCommand.IsOverridenByCommand(entity, command);
        }

        return command.EntityCommand != this;
    }

    public override bool StartCommand(EntityController entity)
    {
        state = State.None;
        return base.StartCommand(entity);
    }

    public override void OnRemoveCommand(EntityController entity)
    {
        base.OnRemoveCommand(entity);
        if (state == State.Attacking)
        {
            AttackCommand.OnRemoveCommand(entity);
        }

        if (entity.DestinationController != null)
        {
            entity.DestinationController.StopMove();
        }
    }

    public override ActionResult ExecuteCommand(EntityController entity, CommandParameters param)
    {
        if (state == State.None)
        {
            entity.TargetController.DoTargetUpdate(true);

            EntityController target = entity.TargetController.Target;
            if (target == null)
            {
                target = SimpleSingleton<EnemyManager>.GetInstance.GetClosestEssentialEnemyFromPos(entity.LocalTransform.position);
            }

            CurrentTarget = target;

            if (CurrentTarget != null)
            {
                AttackCommand.StartCommand(entity);
                state = State.Attacking;
            }
        }

        if (state == State.Attacking)
        {
            //If we've already starting moving to a target, we need to validate that it's still valid.
            if (AttackCommand.IsMoving)
            {
                var newTarget = entity.TargetController.Target;
                // Switching is allowed only during the approach; once the inner attack has
                // started, the target is kept. A null TargetController target also keeps the
                // current one. StartCommand resets the inner state so it re-approaches the new
                // target.
                if (newTarget != null && newTarget != CurrentTarget)
                {
                    CurrentTarget = newTarget;
                    AttackCommand.StartCommand(entity);
                }
            }

            return AttackCommand.ExecuteCommand(entity, param, CurrentTarget);
        }


        // Reached only when no target was found. The entity walks to the arrow target, passing 0.5
        // as the range. The result is Failure if there is no arrow target or no
        // DestinationController.
        Transform arrowTarget = DirectionalArrowController.GetTargetTransform(entity.LocalTransform);
        if (arrowTarget != null && entity.DestinationController != null)
        {
            return entity.DestinationController.SetDestination(arrowTarget, .5f);
        }

        return ActionResult.Failure;
    }
}
