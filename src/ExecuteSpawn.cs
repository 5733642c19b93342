/*
 * Level-design action that calls Spawn on every SpawnPoint_Enemy on the SpawnPoint object and its
 * active descendants. It always reports Success, even when SpawnPoint is unset.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

[Category("Marble-LD")]
public class ExecuteSpawn : MarbleLDAction
{
    public BBParameter<Transform> SpawnPoint = new BBParameter<Transform>();

    protected override AEntityCommand.ActionResult OnExecuteAction()
    {
        if (!SpawnPoint.isNull)
        {
            var spawnPoints = SpawnPoint.value.GetComponentsInChildren<SpawnPoint_Enemy>();
            for (int i = 0; i < spawnPoints.Length; i++)
            {
                spawnPoints[i].Spawn();
            }
        }
        return AEntityCommand.ActionResult.Success;
    }
}
