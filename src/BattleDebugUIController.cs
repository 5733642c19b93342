using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug overlay of the battle scene: when its command display is switched on, it shows the
/// command queue of the player's entity, which the command controller writes each frame.
/// </summary>
public class BattleDebugUIController : SimpleSingleton<BattleDebugUIController>
{
    public bool IsCommandDisplayActive = false;
    public Text CommandText;

    public string CommandString { get; private set; }

    public void SetCommandString(string commandString)
    {
        CommandString = commandString;
        if (CommandText != null)
        {
            CommandText.text = commandString;
        }
    }
}
