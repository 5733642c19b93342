using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One card of the card collection. A card the player has ever owned shows its portrait and name,
/// and a tap opens its details (the card at level 1); any other shows the unknown cover and does
/// nothing on a tap.
/// </summary>
public class MainUI_CardCollectionEntry : MonoBehaviour
{
	public Image PortraitImage;

	public Text NameText;

	/// <summary>
	/// Covers the entry of a card not obtained yet.
	/// </summary>
	public GameObject UnknownCover;

	public MasterData_Card Card { get; private set; }

	public bool IsObtained { get; private set; }

	public void Initialize(MasterData_Card card, bool isObtained)
	{
		// The portrait is loaded once per card, and only once the card is obtained.
		if (isObtained && (Card != card || !IsObtained))
		{
			AssetLoader.LoadToSprite(PortraitImage, card.PortraitPath);
		}
		Card = card;
		IsObtained = isObtained;
		PortraitImage.gameObject.SetActiveSafe(isObtained);
		UnknownCover.SetActiveSafe(!isObtained);
		if (NameText != null)
		{
			NameText.text = isObtained ? card.card_name : Localization.Get("CardCollection_Unknown");
		}
	}

	public void OnTap()
	{
		if (Card != null && IsObtained)
		{
			SoundManager.PlayCommonSE(Constants.UISEType.Validate);
			int characterLevel = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCharacterLevelForCard(Card);
			DialogManager.OpenDialog_CardDetails(new PlayerCharacterModel(Card, 1, characterLevel));
		}
	}
}
