/*
 * Condition that casts a ray from this entity's position, raised by HeightOffset, toward Target.
 * It is true only when the first hit resolves to the Target transform itself.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

[Category("Marble")]
public class IsInLineOfSight : MarbleCondition
{
    public BBParameter<Transform> Target;
    public BBParameter<float> HeightOffset = 0;
    public BBParameter<float> MaxDistance = 20;

    private RaycastHit rayHit = new RaycastHit();
    private Ray ray = new Ray();

    protected override bool OnCheck()
    {
        if (Target.value != null)
        {
            ray.origin = Self.Entity.LocalTransform.position + Vector3.up * HeightOffset.value;
            // The direction is measured from the entity's base position, not from the raised
            // origin, and the raycast has no distance limit.
            ray.direction = Target.value.position - Self.Entity.LocalTransform.position;
            var RayCastResult = Physics.Raycast(ray, out rayHit);
            if(RayCastResult)
            {
                if (rayHit.transform == Target.value)
                    return true;
            }
        }
        return false;
    }
}
