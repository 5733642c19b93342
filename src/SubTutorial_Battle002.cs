/*
 * Runs the second battle tutorial once the battle phase starts. It clears input, shows one dialog,
 * waits for a tap on the input-mode container while a second dialog is shown, then shows five more
 * dialogs. Unlike the first battle tutorial, it locks no abilities and leaves the time scale
 * alone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SubTutorial_Battle002 : ABattleTutorialController
{
    #region fields

    readonly static List<TutorialDialog> SwipeDialogs;
    readonly static List<TutorialDialog> TapButtonDialogs;
    readonly static List<TutorialDialog> InputModelDialogs;

    #endregion
    #region properties

    public BattleTutorialManager.Actions CurrentAction { get; private set; }

    #endregion
    #region method

    protected override bool ShouldStartTutorial()
    {
        return SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.Battle_002;
    }

    protected override IEnumerator DoTutorial_IE()
    {
        // The wait is polled every frame with no timeout; the dialogs start only once the battle
        // phase is active.
        while (!SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle)
            yield return null;

        // Held touches and queued commands are dropped before the first dialog opens.
        this.ResetInput();
        yield return this.DisplayDialogs(SwipeDialogs);

        var target = SimpleSingleton<BattleUIController>.GetInstance.InputModeContainer;

        // The tap wait runs only when the container's transform is non-null; the first
        // TapButtonDialogs entry is shown during the wait and hidden after it.
        yield return this.DisplayTap(target.transform, TapButtonDialogs[0]);

        yield return this.DisplayDialogs(InputModelDialogs);
    }

    #endregion

    #region constructor

    /// <summary>
    /// The lists are built once and shared by every instance; TapButtonDialogs must keep at least
    /// one entry because its first item is read directly.
    /// </summary>
    static SubTutorial_Battle002()
    {
        SwipeDialogs = new List<TutorialDialog>()
            {
                new TutorialDialog() { ContentKey = "tutorial_battle002_input_001", FrameAnchor = TutorialDialog.FrameAnchors.Top },
            };
        TapButtonDialogs = new List<TutorialDialog>()
            {
                new TutorialDialog() { ContentKey = "tutorial_battle002_input_002", FrameAnchor = TutorialDialog.FrameAnchors.Top },
            };
        InputModelDialogs = new List<TutorialDialog>()
            {
                new TutorialDialog() { ContentKey = "tutorial_battle002_input_003", FrameAnchor = TutorialDialog.FrameAnchors.Top },
                new TutorialDialog() { ContentKey = "tutorial_battle002_input_004", FrameAnchor = TutorialDialog.FrameAnchors.Top },
                new TutorialDialog() { ContentKey = "tutorial_battle002_input_005", FrameAnchor = TutorialDialog.FrameAnchors.Top },
                new TutorialDialog() { ContentKey = "tutorial_battle002_input_006", FrameAnchor = TutorialDialog.FrameAnchors.Top },
                new TutorialDialog() { ContentKey = "tutorial_battle002_input_007", FrameAnchor = TutorialDialog.FrameAnchors.Top }
            };
    }

    #endregion
}
