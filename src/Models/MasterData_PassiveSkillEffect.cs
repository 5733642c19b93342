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

		/// <summary>
		/// Seconds between two ticks of a kind that acts again and again (regen, poison...)
		/// </summary>
		public float effect_tick = 1f;

		public PassiveEffectData.PassiveEffects EffectType
		{
			get { return (PassiveEffectData.PassiveEffects)effect_type; }
		}

		public float EffectTick
		{
			get { return effect_tick; }
		}
	}
}
