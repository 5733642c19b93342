using UnityEngine;

namespace MarbleADVObjectActionCommand
{
  /// <summary>
  /// Moves the target from where it stands to a slot of ADVPositionManager over directionTime.
  /// </summary>
  public sealed class ADVMove : AActionBaseCommand
  {
    private int positionID;
    private Vector3 from;
    private Vector3 to;

    public ADVMove(float directionTime, int positionID)
      : base(directionTime)
    {
      this.positionID = positionID;
    }

    protected override void Ready()
    {
      this.from = this.targetObject.transform.localPosition;
      this.to = ADVPositionManager.Instance.GetADVPosition(this.positionID);
    }

    protected override void RunContents()
    {
      float t = this.directionTime <= 0.0f ? 1f : this.localTime / this.directionTime;
      this.targetObject.transform.localPosition = Vector3.Lerp(this.from, this.to, t);
    }
  }
}
