/*
 * Decides whether an attacker may hit a target by comparing the Unity layers of their GameObjects
 * against the attack's AttackTargets setting; the overloads reduce a Collider to its attached
 * Rigidbody's EntityController, then reduce the entity pair to two layer numbers.
 */
using UnityEngine;


public static class AttackHelper
{
    /// <summary>
    /// Same layer means ally and a different layer means enemy: with Enemies, layers 8 and 9 pass
    /// but 8 and 8 fail; Both always passes and None never does.
    /// </summary>
    public static bool CanAttackTarget(int fromLayer, int targetLayer, AAttack.AttackTargets targetType)
    {
        if (targetType == AAttack.AttackTargets.Allies && fromLayer == targetLayer)
        {
            return true;
        }
        if (targetType == AAttack.AttackTargets.Enemies && fromLayer != targetLayer)
        {
            return true;
        }
        if (targetType == AAttack.AttackTargets.Both)
        {
            return true;
        }
        return false;
    }

    public static bool CanAttackTarget(EntityController from, EntityController target, AAttack attack)
    {
        if (from != null && target != null && attack != null)
        {
            int fromLayer = from.gameObject.layer;
            int targetLayer = target.gameObject.layer;

            return CanAttackTarget(fromLayer, targetLayer, attack.Target);
        }
        return false;
    }

    public static bool CanAttackTarget(EntityController from, Collider targetCollider, AAttack attack)
    {
        EntityController target = GetEntityFromCollider(targetCollider);
        return CanAttackTarget(from, target, attack);
    }

    public static EntityController GetEntityFromRigidBody(Rigidbody rigidBody)
    {
        EntityController target = null;
        if (rigidBody != null)
        {
            target = rigidBody.GetComponent<EntityController>();
        }

        return target;
    }

	public static EntityController GetEntityFromCollider(Collider target)
    {
        EntityController t = null;
        // A collider with no attached Rigidbody yields null, which makes CanAttackTarget return
        // false.
        if (target.attachedRigidbody != null)
        {
            t = GetEntityFromRigidBody(target.attachedRigidbody);
        }
        return t;
    }
}
