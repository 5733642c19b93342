using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

/// <summary>
/// Queues the input's Attack command (for EntityInput_AI, EntityPlayerAttackOrMoveCommand: walks to
/// the target, then attacks it) and runs until the entity has no command left.
/// </summary>
[Category("Marble")]
public class AttackTarget : MarbleAction
{
    private EntityCommandController Commands
    {
        get { return Self.Input.Input.CommandController; }
    }

    protected override bool CanExecute()
    {
        return base.CanExecute() && Self.Input.Input != null;
    }

    protected override AEntityCommand.ActionResult OnExecuteAction()
    {
        Commands.AddCommand(EntityCommandController.PlayerActions.Attack);
        return OnUpdateAction();
    }

    protected override AEntityCommand.ActionResult OnUpdateAction()
    {
        if (Commands.HasCommand)
        {
            return AEntityCommand.ActionResult.InProgress;
        }
        return AEntityCommand.ActionResult.Success;
    }
}
