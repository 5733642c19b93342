/*
 * Base for entity-driven conditions; it exposes the blackboard's "Self" entity container to
 * subclasses.
 */
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Conditions;
using ParadoxNotion.Design;


public abstract class MarbleCondition : ConditionTask
{
    public const string CategoryName = "Marble";
    public AEntityContainer Self
    {
        get { return blackboard.GetValue<AEntityContainer>("Self"); }
    }
}
