using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how many objective items are collected out of how many are needed.
/// </summary>
public class RescueItemCounter : MonoBehaviour
{
	public Text CountText;

	public void SetValue(int count, int target)
	{
		if (CountText != null)
		{
			CountText.text = string.Format("{0} / {1}", Mathf.Min(count, target), target);
		}
		gameObject.SetActive(target > 0);
	}
}
