/*
 * Fades a UI graphic from whatever alpha it had in Ready down to zero. At the end it hands the
 * parent back to ADVPositionManager as temporary.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MarbleADVObjectActionCommand
{
  public sealed class ADVFadeOut : AActionBaseCommand
  {
    private MaskableGraphic targetImage;
    private float initialAlpha;

    public ADVFadeOut(float directionTime)
      : base(directionTime)
    {
    }

    protected override void Ready()
    {
      this.targetImage = this.targetObject.GetComponent<MaskableGraphic>();
      if (!(bool) ((Object) this.targetImage))
        return;
      // The alpha is captured here so that a partially visible image fades from its own level
      // rather than from 1.
      this.initialAlpha = this.targetImage.color.a;
    }

    protected override void RunContents()
    {
      if ((bool) ((Object) this.targetImage))
      {
        // For example, with initialAlpha 0.8, directionTime 1 and localTime 0.5, alpha becomes
        // 0.4.
        float num = this.initialAlpha - this.initialAlpha * (this.localTime / this.directionTime);
        Color color = this.targetImage.color;
        this.targetImage.color = new Color(color.r, color.g, color.b, num);
        // The parent is released only when localTime equals directionTime exactly.
        if ((double) this.directionTime != (double) this.localTime)
          return;
        ADVPositionManager.Instance.SetParentTemp(this.targetObject.transform.parent.GetComponent<RectTransform>(), true);
      }
      else
        this.ForceFinish();
    }
  }
}
