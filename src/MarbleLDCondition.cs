/*
 * Base class for level-design conditions; it adds only a category name.
 */
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Conditions;
using ParadoxNotion.Design;


public abstract class MarbleLDCondition : ConditionTask
{
    public const string CategoryName = "Marble-LD";
}
