using UnityEngine;

/// <summary>
/// Download progress shown in a gauge while master data or bundles load.
/// </summary>
public class DialogDownloadGaugeController : ADialog
{
    public UIGauge Gauge;

    public override bool IsEscapable
    {
        get { return false; }
    }

    public void SetValue(float value)
    {
        Gauge.SetValue(value);
    }
}
