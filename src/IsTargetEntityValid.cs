/*
 * True when Target passes MarbleAction.IsValid: it has an entity that is active in the hierarchy,
 * not dead and valid by its own check.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

[Category("Marble")]
public class IsTargetEntityValid : MarbleCondition
{
    public BBParameter<AEntityContainer> Target;

    protected override bool OnCheck()
    {
        return (Target.value != null && MarbleAction.IsValid(Target.value));
    }
}
