using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shot of an Attack_Projectile, pooled under the attack: launched from the attacker's BoneFROM
/// toward the target, it leaves the pool's parent (so it keeps flying when the attack object is
/// hidden), hits the first character the attack may hit within HitRadius, hands it to the
/// attack's effects, and goes back to the pool (inactive) on a hit or after LifeTime seconds.
/// </summary>
public abstract class AProjectile : MonoBehaviour
{
	public float Speed = 10f;
	public float HitRadius = 0.5f;
	public float LifeTime = 3f;

	protected Attack_Projectile Attack { get; private set; }
	protected EntityController Owner { get; private set; }
	protected EntityController Target { get; private set; }

	private Transform poolParent;
	private float currLifeTime;
	private Collider[] overlapResults = new Collider[10];
	private List<EntityController> hitTargets = new List<EntityController>();

	/// <summary>
	/// Moves the shot for that time
	/// </summary>
	protected abstract void Move(float deltaTime);

	public void LaunchProjectile(Attack_Projectile attack, EntityController from, EntityController target)
	{
		Attack = attack;
		Owner = from;
		Target = target;
		poolParent = transform.parent;
		currLifeTime = LifeTime;

		Transform start = AHitbox.GetBone(from, attack.BoneFROM);
		if (start == null && from != null)
		{
			start = from.LocalTransform;
		}
		transform.SetParent(null, true);
		if (start != null)
		{
			transform.position = start.position;
			Vector3 direction = target != null ? target.LocalTransform.position - from.LocalTransform.position : from.LocalTransform.forward;
			direction.y = 0f;
			if (direction.sqrMagnitude > 0f)
			{
				transform.rotation = Quaternion.LookRotation(direction.normalized);
			}
		}
		gameObject.SetActive(true);
	}

	private void Update()
	{
		Move(TimeManager.DeltaTime);

		EntityController hit = FindHitTarget();
		currLifeTime -= TimeManager.DeltaTime;
		if (hit != null)
		{
			hitTargets.Clear();
			hitTargets.Add(hit);
			Attack.DoProjectileEffects(hitTargets);
			EndProjectile();
		}
		else if (currLifeTime <= 0f)
		{
			EndProjectile();
		}
	}

	private EntityController FindHitTarget()
	{
		int count = Physics.OverlapSphereNonAlloc(transform.position, HitRadius, overlapResults);
		for (int i = 0; i < count; i++)
		{
			if (overlapResults[i].attachedRigidbody != null && AttackHelper.CanAttackTarget(Owner, overlapResults[i], Attack))
			{
				EntityController entity = AttackHelper.GetEntityFromCollider(overlapResults[i]);
				if (entity.IsValid())
				{
					return entity;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Back to the pool
	/// </summary>
	private void EndProjectile()
	{
		gameObject.SetActive(false);
		transform.SetParent(poolParent, false);
	}
}
