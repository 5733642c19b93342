using System;

namespace Models
{
	/// <summary>
	/// An active skill of the active skill master: the skill a character's card uses in battle,
	/// its SP cost, the animation it plays (SkillIndex) and the voice line that announces it
	/// </summary>
	[Serializable]
	public class MasterData_ActiveSkill : WebModelBase
	{
		public int active_skill_id;

		/// <summary>
		/// The character (MasterData_Character) whose cards have this skill
		/// </summary>
		public int character_id;
		public string name;
		public string description;
		public int sp;
		public int voice_id;
		public int animation_id;

		public int AnimationID
		{
			get { return animation_id; }
		}
	}
}
