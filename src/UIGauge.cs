using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar that shows a value from 0 to 1 as the fill of its image.
/// </summary>
public class UIGauge : MonoBehaviour
{
	public Image Fill;

	/// <summary>
	/// The shown value, 0 to 1
	/// </summary>
	public float Value
	{
		get { return Fill != null ? Fill.fillAmount : 0f; }
		set { SetValue(value); }
	}

	public void SetValue(float value)
	{
		if (Fill != null)
			Fill.fillAmount = Mathf.Clamp01(value);
	}
}
