using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A badge with a number, such as the count of presents or cleared missions on the home screen:
/// shown with the count, or hidden.
/// </summary>
public class IconCoundBadge : MonoBehaviour
{
	public Text CountText;

	/// <summary>
	/// Shows the badge with that count.
	/// </summary>
	public void ShowCountBsadge(int count)
	{
		if (CountText != null)
		{
			CountText.text = count.ToString();
		}
		ShowEnable(true);
	}

	public void ShowEnable(bool enable)
	{
		gameObject.SetActive(enable);
	}
}
