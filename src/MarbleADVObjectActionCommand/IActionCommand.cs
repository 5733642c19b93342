using UnityEngine;

namespace MarbleADVObjectActionCommand
{
  /// <summary>
  /// One command of an ADV script acting on one object of the ADV stage: Ready once with the
  /// target, then Run every frame with the frame's time until IsRunning is false.
  /// </summary>
  public interface IActionCommand
  {
    void Ready(RectTransform targetRtf);

    void Run(float deltaTime);

    void Reset();

    void ForceFinish();

    bool IsRunning();
  }
}
