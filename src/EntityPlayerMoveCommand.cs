/*
 * Moves the entity by a clamped input vector and reports Success on the same execution, so the
 * queue drops it at once. A zero buffer time means it expires on the next frame if it has not
 * started.
 */
using UnityEngine;


public class EntityPlayerMoveCommand : AEntityCommand
{
    public override float BufferTime
    {
        get
        {
            return 0f;
        }
    }

    private Vector3 GetMoveVector(CommandParameters param)
    {
        Vector3 moveVector = param.Vector3Param;

        // Only a non-zero vector is passed to MathHelper.VecClamp with bounds 0.5 and 1. A zero
        // vector passes through unchanged.
        if (moveVector.sqrMagnitude > 0f)
        {
            MathHelper.VecClamp(ref moveVector, 0.5f, 1f);
            return moveVector;
        }

        return Vector3.zero;
    }

    public override ActionResult ExecuteCommand(EntityController entity, CommandParameters param)
    {
        if (entity.LocomotionController != null)
        {
            Vector3 moveVector = GetMoveVector(param);
            entity.LocomotionController.Move(moveVector);
            return ActionResult.Success;
        }
        return ActionResult.Failure;
    }
}
