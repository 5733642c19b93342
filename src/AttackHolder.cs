/*
 * Holds the attack prefabs a character can use and hands out pooled instances of them by attack
 * type. On Awake, each assigned prefab field gets its own PoolSystem, built with one instance
 * parented under this transform and stored in a dictionary keyed by the enum's integer value;
 * unassigned fields get no pool. GetAttackForType looks that key up and returns whatever the
 * pool's Get hands back, or null when the type has no pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackHolder : MonoBehaviour
{
    /// <summary>
    /// The integer values are the dictionary keys, so callers passing a raw int must use these
    /// numbers: combos 0 to 5, skills from 100, charges from 200, swipe 501. Keep values unique,
    /// since a repeated value with both prefabs assigned would make Dictionary.Add throw during
    /// Awake.
    /// </summary>
    public enum AttackTypes
    {
        Attack_Combo_01 = 0,
        Attack_Combo_02 = 1,
        Attack_Combo_03 = 2,
        Attack_Combo_04 = 3,
        Attack_Combo_05 = 4,
        Attack_Combo_06 = 5,
        Attack_Skill_01 = 100,
        Attack_Skill_02 = 101,
        Attack_Skill_03 = 102,
        Attack_Skill_04 = 103,
        Attack_Skill_05 = 104,
        Attack_Charge_01 = 200,
        Attack_Charge_02 = 201,
        Attack_Charge_03 = 202,
        Attack_Swipe_01 = 501,
    }
    public AAttack Attack_Combo_01;
    public AAttack Attack_Combo_02;
    public AAttack Attack_Combo_03;
    public AAttack Attack_Combo_04;
    public AAttack Attack_Combo_05;
    public AAttack Attack_Combo_06;

    public AAttack Attack_Skill_01;
    public AAttack Attack_Skill_02;
    public AAttack Attack_Skill_03;
    public AAttack Attack_Skill_04;
    public AAttack Attack_Skill_05;

    public AAttack Attack_Charge_01;
    public AAttack Attack_Charge_02;
    public AAttack Attack_Charge_03;

    public AAttack Attack_Swipe_01;

    public int ComboCount = 3;

    /// <summary>
    /// Maps (int)AttackTypes to the pool built for that prefab; it is filled only in Awake.
    /// </summary>
    private Dictionary<int, PoolSystem<AAttack>> AttackPoolForTypes = new Dictionary<int, PoolSystem<AAttack>>();

    private void Awake()
    {
        GeneratePoolForPrefab(Attack_Combo_01, AttackTypes.Attack_Combo_01);
        GeneratePoolForPrefab(Attack_Combo_02, AttackTypes.Attack_Combo_02);
        GeneratePoolForPrefab(Attack_Combo_03, AttackTypes.Attack_Combo_03);
        GeneratePoolForPrefab(Attack_Combo_04, AttackTypes.Attack_Combo_04);
        GeneratePoolForPrefab(Attack_Combo_05, AttackTypes.Attack_Combo_05);
        GeneratePoolForPrefab(Attack_Combo_06, AttackTypes.Attack_Combo_06);

        GeneratePoolForPrefab(Attack_Skill_01, AttackTypes.Attack_Skill_01);
        GeneratePoolForPrefab(Attack_Skill_02, AttackTypes.Attack_Skill_02);
        GeneratePoolForPrefab(Attack_Skill_03, AttackTypes.Attack_Skill_03);
        GeneratePoolForPrefab(Attack_Skill_04, AttackTypes.Attack_Skill_04);
        GeneratePoolForPrefab(Attack_Skill_05, AttackTypes.Attack_Skill_05);

        GeneratePoolForPrefab(Attack_Charge_01, AttackTypes.Attack_Charge_01);
        GeneratePoolForPrefab(Attack_Charge_02, AttackTypes.Attack_Charge_02);
        GeneratePoolForPrefab(Attack_Charge_03, AttackTypes.Attack_Charge_03);

        GeneratePoolForPrefab(Attack_Swipe_01, AttackTypes.Attack_Swipe_01);
    }

    private void GeneratePoolForPrefab(AAttack attackPrefab, AttackTypes attackType)
    {
        if (attackPrefab != null)
        {
            var attackPool = new PoolSystem<AAttack>();
            attackPool.GeneratePoolFromPrefab(attackPrefab, 1, this.transform);
            AttackPoolForTypes.Add((int)attackType, attackPool);
        }
    }

    public AAttack GetAttackForType(AttackTypes attackType)
    {
        return GetAttackForType((int)attackType);
    }

    /// <summary>
    /// Accepts the raw integer key, so a value outside the enum still works if it matches a pooled
    /// key; any other value returns null.
    /// </summary>
    public AAttack GetAttackForType(int attackType)
    {
        AAttack attack = null;
        PoolSystem<AAttack> poolSystem = null;

        bool isValid = AttackPoolForTypes.TryGetValue(attackType, out poolSystem);
        if(isValid && poolSystem != null)
        {
            AAttack attackGet = poolSystem.Get();
            return attackGet;
        }

        return attack;
    }
}
