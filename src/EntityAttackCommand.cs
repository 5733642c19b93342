/*
 * Wraps the entity's AttackController as a command: starting begins the attack action, each
 * execution advances it against a target, and removal ends the attack.
 */
using UnityEngine;

public class EntityAttackCommand : AEntityCommand
{
    public override float BufferTime
    {
        get { return base.BufferTime * 2; }
    }

    /// <summary>
    /// Any incoming command may interrupt while the attack controller reports AllowCommandOverride.
    /// </summary>
    public override bool IsOverridenByCommand(EntityController entity, EntityCommandController.Command command)
    {
        if (entity.AttackController.AllowCommandOverride)
        {
            return true;
        }
        return base.IsOverridenByCommand(entity, command);
    }

    public override void OnRemoveCommand(EntityController entity)
    {
        base.OnRemoveCommand(entity);
        entity.AttackController.EndAttack();
    }

    #region implemented abstract members of AEntityCommand

    public override bool StartCommand(EntityController entity)
    {
        entity.AttackController.StartAction();

        return base.StartCommand(entity);
    }

    /// <summary>
    /// This overload takes the target directly; EntityMoveAndAttackCommand uses it to keep
    /// attacking a fixed target.
    /// </summary>
    public ActionResult ExecuteCommand(EntityController entity, EntityController target)
    {
        return entity.AttackController.ExecuteAction(target);
    }

    /// <summary>
    /// Ignores param and attacks whatever TargetController holds at this moment, which may be null.
    /// </summary>
    public override ActionResult ExecuteCommand(EntityController entity, CommandParameters param)
    {
        EntityController target = entity.TargetController.Target;

        return ExecuteCommand(entity, target);
    }

    #endregion
}
