/*
 * Holds the loaded title conjunctions and finds one by id, which AchievementModel uses to get a
 * conjunction's text.
 */
using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The title conjunction master, master file key "Achievement_Conjunctions"
	/// </summary>
	[Serializable]
	public class MasterData_Achievement_Conjunctions : AMasterDataTable<MasterData_Achievement_Conjunction>
	{
		public List<MasterData_Achievement_Conjunction> achievement_conjunctions
		{
			get { return rows; }
		}

		public MasterData_Achievement_Conjunction GetConjunctionFromID(int conjunctionID)
		{
			// Gives the first row with that id, or null when none matches or nothing is loaded
			// yet.
			return rows.Find(x => x.conjunction_id == conjunctionID);
		}
	}
}
