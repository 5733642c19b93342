using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hitbox and visual-marker pools for one entity. Both kinds are kept in two lists each, one for
/// box shapes and one for sphere shapes, so the three numbered variants of a shape share a pool.
/// </summary>
[RequireComponent(typeof(EntityController))]
public class EntityHitboxController : MonoBehaviour
{
    #region Class/struct/enum
    // Keep None as first element
	public enum Hitboxes
	{
		/// <summary>
		/// Holds no bone and no collider type, so every lookup and generator below treats it as
		/// unknown.
		/// </summary>
		None                = 0,

		BoxCollider_01      = 1,
		BoxCollider_02      = 2,
		BoxCollider_03      = 3,

		/// <summary>
		/// Sphere values start at 11, so a new box variant can take 4 to 10 without renumbering the
		/// spheres.
		/// </summary>
		SphereCollider_01   = 11,
		SphereCollider_02   = 12,
		SphereCollider_03   = 13,
	}
	#endregion

    #region Static properties
    /// <summary>
    /// Keyed by the enum cast to int. Any hitbox value missing here resolves to Bones.None through
    /// GetBoneForHitboxType.
    /// </summary>
    public static readonly Dictionary<int, ModelBoneAttacher.Bones> BoneForHitboxType = new Dictionary<int, ModelBoneAttacher.Bones>()
    {
        { (int)EntityHitboxController.Hitboxes.BoxCollider_01, ModelBoneAttacher.Bones.Hitbox_Box01 },
        { (int)EntityHitboxController.Hitboxes.BoxCollider_02, ModelBoneAttacher.Bones.Hitbox_Box02 },
        { (int)EntityHitboxController.Hitboxes.BoxCollider_03, ModelBoneAttacher.Bones.Hitbox_Box03 },

        { (int)EntityHitboxController.Hitboxes.SphereCollider_01, ModelBoneAttacher.Bones.Hitbox_Sphere01 },
        { (int)EntityHitboxController.Hitboxes.SphereCollider_02, ModelBoneAttacher.Bones.Hitbox_Sphere02 },
        { (int)EntityHitboxController.Hitboxes.SphereCollider_03, ModelBoneAttacher.Bones.Hitbox_Sphere03 },
    };
    /// <summary>
    /// Same keys as BoneForHitboxType but pointing at the visual marker bones. Keep the two tables
    /// in step when a variant is added.
    /// </summary>
    public static readonly Dictionary<int, ModelBoneAttacher.Bones> BoneForVisualHitboxType = new Dictionary<int, ModelBoneAttacher.Bones>()
    {
        { (int)EntityHitboxController.Hitboxes.BoxCollider_01, ModelBoneAttacher.Bones.VisualHitbox_Box01 },
        { (int)EntityHitboxController.Hitboxes.BoxCollider_02, ModelBoneAttacher.Bones.VisualHitbox_Box02 },
        { (int)EntityHitboxController.Hitboxes.BoxCollider_03, ModelBoneAttacher.Bones.VisualHitbox_Box03 },

        { (int)EntityHitboxController.Hitboxes.SphereCollider_01, ModelBoneAttacher.Bones.VisualHitbox_Sphere01 },
        { (int)EntityHitboxController.Hitboxes.SphereCollider_02, ModelBoneAttacher.Bones.VisualHitbox_Sphere02 },
        { (int)EntityHitboxController.Hitboxes.SphereCollider_03, ModelBoneAttacher.Bones.VisualHitbox_Sphere03 },
    };
    #endregion

    #region Members
    private Transform HitboxHolder;
    private Transform VisualHitboxHolder;

    private List<AHitbox> BoxHitbox = new List<AHitbox>();
    private List<AHitbox> SphereHitbox = new List<AHitbox>();

    private List<AVisualHitbox> BoxVisualHitbox = new List<AVisualHitbox>();
    private List<AVisualHitbox> SphereVisualHitbox = new List<AVisualHitbox>();

    private EntityController entityController;
    #endregion

