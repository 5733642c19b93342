/*
 * Ends a charge and then follows the inherited attack behaviour. Outside the attack state it calls
 * ReleaseCharge before the base ExecuteCommand. When the command is removed, the charge animation
 * flag is cleared. It stays buffered for 0.2 s.
 */
using UnityEngine;


public class EntityPlayerChargeReleaseCommand : EntityAttackCommand
{
    public override float BufferTime
    {
        get
        {
            return 0.2f;
        }
    }

    public override void OnRemoveCommand(EntityController entity)
    {
        if (entity.AnimationController != null)
        {
            entity.AnimationController.SetCharge(false);
        }

        base.OnRemoveCommand(entity);
    }

    public override ActionResult ExecuteCommand(EntityController entity, CommandParameters param)
    {
        if (entity.AttackController.State != EntityAttackController.AttackStates.Attack && entity.ChargeController != null)
        {
            entity.ChargeController.ReleaseCharge();
        }

        return base.ExecuteCommand(entity, param);
    }
}
