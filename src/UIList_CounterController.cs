using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The box counter of a list: how many objects are held against the box size, e.g. "32/50". The
/// count shows in WarningColor once the box is full.
/// </summary>
public class UIList_CounterController : MonoBehaviour
{
	public Text CounterText;

	public Color NormalColor = Color.white;

	public Color WarningColor = Color.red;

	public void SetCounter(int count, int max)
	{
		if (CounterText != null)
		{
			CounterText.text = string.Format("{0}/{1}", count, max);
			CounterText.color = count >= max ? WarningColor : NormalColor;
		}
	}
}
