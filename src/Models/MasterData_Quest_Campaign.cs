using System;

namespace Models
{
	/// <summary>
	/// A campaign running on a quest: its kind (type_id) and its value
	/// </summary>
	[Serializable]
	public class MasterData_Quest_Campaign : WebModelBase
	{
		public enum Types
		{
			None = 0,
			Stamina = 1,
			Drop = 2,
			Experience = 3,
			Reward = 4,
			HeroPoint = 5,
		}

		public int campaign_id;
		public int quest_id;
		public int type_id;
		public int val;

		public Types Type
		{
			get { return (Types)type_id; }
		}
	}
}
