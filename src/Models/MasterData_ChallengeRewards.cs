using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The challenge reward master, master file key "ChallengeRewards"
	/// </summary>
	[Serializable]
	public class MasterData_ChallengeRewards : AMasterDataTable<MasterData_ChallengeReward>
	{
		public List<MasterData_ChallengeReward> GetRewardsForChallengeID(int challengeID)
		{
			return rows.FindAll(x => x.challenge_id == challengeID);
		}
	}
}
