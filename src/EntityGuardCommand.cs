/*
 * Runs a guard through the entity's GuardController in the Vector3Param direction and stops it on
 * removal. Every path checks for a missing GuardController.
 */
using UnityEngine;

public class EntityGuardCommand : AEntityCommand
{
    public override float BufferTime
    {
        get { return base.BufferTime * 2; }
    }

    /// <summary>
    /// While guardState is AllowOverride, any incoming command interrupts.
    /// </summary>
    public override bool IsOverridenByCommand(EntityController entity, EntityCommandController.Command command)
    {
        if (entity.GuardController != null && entity.GuardController.guardState == EntityGuardController.GuardStates.AllowOverride)
        {
            return true;
        }
        return base.IsOverridenByCommand(entity, command);
    }

    public override void OnRemoveCommand(EntityController entity)
    {
        base.OnRemoveCommand(entity);
        if (entity.GuardController != null)
        {
            entity.GuardController.StopGuard();
        }
    }

    public override ActionResult ExecuteCommand(EntityController entity, CommandParameters param)
    {
        Vector3 dir = param.Vector3Param;

        if (entity.GuardController != null)
        {
            return entity.GuardController.DoGuard(dir);
        }
        // An entity without a GuardController cannot guard.
        return ActionResult.Failure;
    }
}
