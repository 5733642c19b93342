using System;

namespace Models
{
	/// <summary>
	/// An enemy of the enemy master: the model it loads (model_id, as a stage's spawn points name
	/// it), its stats at level 1 and what each further level adds
	/// </summary>
	[Serializable]
	public class MasterData_Enemy : WebModelBase
	{
		public int model_id;
		public string name;
		public int voice_id;

		public int hp;
		public int sp;
		public int atk;
		public int def;
		public int poise;
		public int critical_rate;

		public int hp_per_level;
		public int atk_per_level;
		public int def_per_level;
	}
}
