using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a value against its cap, such as a level or a card's luck: the number while below the
/// cap, the MAX mark once it is reached.
/// </summary>
public class LuckIcon : MonoBehaviour
{
	public Text ValueText;
	public GameObject MaxIcon;

	/// <summary>
	/// True when the value last given reached its cap.
	/// </summary>
	public bool IsMax { get; private set; }

	public void Create(int value, int maxValue)
	{
		IsMax = value >= maxValue;

		if (ValueText != null)
		{
			ValueText.text = value.ToString();
			ValueText.enabled = !IsMax;
		}
		MaxIcon.SetActiveSafe(IsMax);
	}

	/// <summary>
	/// The card's luck against its max_luck.
	/// </summary>
	public void Create(Models.PlayerCharacterModel characterModel)
	{
		Create(characterModel.luck, characterModel.Card.max_luck);
	}

	public void Clear()
	{
		IsMax = false;

		if (ValueText != null)
		{
			ValueText.text = string.Empty;
			ValueText.enabled = true;
		}
		MaxIcon.SetActiveSafe(false);
	}
}
