/*
 * An instant command that either crossfades to a BGM track or fades the current BGM out through
 * SoundManager. It keeps no running state.
 */
using UnityEngine;
#pragma warning disable

namespace MarbleADVObjectActionCommand
{
  public sealed class ADVBGM : IActionCommand
  {
    private string bgmID;
    private bool play;
    private const float fadeTime = 1f;

    public ADVBGM(bool play, string bgmID, bool loop)
    {
      this.bgmID = bgmID;
      this.play = play;
    }

    public void Ready(RectTransform targetRtf)
    {
      // Any case other than a play request with a null or empty ID returns here.
      if (!string.IsNullOrEmpty(this.bgmID) || !this.play)
        return;
      this.bgmID = string.Empty;
    }

    public void Run(float deltaTime)
    {
      // With no ID, nothing happens, so a stop command also needs an ID to take effect.
      if (string.IsNullOrEmpty(this.bgmID))
        return;
      if (this.play)
        SoundManager.FadeOutFadeInBGM(this.bgmID, 1f);
      else
        SoundManager.FadeOutBGM(0.3f);
    }

    public void Reset()
    {
    }

    public void ForceFinish()
    {
    }

    /// <summary>
    /// Always false, so the command counts as finished as soon as it has run.
    /// </summary>
    public bool IsRunning()
    {
      return false;
    }
  }
}
