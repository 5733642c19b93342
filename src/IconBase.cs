using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the card and gadget icons: the number shown on an icon while it is selected, which
/// lists show in the order the icons were tapped.
/// </summary>
public class IconBase : MonoBehaviour
{
	/// <summary>
	/// The number on the selection mark; may be left unassigned, then nothing is shown.
	/// </summary>
	public Text SelectNumberText;

	/// <summary>
	/// Shows num on the selection mark, e.g. 3 for the third icon selected; 0 or less clears it.
	/// </summary>
	public void SetSelectNumbger(int num)
	{
		if (SelectNumberText != null)
		{
			SelectNumberText.text = num > 0 ? num.ToString() : string.Empty;
		}
	}
}
