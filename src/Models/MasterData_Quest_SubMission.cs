using System;

namespace Models
{
	/// <summary>
	/// A sub-mission of a quest (quest sub-mission master): an extra goal, as its name tells the
	/// player
	/// </summary>
	[Serializable]
	public class MasterData_Quest_SubMission : WebModelBase
	{
		public enum SubMissionTypes
		{
			None = 0,
			ClearTime = 1,
			MaxContinue = 2,
			MaxUnitDown = 3,
			MinSkillUse = 4,
		}

		public int sub_mission_id;
		public int quest_id;
		public string name;

		/// <summary>
		/// How the battle checks the goal (SubMissionTypes) against value1: at most value1 seconds,
		/// continues or heroes down, at least value1 skills; 0 is met by any win
		/// </summary>
		public int submission_type;
		public int value1;

		public SubMissionTypes SubMissionType
		{
			get { return (SubMissionTypes)submission_type; }
		}
	}
}
