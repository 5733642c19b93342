using System;

namespace Models
{
	/// <summary>
	/// A gadget at a level; a UserGadget is one, and other screens build one from a master gadget.
	/// Stats come from the master gadget's min_* (level 1) and max_* (max_level) values
	/// </summary>
	[Serializable]
	public class GadgetDataModel : AEntityData_Leveled
	{
		private MasterData_Gadget gadget;

		/// <summary>
		/// Used when a reply fills the model by name
		/// </summary>
		public GadgetDataModel()
		{
		}

		public GadgetDataModel(MasterData_Gadget gadget, int level)
		{
			this.gadget = gadget;
			this.level = level;
		}

		/// <summary>
		/// The master row of the gadget; a subclass may look it up instead of keeping it
		/// </summary>
		public virtual MasterData_Gadget Gadget
		{
			get { return gadget; }
		}

		/// <summary>
		/// The gadget's max_level; the current level when there is no master row
		/// </summary>
		public override int MaxLevel
		{
			get
			{
				MasterData_Gadget master = Gadget;
				return master != null ? master.max_level : level;
			}
		}

		public override int level_type
		{
			get { return Gadget != null ? Gadget.level_type : 0; }
		}

		/// <summary>
		/// The gadget's passive skill, null when it has none
		/// </summary>
		public MasterData_PassiveSkill PassiveSkill
		{
			get
			{
				MasterData_Gadget master = Gadget;
				if (master == null || master.passive_skill_id == 0)
				{
					return null;
				}
				return MonoSingleton<WebModelData>.GetInstance.MasterData.PassiveSkills.GetPassiveSkillForID(master.passive_skill_id);
			}
		}

		public override int Natural_HP
		{
			get { return Gadget != null ? GetStatForLevel(Gadget.min_hp, Gadget.max_hp, level, MaxLevel) : 0; }
		}

		public override int Natural_ATK
		{
			get { return Gadget != null ? GetStatForLevel(Gadget.min_atk, Gadget.max_atk, level, MaxLevel) : 0; }
		}

		public override int Natural_DEF
		{
			get { return Gadget != null ? GetStatForLevel(Gadget.min_def, Gadget.max_def, level, MaxLevel) : 0; }
		}

		public override int Natural_SP
		{
			get { return Gadget != null ? GetStatForLevel(Gadget.min_sp, Gadget.max_sp, level, MaxLevel) : 0; }
		}
	}
}
