using System;

namespace Models
{
	/// <summary>
	/// A passive skill of the passive skill master, with the name and text the details show
	/// </summary>
	[Serializable]
	public class MasterData_PassiveSkill : WebModelBase
	{
		public int passive_skill_id;
		public string skill_name;
		public string description;
	}
}
