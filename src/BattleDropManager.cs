using System.Collections.Generic;
using Models;

/// <summary>
/// What the heroes picked up in the battle: the drops (sent at quest/end), the map coins and the
/// objective items of an ItemCollection mission.
/// </summary>
public class BattleDropManager : SimpleSingleton<BattleDropManager>
{
	public List<MasterData_DropObject> ObtainedDrops = new List<MasterData_DropObject>();

	public int MapCoinCount { get; private set; }

	public int ObjectiveItemCount { get; private set; }

	/// <summary>
	/// Takes the saved drops and objective item count back
	/// </summary>
	public void LoadData(List<MasterData_DropObject> drops, int objectiveItemCount)
	{
		ObtainedDrops = drops ?? new List<MasterData_DropObject>();
		ObjectiveItemCount = objectiveItemCount;
	}
}
