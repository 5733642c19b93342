using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;

/// <summary>
/// Plays the camera movie (a boss's arrival) around the target: the battle waits in the game movie
/// phase until it ends, and so does the action, which then succeeds. With no animation, the
/// camera's default boss clip plays.
/// </summary>
[Category("Marble-LD")]
public class PlayGameMovie : MarbleLDAction
{
    public CameraAnimation Animation;
    public BBParameter<Transform> Target = new BBParameter<Transform>();

    protected override AEntityCommand.ActionResult OnExecuteAction()
    {
        SimpleSingleton<BattlePhaseManager>.GetInstance.PlayGameMovie(Animation, Target.value);
        return AEntityCommand.ActionResult.None;
    }

    protected override AEntityCommand.ActionResult OnUpdateAction()
    {
        return SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle ? AEntityCommand.ActionResult.Success : AEntityCommand.ActionResult.None;
    }
}
