/*
 * Base for entity-driven NodeCanvas actions. It reads the acting entity container from the
 * blackboard under "Self", gates both the start and each update on the entity's CanExecuteAction,
 * and turns the subclass's ActionResult into EndAction. Subclasses override OnExecuteAction and
 * OnUpdateAction instead of the sealed NodeCanvas hooks.
 */
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;


public abstract class MarbleAction : ActionTask
{
    public const string CategoryName = "Marble";
    public const string SelfName = "Self";
    public const string SelfTransformName = "SelfTransform";
    public const string SelfAnimatorName = "SelfAnimator";

    public AEntityContainer Self
    {
        get { return blackboard.GetValue<AEntityContainer>(SelfName); }
    }

    /// <summary>
    /// The checks stop at the first failure, so the entity's own IsValid runs only for an entity
    /// that is present, active in the hierarchy and not dead.
    /// </summary>
    public static bool IsValid(AEntityContainer loader)
    {
        if (loader == null)
            return false;
        if (loader.Entity == null)
            return false;
        if (loader.Entity.gameObject.activeInHierarchy == false)
            return false;
        if (loader.Entity.DeathController.IsDead)
            return false;
        return loader.Entity.IsValid();
    }

    protected virtual bool CanExecute()
    {
        if (Self == null)
            return false;
        if (Self.Entity == null)
            return false;

        return true;
    }

    /// <summary>
    /// Success and Failure end the task with true or false; any other result, such as the default
    /// None, keeps it running so that OnUpdate is called again.
    /// </summary>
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
        if (CanExecute())
        {
            if(Self.Entity.CanExecuteAction())
                result = OnExecuteAction();
        }
        DoEndAction(result);
    }

    protected sealed override void OnUpdate()
    {
        base.OnUpdate();
        AEntityCommand.ActionResult result = AEntityCommand.ActionResult.Failure;
        // An entity that cannot act ends the task as Failure on that update.
        if (Self.Entity.CanExecuteAction())
        {
            result = OnUpdateAction();
        }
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
