/*
 * Builds a BGM action command from a string such as "bgm(1, title)". The keyword must sit at index
 * 0. The "bgm(" prefix, all ")" and all spaces are removed, and the remainder is split on commas.
 */
using UnityEngine;
#pragma warning disable

public class ADVBGMCreator : AADVCommandCreator
{
  public override MarbleADVObjectActionCommand.IActionCommand CreateActionCommand(string extraParams)
  {
    if (extraParams.IndexOf("bgm") != 0)
    {
      Debug.LogError((object) " 「bgm」 keyword is not found ! ");
      return (MarbleADVObjectActionCommand.IActionCommand) null;
    }
    string str = extraParams.Replace("bgm(", string.Empty);
    string[] strArray = (str.Replace(")", string.Empty)).Replace(" ", string.Empty).Split(char.Parse(","));
    MarbleADVObjectActionCommand.ADVBGM advbgm = (MarbleADVObjectActionCommand.ADVBGM) null;
    // For "bgm(1,title)" this gives ["1","title"], so play is true and the ID is "title". With
    // fewer than two values, null is returned.
    if (strArray.Length >= 2)
    {
      bool play = strArray[0] == "1";
      string bgmID = strArray[1];
      advbgm = new MarbleADVObjectActionCommand.ADVBGM(play, bgmID, false);
    }
    return (MarbleADVObjectActionCommand.IActionCommand) advbgm;
  }
}
