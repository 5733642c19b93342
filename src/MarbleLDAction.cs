/*
 * Base for level-design actions that need no acting entity. It runs the subclass's OnExecuteAction
 * on start and OnUpdateAction on each update. The task ends on Success (true) or Failure (false)
 * and keeps running on any other result, such as the default None.
 */
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;


public abstract class MarbleLDAction : ActionTask
{
    public const string CategoryName = "Marble-LD";

    private void DoEndAction(AEntityCommand.ActionResult result)
    {
        if (result == AEntityCommand.ActionResult.Failure || result == AEntityCommand.ActionResult.Success)
        {
            EndAction((result == AEntityCommand.ActionResult.Success));
        }
    }

    protected sealed override void OnExecute()
    {
        base.OnExecute();
        AEntityCommand.ActionResult result = AEntityCommand.ActionResult.Failure;
        result = OnExecuteAction();

        DoEndAction(result);
    }

    protected sealed override void OnUpdate()
    {
        base.OnUpdate();
        AEntityCommand.ActionResult result = AEntityCommand.ActionResult.Failure;
        result = OnUpdateAction();
        DoEndAction(result);
    }

    protected virtual AEntityCommand.ActionResult OnExecuteAction()
    {
        return AEntityCommand.ActionResult.None;
    }

    protected virtual AEntityCommand.ActionResult OnUpdateAction()
    {
        return AEntityCommand.ActionResult.None;
    }
}
