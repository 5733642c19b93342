/*
 * Shows floating battle text for this entity's HP and SP changes and, for non-heroes, an HP gauge
 * that follows it. Handlers are attached to CharacteristicsController in OnEnable and removed in
 * OnDisable. Initialize must be called to create the gauge. Update then shows the gauge and keeps
 * it at the entity, OnDisable hides it, and OnDestroy destroys its GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(EntityController))]
public class EntityUIController : MonoBehaviour
{
    EntityController entityController;
    HPGaugeController gaugeController;

    void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    /// <summary>
    /// The gauge is its own GameObject created by HPGaugeManager, so it is destroyed here along
    /// with this component.
    /// </summary>
    void OnDestroy()
    {
        if(gaugeController != null)
        {
            GameObject.Destroy(gaugeController.gameObject);
        }
    }

    /// <summary>
    /// Relies on Awake having cached entityController, and on CharacteristicsController being
    /// available whenever the component is enabled.
    /// </summary>
    void OnEnable()
    {
        entityController.CharacteristicsController.OnHPDamage += OnHPDamaged;
        entityController.CharacteristicsController.OnHPHeal += OnHPHealed;
        entityController.CharacteristicsController.OnSPDamage += OnSPDamaged;
        entityController.CharacteristicsController.OnSPHeal += OnSPHealed;
    }
    
    void OnDisable()
    {
        entityController.CharacteristicsController.OnHPDamage -= OnHPDamaged;
        entityController.CharacteristicsController.OnHPHeal -= OnHPHealed;
        entityController.CharacteristicsController.OnSPDamage -= OnSPDamaged;
        entityController.CharacteristicsController.OnSPHeal -= OnSPHealed;

        if (gaugeController != null)
        {
            gaugeController.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Heroes get no gauge, so Update does nothing for them.
    /// </summary>
    public void Initialize()
    {
        if (entityController.Container.Faction != AEntityContainer.Factions.Heroes)
        {
            gaugeController = SimpleSingleton<BattleUIController>.GetInstance.HPGaugeManager.CreateHPGauge(entityController);
        }
    }

    /// <summary>
    /// Heroes always get PlayerDamage. For others, a critical hit gets CriticalEnemyDamage. Guarded
    /// damage overrides both, so a guarded critical on an enemy shows GuardDamage.
    /// </summary>
    void OnHPDamaged(int hp, bool isCritical, bool isGuardedDamage, bool isSmashAttack)
    {
        BattleTextManager.TextTypes textType = BattleTextManager.TextTypes.EnemyDamage;
        if (entityController.Container.Faction == AEntityContainer.Factions.Heroes)
        {
            textType = BattleTextManager.TextTypes.PlayerDamage;
        }
        else
        {
            if (isCritical)
            {
                textType = BattleTextManager.TextTypes.CriticalEnemyDamage;
            }
            else
            {
                textType = BattleTextManager.TextTypes.EnemyDamage;
            }
        }
        if (isGuardedDamage)
        {
            textType = BattleTextManager.TextTypes.GuardDamage;
        }

        SimpleSingleton<BattleUIController>.GetInstance.TextManager.SpawnText(textType, hp.ToString(), entityController.LocalTransform);
    }

    void OnHPHealed(int hp)
    {
        SimpleSingleton<BattleUIController>.GetInstance.TextManager.SpawnText(BattleTextManager.TextTypes.Heal, hp.ToString(), entityController.LocalTransform);
    }

    void OnSPDamaged(int sp)
    {
        BattleTextManager.TextTypes textType = BattleTextManager.TextTypes.SPDamage;

        SimpleSingleton<BattleUIController>.GetInstance.TextManager.SpawnText(textType, sp.ToString(), entityController.LocalTransform);
    }

    void OnSPHealed(int sp)
    {
        SimpleSingleton<BattleUIController>.GetInstance.TextManager.SpawnText(BattleTextManager.TextTypes.SPHeal, sp.ToString(), entityController.LocalTransform);
    }
    void Update()
    {
        if (gaugeController != null)
        {
            // Shows again a gauge that OnDisable hid, once the component runs again.
            if (!gaugeController.gameObject.activeSelf)
            {
                gaugeController.gameObject.SetActive(true);
            }

            gaugeController.RefreshPosition(entityController.LocalTransform.position);
        }
    }
}
