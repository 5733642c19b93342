using System;

namespace Models
{
	/// <summary>
	/// A cleared challenge
	/// </summary>
	[Serializable]
	public class UserChallengeCleared : WebModelBase
	{
		public int challenge_id;
	}
}
