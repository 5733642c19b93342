/*
 * Condition that asks this entity's AttackController whether the Target's entity is in its short
 * range; a missing target gives false.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

[Category("Marble")]
public class IsTargetInAttackRange : MarbleCondition
{
    public BBParameter<AEntityContainer> Target;

    protected override bool OnCheck()
    {
        if (Target.value != null)
        {
            if (Self.Entity.AttackController.IsInShortRange(Target.value.Entity))
            {
                return true;
            }
        }
        return false;
    }
}
