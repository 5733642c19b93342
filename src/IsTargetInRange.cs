/*
 * Condition comparing the squared distance from this entity to TargetTransform against Range
 * squared; info builds the node's summary text.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

[Category("Marble")]
public class IsTargetInRange : MarbleCondition
{
    public BBParameter<Transform> TargetTransform;
    public BBParameter<float> Range = 1f;

    protected override string info
    {
        get
        {
            return "Is " + TargetTransform + " in range of " + Range;
        }
    }

    protected override bool OnCheck()
    {
        if (TargetTransform.value != null)
        {
            float distanceSqr = (Self.Entity.LocalTransform.position - TargetTransform.value.position).sqrMagnitude;
            // The comparison is strict: with the default Range of 1, a target exactly 1 unit away
            // fails (1 < 1 is false) and is out of range.
            if (distanceSqr < Range.value * Range.value)
            {
                return true;
            }
        }
        return false;
    }
}
