/*
 * Fades a UI graphic in from transparent to opaque. In Ready it also reparents the object and
 * places it at a slot chosen by positionID. targetObject, localTime and directionTime come from
 * AActionBaseCommand. RunContents scales alpha by elapsed time.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable

namespace MarbleADVObjectActionCommand
{
  public sealed class ADVFadeIn : AActionBaseCommand
  {
    private MaskableGraphic targetImage;
    private int positionID;

    public ADVFadeIn(float directionTime, int positionID)
      : base(directionTime)
    {
      this.positionID = positionID;
    }

    protected override void Ready()
    {
      this.targetImage = this.targetObject.GetComponent<MaskableGraphic>();
      // Without a MaskableGraphic, nothing is prepared, and RunContents calls ForceFinish on its
      // first call.
      if (!(bool) ((Object) this.targetImage))
        return;
      this.targetImage.color = new Color(this.targetImage.color.r, this.targetImage.color.g, this.targetImage.color.b, 0.0f);
      this.SetParentAndPosition();
    }

    private void SetParentAndPosition()
    {
      // The parent must be registered as current before the position is read, since both calls go
      // through the same ADVPositionManager.
      ADVPositionManager.Instance.SetParentCurrent(this.targetObject.transform.parent.GetComponent<RectTransform>());
      this.targetObject.GetComponent<RectTransform>().localPosition = ADVPositionManager.Instance.GetADVPosition(this.positionID);
    }

    protected override void RunContents()
    {
      if ((bool) ((Object) this.targetImage))
      {
        // Alpha grows linearly. For example, with directionTime 0.5 and localTime 0.25, alpha is
        // 0.5.
        float num = 1f * (this.localTime / this.directionTime);
        Color color = this.targetImage.color;
        this.targetImage.color = new Color(color.r, color.g, color.b, num);
      }
      else
        this.ForceFinish();
    }
  }
}
