using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The active skill master, master file key "ActiveSkills"
	/// </summary>
	[Serializable]
	public class MasterData_ActiveSkills : AMasterDataTable<MasterData_ActiveSkill>
	{
		public List<MasterData_ActiveSkill> ActiveSkills
		{
			get { return rows; }
		}

		public MasterData_ActiveSkill GetActiveSkillForID(int activeSkillID)
		{
			return rows.Find(x => x.active_skill_id == activeSkillID);
		}

		/// <summary>
		/// The skills of that character, in the master's order (the skill buttons' order)
		/// </summary>
		public List<MasterData_ActiveSkill> GetActiveSkillsForCharacter(int characterID)
		{
			return rows.FindAll(x => x.character_id == characterID);
		}
	}
}