    #region Monobehaviour API
    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    private void Start()
    {
        // Generate all colliders
        GenerateCollider(EntityHitboxController.Hitboxes.BoxCollider_01);
        // One of each variant is prebuilt so the first attacks find a pooled object. Later
        // requests grow the pool on demand.
        GenerateCollider(EntityHitboxController.Hitboxes.BoxCollider_02);
        GenerateCollider(EntityHitboxController.Hitboxes.BoxCollider_03);
        GenerateCollider(EntityHitboxController.Hitboxes.SphereCollider_01);
        GenerateCollider(EntityHitboxController.Hitboxes.SphereCollider_02);
        GenerateCollider(EntityHitboxController.Hitboxes.SphereCollider_03);

        // Visual markers are built after the colliders, but the two pools are independent, so the
        // order only decides creation order.
        GenerateVisualCollider(EntityHitboxController.Hitboxes.BoxCollider_01);
        GenerateVisualCollider(EntityHitboxController.Hitboxes.BoxCollider_02);
        GenerateVisualCollider(EntityHitboxController.Hitboxes.BoxCollider_03);
        GenerateVisualCollider(EntityHitboxController.Hitboxes.SphereCollider_01);
        GenerateVisualCollider(EntityHitboxController.Hitboxes.SphereCollider_02);
        GenerateVisualCollider(EntityHitboxController.Hitboxes.SphereCollider_03);
    }
    #endregion

    #region Hitbox
    /// <summary>
    /// Returns Bones.None both for None and for any value absent from the table, so callers cannot
    /// tell the two apart.
    /// </summary>
    public static ModelBoneAttacher.Bones GetBoneForVisualHitboxType(Hitboxes hitboxType)
    {
        ModelBoneAttacher.Bones boneForType = ModelBoneAttacher.Bones.None;
        bool foundBone = BoneForVisualHitboxType.TryGetValue((int)hitboxType, out boneForType);

        if (!foundBone)
        {
            return ModelBoneAttacher.Bones.None;
        }

        return boneForType;
    }

    public static ModelBoneAttacher.Bones GetBoneForHitboxType(Hitboxes hitboxType)
    {
        ModelBoneAttacher.Bones boneForType = ModelBoneAttacher.Bones.None;
        bool foundBone = BoneForHitboxType.TryGetValue((int)hitboxType, out boneForType);

        if (!foundBone)
        {
            return ModelBoneAttacher.Bones.None;
        }

        return boneForType;
    }

    /// <summary>
    /// Generates a new visual hitbox
    /// </summary>
    /// <returns> The new visual hitbox</returns>
    private AVisualHitbox GenerateVisualCollider(Hitboxes hitboxType)
    {
        AVisualHitbox newHitboxType = null;

        // The holder is made lazily on first use, so pool growth after Start reuses the same
        // parent.
        if (VisualHitboxHolder == null)
        {
            GameObject HitboxHolderGO = new GameObject("VisualHitboxHolder");
            VisualHitboxHolder = HitboxHolderGO.transform;
            VisualHitboxHolder.SetParent(this.transform, false);
            // Layer 15 is set on the holder and on each child alike. Change every site together.
            VisualHitboxHolder.gameObject.layer = 15;
        }

        System.Type hitboxTypeOnHitbox = GetVisualColliderType(hitboxType);
        if (hitboxTypeOnHitbox != null)
        {
            GameObject hitboxCollider = new GameObject(hitboxType.ToString());
            hitboxCollider.transform.SetParent(VisualHitboxHolder, false);
            hitboxCollider.layer = 15;

            // The cast is not checked. GetVisualColliderType must only return types deriving from
            // AVisualHitbox, or the next line throws.
            newHitboxType = hitboxCollider.AddComponent(hitboxTypeOnHitbox) as AVisualHitbox;
            newHitboxType.Initialize(this.entityController);

            // New markers start inactive, so a freshly generated one is found as free by
            // GetAvailableVisualHitbox.
            newHitboxType.gameObject.SetActive(false);

            AddVisualHitboxToList(hitboxType, newHitboxType);
        }

        return newHitboxType;
    }


    /// <summary>
    /// Generates a new Collider
    /// </summary>
    /// <returns> The new Collider</returns>
    private AHitbox GenerateCollider(Hitboxes hitboxType)
    {
        AHitbox newHitboxCollider = null;

        if (HitboxHolder == null)
        {
            GameObject HitboxHolderGO = new GameObject("HitboxHolder");
            HitboxHolder = HitboxHolderGO.transform;
            HitboxHolder.SetParent(this.transform, false);
            HitboxHolder.gameObject.layer = 15;
        }

        System.Type hitboxTypeOnHitbox = GetColliderType(hitboxType);
        if (hitboxTypeOnHitbox != null)
        {
            GameObject hitboxCollider = new GameObject(hitboxType.ToString());
            hitboxCollider.transform.SetParent(HitboxHolder, false);
            hitboxCollider.layer = 15;

            newHitboxCollider = hitboxCollider.AddComponent(hitboxTypeOnHitbox) as AHitbox;
            newHitboxCollider.Initialize(this.entityController);

            newHitboxCollider.gameObject.SetActive(false);

            AddHitboxToList(hitboxType, newHitboxCollider);
        }

        return newHitboxCollider;
    }

