/*
 * Builds a fade-in command from a string such as "fadein(0.5, 2)", giving directionTime 0.5 and
 * positionID 2.
 */
using UnityEngine;
#pragma warning disable

public class ADVFadeInCreator : AADVCommandCreator
{
  public override MarbleADVObjectActionCommand.IActionCommand CreateActionCommand(string extraParams)
  {
    // Unlike the BGM creator, the keyword may appear anywhere in the string.
    if (extraParams.IndexOf("fadein") != -1)
    {
      string str = extraParams.Replace("fadein(", string.Empty);
      string[] strArray = (str.Replace(")", string.Empty)).Replace(" ", string.Empty).Split(char.Parse(","));
      // A malformed number throws from Parse. Passing only one value throws
      // IndexOutOfRangeException.
      float directionTime = float.Parse(strArray[0]);
      int positionID = int.Parse(strArray[1]);
      return (MarbleADVObjectActionCommand.IActionCommand) new MarbleADVObjectActionCommand.ADVFadeIn(directionTime, positionID);
    }
    Debug.LogError((object) " 「fadein」 keyword is not found ! ");
    return (MarbleADVObjectActionCommand.IActionCommand) null;
  }
}
