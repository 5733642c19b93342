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
	/// The supports going with the player, made from the support list's entries.
	/// </summary>
	public List<PlayerInfoModel> SelectedSupports { get; private set; } = new List<PlayerInfoModel>();
}
