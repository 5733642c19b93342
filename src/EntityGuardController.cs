using UnityEngine;

/// <summary>
/// Runs the guard, the swipe action of entities that cannot dodge: while it lasts, hits cause no
/// knockback and their damage shows as guarded, and the model is outlined. It ends on the
/// EndCommand_SwipeAction event; from the AllowCommandOverride event on, other commands may cut in.
/// </summary>
[RequireComponent(typeof(EntityController))]
public class EntityGuardController : MonoBehaviour
{
    public enum GuardStates
    {
        None,
        Guard,
        AllowOverride,
        End,
    }

    public GuardStates guardState = GuardStates.None;

    public bool IsGuarding
    {
        get { return guardState == GuardStates.Guard || guardState == GuardStates.AllowOverride; }
    }

    private EntityController entityController;

    private void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    private void Start()
    {
        entityController.AnimationController.OnAnimationEvent += OnAnimationEvent;
    }

    private void OnDisable()
    {
        StopGuard();
    }

    private void OnAnimationEvent(AnimatorEventDispatcher.AnimEvents animEventType, AnimationEvent animEvent)
    {
        if (animEventType == AnimatorEventDispatcher.AnimEvents.AllowCommandOverride && guardState == GuardStates.Guard)
        {
            guardState = GuardStates.AllowOverride;
        }
        else if (animEventType == AnimatorEventDispatcher.AnimEvents.EndCommand_SwipeAction && IsGuarding)
        {
            SetGuardVisuals(false);
            guardState = GuardStates.End;
        }
    }

    /// <summary>
    /// Starts the guard on the first call, then reports InProgress until the swipe action ends
    /// (Success); Failure when the entity cannot act or guard.
    /// </summary>
    public AEntityCommand.ActionResult DoGuard(Vector3 direction)
    {
        if (guardState == GuardStates.End)
        {
            guardState = GuardStates.None;
            return AEntityCommand.ActionResult.Success;
        }

        if (!entityController.CanExecuteAction()
            || (entityController.AbilityController != null && !entityController.AbilityController.CanGuard))
        {
            StopGuard();
            return AEntityCommand.ActionResult.Failure;
        }

        if (guardState == GuardStates.None)
        {
            entityController.SetForward(direction);
            guardState = GuardStates.Guard;
            SetGuardVisuals(true);

            entityController.NetworkController.SendAction_Guard(entityController.LocalTransform.position, entityController.LocalTransform.forward);
        }

        return AEntityCommand.ActionResult.InProgress;
    }

    /// <summary>
    /// Stops a running guard; does nothing otherwise.
    /// </summary>
    public void StopGuard()
    {
        if (IsGuarding)
        {
            SetGuardVisuals(false);
        }
        guardState = GuardStates.None;
    }

    private void SetGuardVisuals(bool isGuarding)
    {
        if (entityController.AnimationController != null)
        {
            entityController.AnimationController.SetSwipeAction(isGuarding);
        }

        EntityColorController colorController = entityController.GetComponent<EntityColorController>();
        if (colorController != null)
        {
            if (isGuarding && ASingleton<BattleFXManager>.HasInstance())
            {
                colorController.SetOutline(SimpleSingleton<BattleFXManager>.GetInstance.GuardOutlineColor);
            }
            else
            {
                colorController.ClearOutline();
            }
        }
    }
}
