// Stand-in for NodeCanvas's built-in task namespaces: the game imports them but uses none of their
// tasks, so each holds only the base of its kind of task.
using NodeCanvas.Framework;

namespace NodeCanvas.Tasks.Actions
{
	public abstract class ActionList : ActionTask
	{
	}
}

namespace NodeCanvas.Tasks.Conditions
{
	public abstract class ConditionList : ConditionTask
	{
	}
}
