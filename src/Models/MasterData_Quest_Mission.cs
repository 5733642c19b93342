using System;

namespace Models
{
	/// <summary>
	/// A mission of the quest mission master: the goal of a quest, as its name tells the player
	/// </summary>
	[Serializable]
	public class MasterData_Quest_Mission : WebModelBase
	{
		public enum ObjectiveTypes
		{
			None = 0,
			BossExtermination = 1,
			NormalExtermination = 2,
			OtherExtermination = 3,
			SafeArea = 4,
			AreaProtection = 5,
			Survive = 6,
			Protection_1 = 7,
			Protection_2 = 8,
			ItemCollection = 9,
		}

		public int mission_id;
		public string name;

		/// <summary>
		/// The kind of goal (ObjectiveTypes); 0 counts as defeating every enemy
		/// </summary>
		public int objective_type;

		/// <summary>
		/// The goal's figure: seconds to survive, items to collect
		/// </summary>
		public int value1;

		public ObjectiveTypes ObjectiveType
		{
			get { return (ObjectiveTypes)objective_type; }
		}
	}
}
