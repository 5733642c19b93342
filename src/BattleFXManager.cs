/*
 * Pools battle visual effects and hands out instances either by effect type or by prefab. At
 * startup each inspector-assigned prefab is mapped to its type with a pool of three. Each
 * status-loop type in the path table gets its own asynchronous resource load, and each extra
 * prefab in FXPrefabs gets a pool of one. A counter of pending loads keeps the world loading lock
 * held until every load coroutine has ended. Lookups go from type to prefab, then from prefab to
 * pool, and a miss at either step yields null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleFXManager : SimpleSingleton<BattleFXManager>
{
	/// <summary>
	/// Values are explicit and not contiguous. The inspector-backed types use values up to 72.
	/// Values 73 to 92 are exactly the keys of PathForFXType, so every type is registered through
	/// only one of the two routes.
	/// </summary>
	public enum CommonFXTypes
	{
		None            = -1,
		DefaultHitNormal= 20,
		DefaultHitCritical= 21,
		GuardHit		= 25,

		SkillLaunch     = 30,
		PlayerSwitch    = 35,

		FlyOutScreenSmoke = 40,
		FlyExplosion    = 41,

		Charge_Lv1 = 50,
		Charge_Lv2 = 51,
		Charge_Lv3 = 52,

        Drop_Coin       = 70,
        Drop_Common     = 71,
        Drop_Rare       = 72,

        ATK_UpLoop      = 73,
        ATK_DownLoop    = 74,
        DEF_UpLoop      = 75,
        DEF_DownLoop    = 76,
        PARAM_DownLoop  = 77,
		SpeedUpLoop     = 78,
        SpeedDownLoop   = 79,
		VanishLoop      = 80,
        BurnLoop        = 81,
        Poison_Loop     = 82,
        Acid_Loop       = 83,
        ConfusionLoop   = 84,
        FreezeLoop      = 85,
        ElectrifyLoop   = 86,
        Stun_Loop       = 87,
        SkillLockLoop   = 88,
        AttackLockLoop  = 89,
        DodgeLockLoop   = 90,
        CharaSwitchLockLoop = 91,
        RegenHPLoop           = 92,
    }

	public Transform FXHolder = null;

    public GameObject Renderer_VisualCollider_Sphere = null;
    public GameObject Renderer_VisualCollider_Box = null;
    //////////
    static readonly Dictionary<CommonFXTypes, string> PathForFXType = new Dictionary<CommonFXTypes, string>() 
    {
        { CommonFXTypes.ATK_UpLoop,     "eff_com_stats_atk002" },
        { CommonFXTypes.ATK_DownLoop,   "eff_com_stats_atkdwn002" },
        { CommonFXTypes.DEF_UpLoop,     "eff_com_stats_df002" },
        { CommonFXTypes.DEF_DownLoop,   "eff_com_stats_dfdwn002" },
        { CommonFXTypes.PARAM_DownLoop, "eff_com_stats_dwn002" },
        { CommonFXTypes.SpeedUpLoop,    "eff_com_stats_spdup002" },
        { CommonFXTypes.SpeedDownLoop,  "eff_com_stats_spddwn002" },
        { CommonFXTypes.VanishLoop,     "eff_com_stats_vnsh002" },
        { CommonFXTypes.BurnLoop,       "eff_com_stats_burn002" },
        { CommonFXTypes.Poison_Loop,    "eff_com_stats_pisn002" },
        { CommonFXTypes.Acid_Loop,      "eff_com_stats_acid002" },
        { CommonFXTypes.ConfusionLoop,  "eff_com_stats_cnf002" },
        { CommonFXTypes.FreezeLoop,     "eff_com_stats_frz002" },
        { CommonFXTypes.ElectrifyLoop,  "eff_com_stats_elc002" },
        { CommonFXTypes.Stun_Loop,      "eff_com_stats_stun002" },
        { CommonFXTypes.SkillLockLoop,  "eff_com_stats_skllck002" },
        { CommonFXTypes.AttackLockLoop, "eff_com_stats_atklck002" },
        { CommonFXTypes.DodgeLockLoop,  "eff_com_stats_evdlck002" },
        { CommonFXTypes.CharaSwitchLockLoop,  "eff_com_stats_cclck002" },
        { CommonFXTypes.RegenHPLoop, "eff_com_heal_rgn001" },
    };
    /// <summary>
    /// Filled only by InitializeFX. Dictionary.Add throws on a repeated key, so each type must be
    /// initialized at most once; the two routes never share a type.
    /// </summary>
    Dictionary<CommonFXTypes, AFXController> PrefabForTypes = new Dictionary<CommonFXTypes, AFXController>();

    public AFXController FX_DefaultHitNormal = null;
    public AFXController FX_DefaultHitCritical = null;
    public AFXController FX_GuardHit = null;
	public AFXController FX_PlayerSwitch = null;
	public AFXController FX_SkillLaunch = null;
    public AFXController FX_FlyOutScreenSmoke = null;
	public AFXController FX_FlyExplosion = null;
    public AFXController FX_DropCoin = null;
    public AFXController FX_DropCommon = null;
    public AFXController FX_DropRare = null;

    public AFXController FX_ChargeAura_lv1 = null;
    public AFXController FX_ChargeAura_lv2 = null;
    public AFXController FX_ChargeAura_lv3 = null;

    /// <summary>
    /// Number of resource-load coroutines still running. Initialize_IE holds the loading lock until
    /// this reaches zero.
    /// </summary>
    int loadingCount = 0;

    //////////
    public AnimationCurve FlyCurve = new AnimationCurve();
    public float FlySpeedFactor = 1.0f;
    public float FlyCurveTime = 0.3f;

    //////////
    public Color GuardOutlineColor = Color.blue;
    //////////
    public EntityColorController.ColorInfos ColorInfos_Damage = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_AttackPreparation = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_Heal = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_Poison = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_Acid = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_Freeze = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_Burn = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_AttackLock = new EntityColorController.ColorInfos();

    public PlayerUIController.ColorInfos UIColorInfos_Poison = new PlayerUIController.ColorInfos();
    public PlayerUIController.ColorInfos UIColorInfos_Acid = new PlayerUIController.ColorInfos();
    public PlayerUIController.ColorInfos UIColorInfos_Burn = new PlayerUIController.ColorInfos();

    //////////
    public List<AFXController> FXPrefabs = new List<AFXController>();
    /// <summary>
    /// Keyed by prefab reference, so a prefab used for several types, or also listed in FXPrefabs,
    /// shares one pool.
    /// </summary>
    Dictionary<AFXController, PoolSystem<AFXController>> PoolForFXPrefab = new Dictionary<AFXController, PoolSystem<AFXController>>();


	protected override void Awake()
    {
        base.Awake();

        // StartCoroutine runs the body up to its first yield right away, so the loading lock is
        // taken during Awake itself.
        StartCoroutine(Initialize_IE());
    }

    IEnumerator Initialize_IE()
    {
        //0. Init & Set default poolsize
        MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);
        
        InitializeFX(CommonFXTypes.DefaultHitNormal, FX_DefaultHitNormal);
        InitializeFX(CommonFXTypes.DefaultHitCritical, FX_DefaultHitCritical);
        InitializeFX(CommonFXTypes.GuardHit, FX_GuardHit);
        InitializeFX(CommonFXTypes.PlayerSwitch, FX_PlayerSwitch);
        InitializeFX(CommonFXTypes.SkillLaunch, FX_SkillLaunch);
        InitializeFX(CommonFXTypes.Charge_Lv1, FX_ChargeAura_lv1);
        InitializeFX(CommonFXTypes.Charge_Lv2, FX_ChargeAura_lv2);
        InitializeFX(CommonFXTypes.Charge_Lv3, FX_ChargeAura_lv3);

        InitializeFX(CommonFXTypes.FlyOutScreenSmoke, FX_FlyOutScreenSmoke);
        InitializeFX(CommonFXTypes.FlyExplosion, FX_FlyExplosion);
        InitializeFX(CommonFXTypes.Drop_Coin, FX_DropCoin);
        InitializeFX(CommonFXTypes.Drop_Common, FX_DropCommon);
        InitializeFX(CommonFXTypes.Drop_Rare, FX_DropRare);

        foreach (var pair in PathForFXType)
        {
            InitializeFXFromResources(pair.Key);
        }

        //1. Init Pools for random prefabs
        for (int iFX = 0; iFX < FXPrefabs.Count; iFX++)
        {
            // A prefab already pooled at three is not shrunk here, because GeneratePoolFromPrefab
            // only grows an existing pool.
            GeneratePoolFromPrefab(FXPrefabs[iFX], 1);
        }

        // Each load coroutine increments the counter before its first yield. The counter is
        // therefore already positive here for any load still pending, and this wait cannot end
        // early.
        while (loadingCount > 0)
        {
            yield return null;
        }

        MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock(this);
    }

    void InitializeFX(CommonFXTypes fxType, AFXController prefab)
    {
        // A null prefab leaves the type unmapped, so GetFXForType returns null for it.
        if (prefab != null)
        {
            PrefabForTypes.Add(fxType, prefab);
            GeneratePoolFromPrefab(prefab, 3);
        }
    }

    Coroutine InitializeFXFromResources(CommonFXTypes fxType)
	{
        return StartCoroutine(InitializeFXFromResources_IE(fxType));
	}

    System.Collections.IEnumerator InitializeFXFromResources_IE(CommonFXTypes fxType)
    {
        // Incremented before any yield, so the wait in Initialize_IE sees it immediately.
        loadingCount++;

        string name = string.Empty;
        bool success = PathForFXType.TryGetValue(fxType, out name);
        if (success && !string.IsNullOrEmpty(name))
        {
            // For example, ATK_UpLoop resolves to "FX/_common/Prefabs/eff_com_stats_atk002".
            var path = string.Format("FX/_common/Prefabs/{0}", name);
            var operation = AssetLoader.LoadAssetAsync<GameObject>(path);
            yield return operation;
            var fxPrefabObj = ExtensionTest.GetAsset<GameObject>(operation);

            // A failed load, or a prefab without an AFXController, leaves the type unmapped; the
            // counter below is still decremented.
            if (fxPrefabObj != null)
            {
                var fxPrefab = fxPrefabObj.GetComponent<AFXController>();
                InitializeFX(fxType, fxPrefab);
            }
        }

        // Reached on every path, including a missing name, so the counter always returns to zero.
        loadingCount--;
    }

    PoolSystem<AFXController> GetPoolFromPrefab(AFXController fxPrefab)
    {
        PoolSystem<AFXController> pool = null;
        PoolForFXPrefab.TryGetValue(fxPrefab, out pool);
        return pool;
    }

    /// <summary>
    /// The first call for a prefab creates its pool. Later calls only grow it: with an existing
    /// pool of 3, a request for 1 leaves it at 3, while a pool of 1 asked for 3 is set to 3.
    /// </summary>
    public void GeneratePoolFromPrefab(AFXController fxPrefab, int count)
    {
        if (fxPrefab != null)
        {
            var pool = GetPoolFromPrefab(fxPrefab);
            if (pool == null)
            {
                pool = new PoolSystem<AFXController>();
                pool.GeneratePoolFromPrefab(fxPrefab, count, FXHolder);

                PoolForFXPrefab.Add(fxPrefab, pool);
            }
            else if (pool.GetCount() < count)
            {
                pool.SetPoolCount(count);
            }
        }
    }

	AFXController GetPrefabForType(CommonFXTypes fxType)
    {
        AFXController prefab = null;
        bool success = PrefabForTypes.TryGetValue(fxType, out prefab);
        if (success)
        {      
            return prefab;
        }

        return null;
    }

    /// <summary>
    /// Two lookups, type to prefab and prefab to pool. Null is returned if the type was never
    /// initialized or its prefab has no pool.
    /// </summary>
    public AFXController GetFXForType(CommonFXTypes fxType)
	{
        AFXController prefab = GetPrefabForType(fxType);
		return GetFXFromPrefab(prefab);
	}

	public AFXController GetFXFromPrefab(AFXController fxPrefab)
	{
        if (fxPrefab == null)
        {
            return null;
        }

        PoolSystem<AFXController> pool = GetPoolFromPrefab(fxPrefab);
        if (pool == null)
        {
            return null;
        }

        return pool.Get();
	}

    //////////
    void launcDropFX(AFXController dropFX, Vector3 from, Transform target)
    {
    }

	/// <summary>
	/// Pairs the coin drop effect with the coin icon transform from BattleUIController as its
	/// target.
	/// </summary>
	public void LaunchCoinDropFX(Vector3 from)
	{
        var fx = GetFXForType(CommonFXTypes.Drop_Coin);
        var target = SimpleSingleton<BattleUIController>.GetInstance.Drop_CoinIconTransform;
        launcDropFX(fx, from, target);
	}

    public void LaunchCommonDropFX(Vector3 from)
    {
        var fx = GetFXForType(CommonFXTypes.Drop_Common);
        var target = SimpleSingleton<BattleUIController>.GetInstance.Drop_CommonIconTransform;
        launcDropFX(fx, from, target);
    }

    public void LaunchRareDropFX(Vector3 from)
    {
        var fx = GetFXForType(CommonFXTypes.Drop_Rare);
        var target = SimpleSingleton<BattleUIController>.GetInstance.Drop_RareIconTransform;
        launcDropFX(fx, from, target);
    }
}
