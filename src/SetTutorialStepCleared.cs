/*
 * Level-design action that marks the chosen Step as completed in BattleTutorialManager and then
 * always reports Success.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

[Category("Marble-LD")]
public class SetTutorialStepCleared : MarbleLDAction
{
    public BBParameter<BattleTutorialManager.Actions> Step = new BBParameter<BattleTutorialManager.Actions>();

    protected override AEntityCommand.ActionResult OnExecuteAction()
    {
        SimpleSingleton<BattleTutorialManager>.GetInstance.SetActionCompleted(Step.value);
        return AEntityCommand.ActionResult.Success;
    }
}
