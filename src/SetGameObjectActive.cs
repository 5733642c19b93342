/*
 * Level-design action that sets the chosen GameObject active or inactive according to Active. It
 * reports Success even when no GameObject is assigned.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

[Category("Marble-LD")]
public class SetGameObjectActive : MarbleLDAction
{
    public BBParameter<GameObject> GameObject = new BBParameter<GameObject>();
    public BBParameter<bool> Active = new BBParameter<bool>();

    protected override AEntityCommand.ActionResult OnExecuteAction()
    {
        if (!GameObject.isNull)
        {
            GameObject.value.SetActive(Active.value);
        }
        return AEntityCommand.ActionResult.Success;
    }
}
