using System;

namespace Models
{
	/// <summary>
	/// A level of the character level master: the total experience that reaches it, the status
	/// bonuses it gives and how many sub-card slots it opens
	/// </summary>
	[Serializable]
	public class MasterData_CharacterLevel : WebModelBase
	{
		public int level;
		public long exp;
		public int bonus_hp;
		public int bonus_sp;
		public int bonus_atk;
		public int bonus_def;
		public int sub_card_num;
	}
}
