using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The enemy master, master file key "Enemies"
	/// </summary>
	[Serializable]
	public class MasterData_Enemies : AMasterDataTable<MasterData_Enemy>
	{
		public List<MasterData_Enemy> Enemies
		{
			get { return rows; }
		}

		public MasterData_Enemy GetEnemyForModelID(int modelID)
		{
			return rows.Find(x => x.model_id == modelID);
		}

		/// <summary>
		/// The battle model of that enemy at that level (1 at least); null when the enemy master has
		/// no such model
		/// </summary>
		public static BattleCharacterModel GetBattleEnemyModel(int modelID, int level)
		{
			MasterData_Enemy enemy = MonoSingleton<WebModelData>.GetInstance.MasterData.Enemies.GetEnemyForModelID(modelID);
			if (enemy == null)
			{
				return null;
			}

			int levelUps = Math.Max(level, 1) - 1;
			var model = new BattleCharacterModel();
			model.model_id = enemy.model_id;
			model.data_id = enemy.model_id;
			model.voice_id = enemy.voice_id;
			model.level = Math.Max(level, 1);
			model.hp = enemy.hp + enemy.hp_per_level * levelUps;
			model.sp = enemy.sp;
			model.atk = enemy.atk + enemy.atk_per_level * levelUps;
			model.def = enemy.def + enemy.def_per_level * levelUps;
			model.poise = enemy.poise;
			model.critical_rate = enemy.critical_rate;
			return model;
		}
	}
}
