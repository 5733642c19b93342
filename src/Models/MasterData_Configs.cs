using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The config master, master file key "Configs": rows {key, value} where key is a ConfigKeys
	/// name and value a number, e.g. {"key": "MaxUserLevel", "value": 99}
	/// </summary>
	[Serializable]
	public class MasterData_Configs : AMasterDataTable<MasterData_Config>
	{
		public enum ConfigKeys
		{
			QuestLifeTime,
			MaxUserLevel,
			MaxFollowerNum,
			NicknameCharacterLimit,
			PresentTTL,
			SellMaxCount,
			StaminaRecoveryPoint,
			StaminaRecoverySecond,
		}

		public List<MasterData_Config> Configs
		{
			get { return rows; }
		}

		/// <summary>
		/// The row of that key, null when the master has none
		/// </summary>
		public MasterData_Config GetConfig(ConfigKeys key)
		{
			string name = key.ToString();
			return rows.Find(x => x.key == name);
		}

		public long GetLong(ConfigKeys key, long defaultValue = 0)
		{
			MasterData_Config config = GetConfig(key);
			return config != null ? config.value : defaultValue;
		}

		public int GetInt(ConfigKeys key, int defaultValue = 0)
		{
			MasterData_Config config = GetConfig(key);
			return config != null ? (int)config.value : defaultValue;
		}
	}
}
