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
	}
}
