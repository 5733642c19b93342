/*
 * Level-design condition that checks whether a player entity is within Range of the Target
 * transform, looking either at PlayerManager's MyPlayer only or at any entry of its Players list.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

[Category("Marble-LD")]
public class IsPlayerInRange : MarbleLDCondition
{
    public enum TriggerTargets
    {
        MyPlayer,
        AnyPlayer,
    };
    public BBParameter<TriggerTargets> TargetType = new BBParameter<TriggerTargets>();
    public BBParameter<Transform> Target = new BBParameter<Transform>();
    public BBParameter<float> Range = new BBParameter<float>();


    private bool IsInRange(AEntityContainer entityContainer)
    {
        if (Target.value != null && entityContainer != null)
        {
            // Compares squared lengths to skip the square root: with Range 3, a player 2.9 units
            // away gives about 8.41, which is at most 9, so it counts; the boundary itself is
            // inclusive.
            return (entityContainer.Entity.LocalTransform.position - Target.value.position).sqrMagnitude <= Range.value * Range.value;
        }
        return false;
    }

    protected override bool OnCheck()
    {
        if (TargetType.value == TriggerTargets.MyPlayer)
        {
            return IsInRange(SimpleSingleton<PlayerManager>.GetInstance.MyPlayer);
        }

        for (int i = 0; i < SimpleSingleton<PlayerManager>.GetInstance.Players.Count; i++)
        {
            if(IsInRange(SimpleSingleton<PlayerManager>.GetInstance.Players[i]))
            {
                return true;
            }
        }
        return false;
    }
}
