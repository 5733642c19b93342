using UnityEngine;

/// <summary>
/// Runs the dodge, a swipe action of the animator: it starts facing the swipe direction and lasts
/// until the EndCommand_SwipeAction event; from the AllowCommandOverride event on, other commands
/// may cut in.
/// </summary>
[RequireComponent(typeof(EntityController))]
public class EntityDodgeController : MonoBehaviour
{
    public enum DodgeStates
    {
        None,
        Dodge,
        AllowOverride,
        End,
    }

    public DodgeStates dodgeState = DodgeStates.None;

    public bool IsDodging
    {
        get { return dodgeState == DodgeStates.Dodge || dodgeState == DodgeStates.AllowOverride; }
    }

    private EntityController entityController;

    private void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    private void Start()
    {
        entityController.AnimationController.OnAnimationEvent += OnAnimationEvent;

        if (entityController.KnockbackController != null)
        {
            entityController.KnockbackController.OnStartKnockback += EndDodge;
        }
    }

    private void OnDisable()
    {
        EndDodge();
    }

    private void OnAnimationEvent(AnimatorEventDispatcher.AnimEvents animEventType, AnimationEvent animEvent)
    {
        if (animEventType == AnimatorEventDispatcher.AnimEvents.AllowCommandOverride && dodgeState == DodgeStates.Dodge)
        {
            dodgeState = DodgeStates.AllowOverride;
        }
        else if (animEventType == AnimatorEventDispatcher.AnimEvents.EndCommand_SwipeAction && IsDodging)
        {
            entityController.AnimationController.SetSwipeAction(false);
            dodgeState = DodgeStates.End;
        }
    }

    /// <summary>
    /// Starts the dodge on the first call, then reports InProgress until the swipe action ends
    /// (Success); Failure when the entity cannot act or dodge, or when the dodge was cut off.
    /// </summary>
    public AEntityCommand.ActionResult DoDodge(Vector3 direction)
    {
        if (dodgeState == DodgeStates.End)
        {
            dodgeState = DodgeStates.None;
            return AEntityCommand.ActionResult.Success;
        }

        if (!entityController.CanExecuteAction()
            || (entityController.AbilityController != null && !entityController.AbilityController.CanDodge))
        {
            EndDodge();
            return AEntityCommand.ActionResult.Failure;
        }

        if (dodgeState == DodgeStates.None)
        {
            entityController.SetForward(direction);
            dodgeState = DodgeStates.Dodge;
            entityController.AnimationController.SetSwipeAction(true);

            entityController.NetworkController.SendAction_Dodge(entityController.LocalTransform.position, entityController.LocalTransform.forward);
        }

        return AEntityCommand.ActionResult.InProgress;
    }

    /// <summary>
    /// Stops a running dodge; does nothing otherwise.
    /// </summary>
    public void EndDodge()
    {
        if (IsDodging && entityController.AnimationController != null)
        {
            entityController.AnimationController.SetSwipeAction(false);
        }
        dodgeState = DodgeStates.None;
    }
}
