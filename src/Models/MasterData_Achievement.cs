using System;

namespace Models
{
	/// <summary>
	/// A word of the user's title, earned by the user (UserInfos.achievement lists the ids)
	/// </summary>
	[Serializable]
	public class MasterData_Achievement : WebModelBase
	{
		public int achievement_id;
		public string achievement;
	}
}
