/*
 * Intro cut-in that, before playing, writes the selected quest's mission name into the objective
 * panel. It hides that panel when there is no current quest model or selected quest.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CutInController_Intro : CutInController_Animator
{
    public GameObject ObjectiveContainer;
    public Text ObjectiveText;

    public override Coroutine LaunchAnimation()
    {
        // The text and panel are updated even when the cut-in is already playing, since
        // base.LaunchAnimation is called in every case.
        if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel != null && MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest != null)
        {
            ObjectiveText.text = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.QuestMission.name;
            ObjectiveContainer.SetActiveSafe(true);
        }
        else
        {
            ObjectiveContainer.SetActiveSafe(false);
        }
        return base.LaunchAnimation();
    }
}
