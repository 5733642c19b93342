/*
 * Level-design action that calls Lock on every WallElement on the Door object and its active
 * descendants. It reports Success whether or not Door is set.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

[Category("Marble-LD")]
public class LockDoor : MarbleLDAction
{
    public BBParameter<Transform> Door = new BBParameter<Transform>();

    protected override AEntityCommand.ActionResult OnExecuteAction()
    {
        if (Door.value != null)
        {
            var doorsContainers = Door.value.GetComponentsInChildren<WallElement>();
            for (int i = 0; i < doorsContainers.Length; i++)
            {
                doorsContainers[i].Lock();
            }
        }
        return AEntityCommand.ActionResult.Success;
    }
}
