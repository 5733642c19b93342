using UnityEngine;

/// <summary>
/// The warning shape shown where an attack is about to hit (Show/HideVisualCollider animation
/// events), pooled by EntityHitboxController: the shape's renderer (BattleFXManager) on the
/// visual hitbox bone of the model, following it.
/// </summary>
public abstract class AVisualHitbox : MonoBehaviour
{
	public EntityController Owner { get; private set; }
	public EntityHitboxController.Hitboxes HitboxType { get; private set; }

	public bool IsVisible
	{
		get { return gameObject.activeSelf; }
	}

	private Transform bone;
	private GameObject visual;

	/// <summary>
	/// The renderer of the shape (BattleFXManager)
	/// </summary>
	protected abstract GameObject GetVisualPrefab(BattleFXManager fxManager);

	public void Initialize(EntityController owner)
	{
		Owner = owner;
	}

	public void Activate(EntityHitboxController.Hitboxes hitboxType)
	{
		HitboxType = hitboxType;
		bone = AHitbox.GetBone(Owner, EntityHitboxController.GetBoneForVisualHitboxType(hitboxType));
		if (visual == null && ASingleton<BattleFXManager>.HasInstance())
		{
			GameObject prefab = GetVisualPrefab(SimpleSingleton<BattleFXManager>.GetInstance);
			if (prefab != null)
			{
				visual = Instantiate(prefab);
				visual.transform.SetParent(transform, false);
			}
		}
		FollowBone();
		gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	private void LateUpdate()
	{
		FollowBone();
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
}
