using System.Collections.Generic;
using Models;

/// <summary>
/// The quest the player is choosing or playing (WebModelData.CurrentQuestModel): the quest picked
/// and the support players picked for it, then the decks and the run's data (Data) once it starts.
/// </summary>
public class CurrentQuestModel
{
	public MasterData_Quest SelectedQuest { get; set; }

	/// <summary>
	/// The kind of area the area list shows (main story or event)
	/// </summary>
	public MasterData_Area.AreaTypes SelectedAreaType { get; set; } = MasterData_Area.AreaTypes.Main;

	public MasterData_Area SelectedArea { get; set; }

	/// <summary>
	/// Null for the main story as a whole
	/// </summary>
	public MasterData_Chapter SelectedChapter { get; set; }

	/// <summary>
	/// True when the chosen quest is played online (multiplayer)
	/// </summary>
	public bool IsOnlineQuest { get; set; }

	/// <summary>
	/// Raised with the new difficulty when SelectedDifficulty changes
	/// </summary>
	public event System.Action<MasterData_Quest.Difficulties> OnDifficultySwitch;

	private MasterData_Quest.Difficulties selectedDifficulty = MasterData_Quest.Difficulties.Normal;

	public MasterData_Quest.Difficulties SelectedDifficulty
	{
		get { return selectedDifficulty; }
		set
		{
			if (selectedDifficulty == value)
			{
				return;
			}
			selectedDifficulty = value;
			if (OnDifficultySwitch != null)
			{
				OnDifficultySwitch(value);
			}
		}
	}

	/// <summary>
	/// The supports going with the player, made from the support list's entries.
	/// </summary>
	public List<PlayerInfoModel> SelectedSupports { get; private set; } = new List<PlayerInfoModel>();

	/// <summary>
	/// The running quest: its UUID, result and what the end of the quest gives
	/// </summary>
	public CurrentQuestDataModel Data { get; set; } = new CurrentQuestDataModel();

	/// <summary>
	/// True on the device that started the quest on the server (the room's master)
	/// </summary>
	public bool IsQuestMaster { get; set; }

	/// <summary>
	/// The player's own deck for the battle
	/// </summary>
	public CurrentBattleDeck CurrentDeck { get; set; }

	/// <summary>
	/// One deck per selected support, in SelectedSupports order
	/// </summary>
	public List<CurrentBattleDeck> SupportDecks { get; private set; } = new List<CurrentBattleDeck>();

	/// <summary>
	/// The decks of the other players of the room
	/// </summary>
	public List<CurrentBattleDeck> OnlineDecks { get; private set; } = new List<CurrentBattleDeck>();

	/// <summary>
	/// The quest's campaigns running as it started
	/// </summary>
	public List<MasterData_Quest_Campaign> CurrentCampaigns { get; set; } = new List<MasterData_Quest_Campaign>();

	/// <summary>
	/// Forgets the quest run: the quest, its supports, decks, campaigns and data. The menu choices
	/// (area, chapter, difficulty) stay.
	/// </summary>
	public void Clear()
	{
		SelectedQuest = null;
		IsOnlineQuest = false;
		IsQuestMaster = false;
		SelectedSupports.Clear();
		CurrentDeck = null;
		SupportDecks.Clear();
		OnlineDecks.Clear();
		if (CurrentCampaigns == null)
		{
			CurrentCampaigns = new List<MasterData_Quest_Campaign>();
		}
		CurrentCampaigns.Clear();
		Data = new CurrentQuestDataModel();
	}
}
