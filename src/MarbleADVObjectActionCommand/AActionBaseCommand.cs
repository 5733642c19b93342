using UnityEngine;

namespace MarbleADVObjectActionCommand
{
  /// <summary>
  /// A command that lasts directionTime seconds: localTime runs from 0 and stops at directionTime
  /// exactly, RunContents is called on every Run (the last call with localTime == directionTime),
  /// then the command is finished.
  /// </summary>
  public abstract class AActionBaseCommand : IActionCommand
  {
    protected float directionTime;
    protected float localTime;
    protected GameObject targetObject;
    private bool running;

    protected AActionBaseCommand(float directionTime)
    {
      this.directionTime = directionTime;
    }

    public void Ready(RectTransform targetRtf)
    {
      this.targetObject = targetRtf.gameObject;
      this.localTime = 0.0f;
      this.running = true;
      this.Ready();
    }

    protected abstract void Ready();

    protected abstract void RunContents();

    public void Run(float deltaTime)
    {
      if (!this.running)
        return;
      this.localTime = this.directionTime <= 0.0f ? this.directionTime : Mathf.Min(this.localTime + deltaTime, this.directionTime);
      this.RunContents();
      if (this.localTime >= this.directionTime)
        this.running = false;
    }

    public void Reset()
    {
      this.localTime = 0.0f;
      this.running = this.targetObject != null;
    }

    public void ForceFinish()
    {
      this.running = false;
    }

    public bool IsRunning()
    {
      return this.running;
    }
  }
}
