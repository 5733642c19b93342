using System;
using System.Collections.Generic;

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

		/// <summary>
		/// What the skill does, one effect a row
		/// </summary>
		public List<MasterData_PassiveSkillEffect> effects = new List<MasterData_PassiveSkillEffect>();

		public List<MasterData_PassiveSkillEffect> SkillEffects
		{
			get { return effects; }
		}
	}
}
