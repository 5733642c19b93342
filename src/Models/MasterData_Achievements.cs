using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The title word master, master file key "Achievements"
	/// </summary>
	[Serializable]
	public class MasterData_Achievements : AMasterDataTable<MasterData_Achievement>
	{
		public List<MasterData_Achievement> achievements
		{
			get { return rows; }
		}

		public MasterData_Achievement GetAchievementFromID(int achievementID)
		{
			return rows.Find(x => x.achievement_id == achievementID);
		}
	}
}
