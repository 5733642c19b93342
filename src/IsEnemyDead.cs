/*
 * Level-design condition that turns true once every enemy spawn point under Enemy with valid spawn
 * data has spawned and its enemy is dead or null; points without valid data are ignored, and an
 * unset Enemy succeeds at once.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

[Category("Marble-LD")]
public class IsEnemyDead : MarbleLDCondition
{
    public BBParameter<Transform> Enemy = new BBParameter<Transform>();

    /// <summary>
    /// After the first true result this latches, so every later check returns false and the
    /// condition fires only once.
    /// </summary>
    private bool succedeed = false;
    private SpawnPoint_Enemy[] Enemies;

    protected override bool OnCheck()
    {
        if (succedeed)
            return false;

        if (!Enemy.isNull)
        {
            if (Enemies == null)
                Enemies = Enemy.value.GetComponentsInChildren<SpawnPoint_Enemy>();
            for (int i = 0; i < Enemies.Length; i++)
            {
                if (Enemies[i].IsSpawnDataValid == false)
                    continue;

                if (Enemies[i].IsSpawned == false || (Enemies[i].Enemy != null && Enemies[i].Enemy.Entity.DeathController.IsDead == false))
                {
                    return false;
                }
            }
        }
        succedeed = true;
        return true;
    }
}
