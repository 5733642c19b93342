using System;

namespace Models
{
	/// <summary>
	/// A challenge in progress and its count so far
	/// </summary>
	[Serializable]
	public class UserChallengeInfo : WebModelBase
	{
		public int challenge_id;
		public int count;

		public MasterData_Challenge Challenge
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.GetChallengeForID(challenge_id); }
		}

		/// <summary>
		/// Whether the count reached the challenge's
		/// </summary>
		public bool IsCleared
		{
			get { return Challenge != null && count >= Challenge.count; }
		}
	}
}
