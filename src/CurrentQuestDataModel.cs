using System.Collections;
using System.Collections.Generic;
using Models;

/// <summary>
/// The data of one quest run (CurrentQuestModel.Data): the server's UUID for it, whether it was
/// resumed from a save, its result, who took part, and what quest/end answered.
/// </summary>
public class CurrentQuestDataModel
{
	public string QuestUUID { get; set; }

	/// <summary>
	/// True from a resume until the battle has restored the save
	/// </summary>
	public bool IsLoadFromSave { get; set; }

	public BattlePhaseManager.Results Result { get; set; }

	/// <summary>
	/// The decks' owners that were in the battle at its end
	/// </summary>
	public List<PlayerInfoModel> ParticipatingPlayers { get; private set; } = new List<PlayerInfoModel>();

	/// <summary>
	/// The reply of quest/end
	/// </summary>
	public Hashtable QuestResultData { get; set; }

	public List<MasterData_DropObject> QuestDrops { get; set; } = new List<MasterData_DropObject>();

	/// <summary>
	/// The members' rarity sent at quest/end
	/// </summary>
	public int totalRarity;

	/// <summary>
	/// The view_ids sent as members at quest/end
	/// </summary>
	public ArrayList memberList = new ArrayList();

	/// <summary>
	/// The other players among the members
	/// </summary>
	public List<PlayerInfoModel> memberData = new List<PlayerInfoModel>();
}
