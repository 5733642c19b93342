using System;

namespace Models
{
	/// <summary>
	/// A character the player owns; id is the user's own id for it, character_id the master id
	/// </summary>
	[Serializable]
	public class UserCharacter : WebModelBase
	{
		public int id;
		public int character_id;
		public int level = 1;
		public long exp;

		/// <summary>
		/// The character's row in the loaded character master, null when it has none
		/// </summary>
		public MasterData_Character Character
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Characters.GetCharacterForCharacterID(character_id); }
		}

		/// <summary>
		/// The row of the character level master for this level (a blank row when it has none)
		/// </summary>
		public MasterData_CharacterLevel CharacterLevel
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.CharacterLevels.GetLevel(level) ?? new MasterData_CharacterLevel { level = level }; }
		}

		/// <summary>
		/// True at the highest level of the character level master
		/// </summary>
		public bool IsMaxLevel
		{
			get { return level >= MonoSingleton<WebModelData>.GetInstance.MasterData.CharacterLevels.MaxLevel; }
		}

		/// <summary>
		/// Experience still needed for the next level, 0 at the highest
		/// </summary>
		public long ExpUntilNextLevel
		{
			get
			{
				MasterData_CharacterLevel next = MonoSingleton<WebModelData>.GetInstance.MasterData.CharacterLevels.GetLevel(level + 1);
				return next == null ? 0 : Math.Max(0, next.exp - exp);
			}
		}

		/// <summary>
		/// How far the experience is between this level and the next, 0 to 1 (1 at the highest)
		/// </summary>
		public float ExpRatio
		{
			get
			{
				MasterData_CharacterLevel next = MonoSingleton<WebModelData>.GetInstance.MasterData.CharacterLevels.GetLevel(level + 1);
				if (next == null)
				{
					return 1f;
				}
				long from = CharacterLevel.exp;
				return next.exp <= from ? 1f : Math.Min(1f, Math.Max(0f, (float)(exp - from) / (next.exp - from)));
			}
		}
	}
}
