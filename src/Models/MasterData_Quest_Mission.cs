using System;

namespace Models
{
	/// <summary>
	/// A mission of the quest mission master: the goal of a quest, as its name tells the player
	/// </summary>
	[Serializable]
	public class MasterData_Quest_Mission : WebModelBase
	{
		public int mission_id;
		public string name;
	}
}
