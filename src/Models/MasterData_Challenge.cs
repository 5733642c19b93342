using System;

namespace Models
{
	/// <summary>
	/// A challenge of the challenge master: reach count of the kind type_id. Cleared means the
	/// server reported it cleared and its reward is waiting; completed means the reward was taken,
	/// which is kept on the device
	/// </summary>
	[Serializable]
	public class MasterData_Challenge : WebModelBase
	{
		public int challenge_id;
		public int type_id;
		public int count;
		public string name;
		public string description;

		/// <summary>
		/// What clearing it gives, from the challenge reward master
		/// </summary>
		public System.Collections.Generic.List<MasterData_ChallengeReward> ChallengeRewards
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.ChallengeRewards.GetRewardsForChallengeID(challenge_id); }
		}

		public bool IsCleared
		{
			get { return MonoSingleton<WebModelData>.GetInstance.UserInfos.challenge_list.cleared.Exists(x => x.challenge_id == challenge_id); }
		}

		/// <summary>
		/// Kept by PlayerPrefsHelper; it can only be set
		/// </summary>
		public bool IsCompleted
		{
			get { return PlayerPrefsHelper.IsChallengeCompleted(this); }
			set
			{
				if (value)
				{
					PlayerPrefsHelper.SetChallengeCompleted(this);
				}
			}
		}
	}
}
