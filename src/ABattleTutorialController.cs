/*
 * Base class for battle tutorials that adds one helper for releasing held input and clearing the
 * player's queued commands.
 */
using UnityEngine;

public abstract class ABattleTutorialController : ATutorialController
{
    #region method

    protected void ResetInput()
    {
        // The held input is released first and then the player's command queue is emptied, so
        // nothing queued before a tutorial step carries into the next one.
        SimpleSingleton<InputManager>.GetInstance.ForceRelease();
        SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Input.Input.CommandController.ClearCommands();
    }

    #endregion
}
