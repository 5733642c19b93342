using System;

namespace Models
{
	/// <summary>
	/// One effect of a passive skill: its kind (PassiveEffectData.PassiveEffects) and its value
	/// </summary>
	[Serializable]
	public class MasterData_PassiveSkillEffect : WebModelBase
	{
		public int effect_type;
		public int effect_value;

		public PassiveEffectData.PassiveEffects EffectType
		{
			get { return (PassiveEffectData.PassiveEffects)effect_type; }
		}
	}
}
