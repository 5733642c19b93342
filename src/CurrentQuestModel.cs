using System.Collections.Generic;
using Models;

/// <summary>
/// The quest the player is choosing or playing (WebModelData.CurrentQuestModel): the quest picked
/// and the support players picked for it.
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
}
