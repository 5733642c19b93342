using System;

namespace Models
{
	/// <summary>
	/// A sub-mission of a quest (quest sub-mission master): an extra goal, as its name tells the
	/// player
	/// </summary>
	[Serializable]
	public class MasterData_Quest_SubMission : WebModelBase
	{
		public int sub_mission_id;
		public int quest_id;
		public string name;
	}
}
