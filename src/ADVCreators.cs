using UnityEngine;

/// <summary>
/// "fadeout(t)": fades the target out over t seconds.
/// </summary>
public class ADVFadeOutCreator : AADVCommandCreator
{
  public override MarbleADVObjectActionCommand.IActionCommand CreateActionCommand(string extraParams)
  {
    string[] values = ADVMoveCreator.Values(extraParams, "fadeout");
    float directionTime;
    if (values == null || values.Length < 1 || !float.TryParse(values[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out directionTime))
    {
      Debug.LogError(" 「fadeout」 keyword is not found ! ");
      return null;
    }
    return new MarbleADVObjectActionCommand.ADVFadeOut(directionTime);
  }
}

/// <summary>
/// "move(t,pos)": moves the target to the slot pos over t seconds.
/// </summary>
public class ADVMoveCreator : AADVCommandCreator
{
  public override MarbleADVObjectActionCommand.IActionCommand CreateActionCommand(string extraParams)
  {
    string[] values = Values(extraParams, "move");
    float directionTime;
    int positionID;
    if (values == null || values.Length < 2
        || !float.TryParse(values[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out directionTime)
        || !int.TryParse(values[1], out positionID))
    {
      Debug.LogError(" 「move」 keyword is not found ! ");
      return null;
    }
    return new MarbleADVObjectActionCommand.ADVMove(directionTime, positionID);
  }

  /// <summary>
  /// The comma-separated values of "keyword(a, b)", without spaces; null when the string does not
  /// start with the keyword.
  /// </summary>
  public static string[] Values(string extraParams, string keyword)
  {
    if (extraParams == null || extraParams.IndexOf(keyword + "(") != 0)
      return null;
    return extraParams.Substring(keyword.Length + 1).Replace(")", string.Empty).Replace(" ", string.Empty).Split(',');
  }
}

/// <summary>
/// "se(id)": plays the sound effect id.
/// </summary>
public class ADVSECreator : AADVCommandCreator
{
  public override MarbleADVObjectActionCommand.IActionCommand CreateActionCommand(string extraParams)
  {
    string[] values = ADVMoveCreator.Values(extraParams, "se");
    if (values == null || values.Length < 1 || values[0].Length == 0)
    {
      Debug.LogError(" 「se」 keyword is not found ! ");
      return null;
    }
    return new MarbleADVObjectActionCommand.ADVSE(values[0]);
  }
}
