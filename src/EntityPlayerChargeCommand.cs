/*
 * Starts charging through ChargeController and succeeds at once, or returns Failure when the
 * entity has no ChargeController. Its BufferTime is 0 rather than the base 0.25.
 */
using UnityEngine;

public class EntityPlayerChargeCommand : AEntityCommand
{
    public override float BufferTime
    {
        get
        {
            return 0;
        }
    }
    public override ActionResult ExecuteCommand(EntityController entity, CommandParameters param)
    {
        if (entity.ChargeController != null)
        {
            entity.ChargeController.StartCharge();
            return ActionResult.Success;
        }

        return ActionResult.Failure;
    }
}
