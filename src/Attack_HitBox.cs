/*
 * Applies hit effects to the given targets at once, with no delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class Attack_HitBox : AAttack
{
    public override void DoAttack(EntityController from, List<EntityController> targets)
    {
        DoEffects(targets);
    }
}
