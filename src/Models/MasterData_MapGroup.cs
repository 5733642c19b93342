using System;

namespace Models
{
	/// <summary>
	/// A map of a quest, from the map group master: the stage scene (BattleScenes/Stages/map_id),
	/// its place in the quest (sort) and the BGM played on it (0 for none)
	/// </summary>
	[Serializable]
	public class MasterData_MapGroup : WebModelBase
	{
		public int quest_id;
		public string map_id;
		public int sort;
		public int normal_bgm_id;
	}
}
