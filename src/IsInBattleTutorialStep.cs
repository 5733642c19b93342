/*
 * Level-design condition that is true while BattleTutorialManager's current action equals the
 * chosen Step.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

[Category("Marble-LD")]
public class IsInBattleTutorialStep : MarbleLDCondition
{
    public BBParameter<BattleTutorialManager.Actions> Step = new BBParameter<BattleTutorialManager.Actions>();

    protected override bool OnCheck()
    {
        return SimpleSingleton<BattleTutorialManager>.GetInstance.GetCurrentAction() == Step.value;
    }
}
