/*
 * Runs a dodge through the entity's DodgeController in the direction carried by Vector3Param, and
 * ends the dodge when the command is removed.
 */
using UnityEngine;

public class EntityDodgeCommand : AEntityCommand
{
    public override float BufferTime
    {
        get { return base.BufferTime * 2; }
    }

    /// <summary>
    /// In the AllowOverride state any command except another dodge interrupts, so dodges cannot be
    /// chained through this window.
    /// </summary>
    public override bool IsOverridenByCommand(EntityController entity, EntityCommandController.Command command)
    {
        if (entity.DodgeController.dodgeState == EntityDodgeController.DodgeStates.AllowOverride &&
            command.playerAction != EntityCommandController.PlayerActions.Dodge)
        {
            return true;
        }
        return base.IsOverridenByCommand(entity, command);
    }

    public override void OnRemoveCommand(EntityController entity)
    {
        base.OnRemoveCommand(entity);
        entity.DodgeController.EndDodge();
    }

    public override bool StartCommand(EntityController entity)
    {
        return base.StartCommand(entity);
    }

    public override ActionResult ExecuteCommand(EntityController entity, CommandParameters param)
    {
        Vector3 dir = param.Vector3Param;
        return entity.DodgeController.DoDodge(dir);
    }
}
