using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trigger collider (layer 15) an attack hits with, pooled by EntityHitboxController. Activated
/// by an animation event, it follows its bone of the model (ModelBoneAttacher, sized by the bone's
/// scale) and hands every character it touches, once per activation, to the attack when
/// AttackHelper allows it.
/// </summary>
public abstract class AHitbox : MonoBehaviour
{
	/// <summary>
	/// Debug switch (BattleSceneController): shows the active hitboxes
	/// </summary>
	public static bool isColliderVisible = false;

	public EntityController Owner { get; private set; }
	public AAttack Attack { get; private set; }
	public EntityHitboxController.Hitboxes HitboxType { get; private set; }

	public bool IsActive
	{
		get { return gameObject.activeSelf; }
	}

	protected Collider HitCollider { get; private set; }

	private Transform bone;
	private GameObject visual;
	private List<EntityController> hitTargets = new List<EntityController>();

	/// <summary>
	/// Adds the collider of the shape, of size 1
	/// </summary>
	protected abstract Collider CreateCollider();

	/// <summary>
	/// The debug renderer of the shape (BattleFXManager)
	/// </summary>
	protected abstract GameObject GetVisualPrefab(BattleFXManager fxManager);

	public void Initialize(EntityController owner)
	{
		Owner = owner;
		HitCollider = CreateCollider();
		HitCollider.isTrigger = true;
	}

	public void Activate(AAttack attack, EntityHitboxController.Hitboxes hitboxType)
	{
		Attack = attack;
		HitboxType = hitboxType;
		hitTargets.Clear();
		bone = GetBone(Owner, EntityHitboxController.GetBoneForHitboxType(hitboxType));
		FollowBone();
		gameObject.SetActive(true);
		ShowVisual(isColliderVisible);
	}

	public void Deactivate()
	{
		Attack = null;
		gameObject.SetActive(false);
	}

	private void LateUpdate()
	{
		FollowBone();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (Attack == null || !AttackHelper.CanAttackTarget(Owner, other, Attack))
		{
			return;
		}

		EntityController target = AttackHelper.GetEntityFromCollider(other);
		if (hitTargets.Contains(target) || !target.IsValid())
		{
			return;
		}

		hitTargets.Add(target);
		Attack.DoAttack(Owner, target);
	}

	private void FollowBone()
	{
		if (bone != null)
		{
			transform.position = bone.position;
			transform.rotation = bone.rotation;
			transform.localScale = bone.lossyScale;
		}
	}

	private void ShowVisual(bool show)
	{
		if (show && visual == null && ASingleton<BattleFXManager>.HasInstance())
		{
			GameObject prefab = GetVisualPrefab(SimpleSingleton<BattleFXManager>.GetInstance);
			if (prefab != null)
			{
				visual = Instantiate(prefab);
				visual.transform.SetParent(transform, false);
			}
		}
		if (visual != null)
		{
			visual.SetActive(show);
		}
	}

	/// <summary>
	/// That bone of the entity's model, null when the model has none
	/// </summary>
	public static Transform GetBone(EntityController entity, ModelBoneAttacher.Bones boneType)
	{
		if (entity == null || boneType == ModelBoneAttacher.Bones.None || entity.ModelLoader == null || entity.ModelLoader.ModelInfos == null)
		{
			return null;
		}
		ModelBoneAttacher boneAttacher = entity.ModelLoader.ModelInfos.ModelBoneAttacher;
		return boneAttacher != null ? boneAttacher.GetBone(boneType) : null;
	}
}
