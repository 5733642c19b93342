using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player slot of the matchmaking room: the player with their leader card, an empty slot
/// (searching while the room is open to matchmaking) or a locked one past the quest's player count.
/// </summary>
public class MatchmakingEntryController : MonoBehaviour
{
	public GameObject PlayerRoot;
	public GameObject EmptyRoot;
	public GameObject SearchingRoot;
	public GameObject LockedRoot;
	public GameObject MasterIcon;
	public Text NameText;
	public UICardEntry LeaderCard;

	/// <summary>
	/// The player shown, null for an empty or locked slot
	/// </summary>
	public PhotonPlayer Player { get; private set; }

	/// <summary>
	/// The player's info read from their properties
	/// </summary>
	public PlayerInfoModel Model { get; private set; }

	public bool IsLocked { get; private set; }

	/// <summary>
	/// Shows the player: nickname, host mark and leader card
	/// </summary>
	public void Initialize(PhotonPlayer player, PlayerInfoModel model)
	{
		Player = player;
		Model = model;
		IsLocked = false;

		SetRoot(PlayerRoot);
		if (MasterIcon != null)
			MasterIcon.SetActive(player.isMasterClient);
		if (NameText != null)
			NameText.text = model.nickname;
		if (LeaderCard != null && model.main != null)
			LeaderCard.Initialize(model.main);
	}

	/// <summary>
	/// An empty slot; it shows the search while the room is open to matchmaking
	/// </summary>
	public void Clear(bool isInMatchmaking)
	{
		Player = null;
		Model = null;
		IsLocked = false;

		SetRoot(isInMatchmaking && SearchingRoot != null ? SearchingRoot : EmptyRoot);
		if (MasterIcon != null)
			MasterIcon.SetActive(false);
		if (NameText != null)
			NameText.text = string.Empty;
	}

	/// <summary>
	/// A slot the quest does not allow
	/// </summary>
	public void SetLocked()
	{
		Player = null;
		Model = null;
		IsLocked = true;

		SetRoot(LockedRoot);
		if (MasterIcon != null)
			MasterIcon.SetActive(false);
		if (NameText != null)
			NameText.text = string.Empty;
	}

	/// <summary>
	/// The leader card stops answering taps while another menu is on top
	/// </summary>
	public void OnLoseFocus()
	{
		if (LeaderCard != null)
			LeaderCard.SetInteractive(false);
	}

	public void OnGainFocus()
	{
		if (LeaderCard != null)
			LeaderCard.SetInteractive(true);
	}

	void SetRoot(GameObject shown)
	{
		GameObject[] roots = { PlayerRoot, EmptyRoot, SearchingRoot, LockedRoot };
		for (int i = 0; i < roots.Length; ++i)
		{
			if (roots[i] != null)
				roots[i].SetActive(roots[i] == shown);
		}
	}
}
