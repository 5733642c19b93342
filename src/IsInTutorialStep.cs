/*
 * Level-design condition that is true while TutorialManager's current step equals the chosen Step.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

[Category("Marble-LD")]
public class IsInTutorialStep : MarbleLDCondition
{
    public BBParameter<TutorialManager.TutorialSteps> Step = new BBParameter<TutorialManager.TutorialSteps>();

    protected override bool OnCheck()
    {
        return SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == Step.value;
    }
}