    /// <summary>
    /// Gets the list of visual hitboxes for a given hitbox type
    /// </summary>
    /// <param name="hitboxType"> Type of hitbox</param>
    /// <returns> The specific list requested</returns>
    private List<AVisualHitbox> GetVisualHitboxList(Hitboxes hitboxType)
    {
        // Picks the visual pool through the collider type, not the visual type. Both switches must
        // classify a value the same way.
        System.Type hitboxTypeOnHitbox = GetColliderType(hitboxType);
        if (hitboxTypeOnHitbox == typeof(Hitbox_Box))
        {
            return BoxVisualHitbox;
        }
        else if (hitboxTypeOnHitbox == typeof(Hitbox_Sphere))
        {
            return SphereVisualHitbox;
        }

        // Null for None or unknown values. The GetAvailable methods below do not check for it and
        // would throw; the GetActive ones answer an empty list.
        return null;
    }


    /// <summary>
    /// Gets the list of Hitbox for a given hitbox type
    /// </summary>
    /// <param name="hitboxType"> Type of hitbox</param>
    /// <returns> The specific list requested</returns>
    private List<AHitbox> GetHitboxList(Hitboxes hitboxType)
    {
        System.Type hitboxTypeOnHitbox = GetColliderType(hitboxType);
        if (hitboxTypeOnHitbox == typeof(Hitbox_Box))
        {
            return BoxHitbox;
        }
        else if (hitboxTypeOnHitbox == typeof(Hitbox_Sphere))
        {
            return SphereHitbox;
        }

        return null;
    }


    /// <summary>
    /// Add a visual hitbox to its specific list
    /// </summary>
    /// <param name="hitboxType"> Type of hitbox </param>
    /// <param name="newHitBox"> New visual hitbox</param>
    private void AddVisualHitboxToList(Hitboxes hitboxType, AVisualHitbox newHitBox)
    {
        List<AVisualHitbox> visualHitboxList = GetVisualHitboxList(hitboxType);
        if (visualHitboxList != null)
        {
            visualHitboxList.Add(newHitBox);
        }
    }

    /// <summary>
    /// Add a hitbox to its specific list
    /// </summary>
    /// <param name="hitboxType"> Type of hitbox </param>
    /// <param name="newHitBox"> New collider</param>
    private void AddHitboxToList(Hitboxes hitboxType, AHitbox newHitBox)
    {
        // Values without a list are silently dropped, leaving the hitbox alive but never pooled.
        List<AHitbox> hitboxList = GetHitboxList(hitboxType);
        if (hitboxList != null)
        {
            hitboxList.Add(newHitBox);
        }
    }

