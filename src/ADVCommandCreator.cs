/*
 * A MonoBehaviour singleton that maps a command keyword to a creator object and delegates the
 * parsing of parameter strings to it. Instance stays null until Awake has run, so GetCommand must
 * not be called through it before then.
 */
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable

public class ADVCommandCreator : MonoBehaviour
{
  /// <summary>
  /// Filled once in Awake. Keys are matched exactly and are case-sensitive.
  /// </summary>
  private Dictionary<string, AADVCommandCreator> cmdCreatorList;
  private static ADVCommandCreator instance;

  public static ADVCommandCreator Instance
  {
    get
    {
      return ADVCommandCreator.instance;
    }
  }

  private void Awake()
  {
    ADVCommandCreator.instance = this;
    this.cmdCreatorList = new Dictionary<string, AADVCommandCreator>()
    {
      {
        "move",
        (AADVCommandCreator) new ADVMoveCreator()
      },
      {
        "fadein",
        (AADVCommandCreator) new ADVFadeInCreator()
      },
      {
        "fadeout",
        (AADVCommandCreator) new ADVFadeOutCreator()
      },
      {
        "bgm",
        (AADVCommandCreator) new ADVBGMCreator()
      },
      {
        "se",
        (AADVCommandCreator) new ADVSECreator()
      }
    };
  }

  /// <summary>
  /// Returns null when the key has no creator, and also when that creator rejects exParam. The
  /// keyword must still be part of exParam, because each creator strips it from that string itself.
  /// </summary>
  public MarbleADVObjectActionCommand.IActionCommand GetCommand(string key, string exParam)
  {
    MarbleADVObjectActionCommand.IActionCommand actionCommand = (MarbleADVObjectActionCommand.IActionCommand) null;
    if (this.cmdCreatorList.ContainsKey(key))
      actionCommand = this.cmdCreatorList[key].CreateActionCommand(exParam);
    return actionCommand;
  }
}
