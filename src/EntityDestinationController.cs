using UnityEngine;

/// <summary>
/// Walks the entity toward a transform, straight along the ground, until it is within a stop
/// range; each call moves it one frame further.
/// </summary>
[RequireComponent(typeof(EntityController))]
public class EntityDestinationController : MonoBehaviour
{
    public Transform Destination { get; private set; }
    public bool IsMoving { get; private set; }

    private EntityController entityController;

    private void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    /// <summary>
    /// InProgress while walking, Success once within stopRange (on the ground plane), Failure with
    /// no target or no way to move.
    /// </summary>
    public AEntityCommand.ActionResult SetDestination(Transform destination, float stopRange)
    {
        Destination = destination;

        if (destination == null || entityController.LocomotionController == null || !entityController.CanExecuteAction())
        {
            StopMove();
            return AEntityCommand.ActionResult.Failure;
        }

        Vector3 toDestination = destination.position - entityController.LocalTransform.position;
        toDestination.y = 0f;

        if (toDestination.magnitude <= stopRange)
        {
            StopMove();
            return AEntityCommand.ActionResult.Success;
        }

        if (entityController.AbilityController != null && !entityController.AbilityController.CanMove)
        {
            StopMove();
            return AEntityCommand.ActionResult.Failure;
        }

        IsMoving = true;
        entityController.LocomotionController.Move(toDestination.normalized);
        entityController.SetForward(toDestination);

        return AEntityCommand.ActionResult.InProgress;
    }

    public void StopMove()
    {
        if (IsMoving && entityController.LocomotionController != null)
        {
            entityController.LocomotionController.Move(Vector3.zero);
        }
        IsMoving = false;
        Destination = null;
    }
}
