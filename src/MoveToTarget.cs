using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

/// <summary>
/// Walks the entity toward Target until it is within StopRange; fails with no target or no way to
/// move, and stops the walk when it ends or is stopped.
/// </summary>
[Category("Marble")]
public class MoveToTarget : MarbleAction
{
    public BBParameter<Transform> Target;
    public BBParameter<float> StopRange = 1f;

    protected override string info
    {
        get
        {
            return "Move to " + Target + " within " + StopRange;
        }
    }

    protected override AEntityCommand.ActionResult OnExecuteAction()
    {
        return OnUpdateAction();
    }

    protected override AEntityCommand.ActionResult OnUpdateAction()
    {
        if (Self.Entity.DestinationController == null)
        {
            return AEntityCommand.ActionResult.Failure;
        }
        return Self.Entity.DestinationController.SetDestination(Target.value, StopRange.value);
    }

    protected override void OnStop()
    {
        base.OnStop();
        if (Self != null && Self.Entity != null && Self.Entity.DestinationController != null)
        {
            Self.Entity.DestinationController.StopMove();
        }
    }
}
