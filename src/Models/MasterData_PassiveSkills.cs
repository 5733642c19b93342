using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The passive skill master, master file key "PassiveSkills"
	/// </summary>
	[Serializable]
	public class MasterData_PassiveSkills : AMasterDataTable<MasterData_PassiveSkill>
	{
		public List<MasterData_PassiveSkill> PassiveSkills
		{
			get { return rows; }
		}

		/// <summary>
		/// The skill of that id, null when the master has none
		/// </summary>
		public MasterData_PassiveSkill GetPassiveSkillForID(int passiveSkillID)
		{
			return rows.Find(x => x.passive_skill_id == passiveSkillID);
		}
	}
}
