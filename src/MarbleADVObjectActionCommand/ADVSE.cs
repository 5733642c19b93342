/*
 * Plays one sound effect from the ADV folder as an action command; the played flag keeps later Run
 * calls silent until Ready or Reset clears it, and ForceFinish sets it so the sound is skipped.
 */
using UnityEngine;

namespace MarbleADVObjectActionCommand
{
  /// <summary>
  /// Plays a sound effect of the "ADV" folder once, on its first Run.
  /// </summary>
  public sealed class ADVSE : IActionCommand
  {
    private const string Folder = "ADV";
    private string seID;
    private bool played;

    public ADVSE(string seID)
    {
      this.seID = seID;
    }

    public void Ready(RectTransform targetRtf)
    {
      this.played = false;
    }

    public void Run(float deltaTime)
    {
      if (this.played || string.IsNullOrEmpty(this.seID))
        return;
      this.played = true;
      SoundManager.PlaySE(Folder, this.seID);
    }

    public void Reset()
    {
      this.played = false;
    }

    public void ForceFinish()
    {
      this.played = true;
    }

    public bool IsRunning()
    {
      // Always false, so the command never holds the script while the sound plays.
      return false;
    }
  }
}
