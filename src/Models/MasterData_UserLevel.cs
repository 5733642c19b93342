using System;

namespace Models
{
	/// <summary>
	/// What a player level gives, and the exp needed to leave it
	/// </summary>
	[Serializable]
	public class MasterData_UserLevel : WebModelBase
	{
		public int level;
		public int max_friend_num;
		public int max_stamina;
		public long required_exp;
		public int max_deck_num;
	}
}
