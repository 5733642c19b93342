using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The player's challenges: cleared ones whose reward is not yet taken, and those in progress
	/// </summary>
	[Serializable]
	public class UserChallengeContainer : WebModelBase
	{
		public List<UserChallengeCleared> cleared = new List<UserChallengeCleared>();
		public List<UserChallengeInfo> doing = new List<UserChallengeInfo>();
	}
}
