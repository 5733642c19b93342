using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The challenge master, master file key "Challenges"
	/// </summary>
	[Serializable]
	public class MasterData_Challenges : AMasterDataTable<MasterData_Challenge>
	{
		public List<MasterData_Challenge> Challenges
		{
			get { return rows; }
		}

		public MasterData_Challenge GetChallengeForID(int challengeID)
		{
			return rows.Find(x => x.challenge_id == challengeID);
		}
	}
}