    /// <summary>
    /// Returns the type of specifc collider for a specific hitbox type.
    /// </summary>
    /// <param name="hitboxType"></param>
    /// <returns></returns>
    private System.Type GetVisualColliderType(Hitboxes hitboxType)
    {
        switch (hitboxType)
        {
            case Hitboxes.BoxCollider_01:
            case Hitboxes.BoxCollider_02:
            case Hitboxes.BoxCollider_03:
            {
                return typeof(VisualHitbox_Box);
            }

            case Hitboxes.SphereCollider_01:
            case Hitboxes.SphereCollider_02:
            case Hitboxes.SphereCollider_03:
            {
                return typeof(VisualHitbox_Sphere);
            }
     
            default:
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Returns the type of specifc collider for a specific hitbox type.
    /// </summary>
    /// <param name="hitboxType"></param>
    /// <returns></returns>
    private System.Type GetColliderType(Hitboxes hitboxType)
    {
        switch (hitboxType)
        {
            case Hitboxes.BoxCollider_01:
            case Hitboxes.BoxCollider_02:
            case Hitboxes.BoxCollider_03:
            {
                return typeof(Hitbox_Box);
            }

            case Hitboxes.SphereCollider_01:
            case Hitboxes.SphereCollider_02:
            case Hitboxes.SphereCollider_03:
            {
                return typeof(Hitbox_Sphere);
            }
     
            default:
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Gets an available collider
    /// </summary>
    /// <param name="hitboxType">The type of the hitbox</param>
    /// <returns> An available collider </returns>
    public AVisualHitbox GetAvailableVisualHitbox(Hitboxes hitboxType)
    {
        AVisualHitbox availableHitbox = null;

        List<AVisualHitbox> visualHitboxList = GetVisualHitboxList(hitboxType);
        
        // A marker counts as free when it is not visible. Because all three variants share a pool,
        // the returned one may have been built for another variant of the same shape.
        availableHitbox = visualHitboxList.Find((AVisualHitbox x) => { return !x.IsVisible; });

        // if there is no available colider we should generate a new one
        if (availableHitbox == null)
        {
            // Null if hitboxType has no visual type, for example None.
            availableHitbox = GenerateVisualCollider(hitboxType);
        }

        return availableHitbox;
    }

    /// <summary>
    /// Gets an available collider
    /// </summary>
    /// <param name="hitboxType">The type of the hitbox</param>
    /// <returns> An available collider </returns>
    public AHitbox GetAvailableHitbox(Hitboxes hitboxType)
    {
        AHitbox availableHitbox = null;

        List<AHitbox> hitboxList = GetHitboxList(hitboxType);

        // Free means not active. The found hitbox may carry another variant's HitboxType from its
        // last use.
        availableHitbox = hitboxList.Find((AHitbox x) => { return !x.IsActive; });

        // if there is no available colider we should generate a new one
        if (availableHitbox == null)
        {
            availableHitbox = GenerateCollider(hitboxType);
        }

        return availableHitbox;
    }

    /// <summary>
    /// Deactivate hitboxes on the specific list
    /// </summary>
    /// <param name="hitboxList"></param>
    public void DeactivateHitboxes(List<AHitbox> hitboxList)
    {
        // Only active entries are deactivated, so repeated calls do not deactivate twice.
        for (int i = 0; i < hitboxList.Count; ++i)
        {
            if (hitboxList[i].IsActive)
            {
                hitboxList[i].Deactivate();
            }
        }
    }
     
    /// <summary>
    /// Deactivate hitboxes on the specific list
    /// </summary>
    /// <param name="visualHitboxList"></param>
    public void DeactivateVisualHitboxes(List<AVisualHitbox> visualHitboxList)
    {
        for (int i = 0; i < visualHitboxList.Count; ++i)
        {
            if (visualHitboxList[i].IsVisible)
            {
                visualHitboxList[i].Deactivate();
            }
        }
    }

    /// <summary>
    /// Deactivates all colliders
    /// </summary>
    public void DeactivateAllHitboxes()
    {
        DeactivateHitboxes(BoxHitbox);
        DeactivateHitboxes(SphereHitbox);

        DeactivateVisualHitboxes(BoxVisualHitbox);
        DeactivateVisualHitboxes(SphereVisualHitbox);
    }

    /// <summary>
    /// Gets a list with all the visible hitboxes of a certain hitbox type
    /// </summary>
    /// <param name="hitboxType">The type of the hitbox</param>
    /// <returns> The list of visible hitboxes</returns>
    public List<AVisualHitbox> GetActiveVisualHitboxes(Hitboxes hitboxType)
    {
        List<AVisualHitbox> visualHitboxList = GetVisualHitboxList(hitboxType) ?? new List<AVisualHitbox>();
        // Filters by HitboxType because the shared shape pool also holds the sibling variants.
        List<AVisualHitbox> activeHitboxes = visualHitboxList.FindAll(x => x.IsVisible && x.HitboxType == hitboxType);
        return activeHitboxes;
    }

    /// <summary>
    /// Gets a list with all the active colliders of a certain hitbox type
    /// </summary>
    /// <param name="hitboxType">The type of the hitbox</param>
    /// <returns> The list of active colliders</returns>
    public List<AHitbox> GetActiveHitboxes(Hitboxes hitboxType)
    {
        List<AHitbox> hitboxList = GetHitboxList(hitboxType) ?? new List<AHitbox>();
        // Same filter as for visual markers: the pool is shared per shape, so the variant must be
        // matched.
        List<AHitbox> activeHitboxes = hitboxList.FindAll(x => x.IsActive && x.HitboxType == hitboxType);
        return activeHitboxes;
    }
    #endregion
}
