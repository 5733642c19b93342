using System;

namespace Models
{
	/// <summary>
	/// How many times a quest was played and won
	/// </summary>
	[Serializable]
	public class UserQuestModel : WebModelBase
	{
		public int quest_id;
		public int total_cnt;
		public int win_cnt;
	}
}
