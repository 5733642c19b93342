using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// A character as it fights: its stats at its level, the model and voice it uses, and its
	/// skills. Built from a player's card (the constructor below) or from an enemy's master data
	/// </summary>
	[Serializable]
	public class BattleCharacterModel : WebModelBase
	{
		/// <summary>
		/// Stats the cards do not carry: the same for every card
		/// </summary>
		public const int DefaultPoise = 100;
		public const int DefaultCriticalRate = 5;
		public const float DefaultPOISE_RegenTimer = 2f;
		public const float DefaultPOISE_FullRegenTimer = 5f;

		public int hp;
		public int sp;
		public int atk;
		public int def;
		public int poise = DefaultPoise;

		/// <summary>
		/// Chance in percent that a hit is critical
		/// </summary>
		public int critical_rate = DefaultCriticalRate;

		public int model_id;
		public int voice_id;

		/// <summary>
		/// The master row the character comes from: the card id for a player's character, the
		/// enemy id for an enemy
		/// </summary>
		public int data_id;
		public int level = 1;

		/// <summary>
		/// Seconds without a POISE change, and at most seconds below full, before POISE refills
		/// </summary>
		public float POISE_RegenTimer = DefaultPOISE_RegenTimer;
		public float POISE_FullRegenTimer = DefaultPOISE_FullRegenTimer;

		/// <summary>
		/// The player's card; null for an enemy
		/// </summary>
		public MasterData_Card MasterCard;

		public List<MasterData_PassiveSkill> PassiveSkills = new List<MasterData_PassiveSkill>();
		public List<MasterData_ActiveSkill> ActiveSkills = new List<MasterData_ActiveSkill>();

		public BattleCharacterModel()
		{
		}

		/// <summary>
		/// A player's card at its level: its stats, its character's model, its passive skill and
		/// its character's active skills
		/// </summary>
		public BattleCharacterModel(PlayerCharacterModel character)
		{
			MasterCard = character.Card;
			hp = character.hp;
			sp = character.sp;
			atk = character.atk;
			def = character.def;
			level = character.level;
			PassiveSkills = character.PassiveSkills;
			if (MasterCard != null)
			{
				data_id = MasterCard.card_id;
				voice_id = MasterCard.character_id;
				MasterDataContainer master = MonoSingleton<WebModelData>.GetInstance.MasterData;
				MasterData_Character masterCharacter = master.Characters.GetCharacterForCharacterID(MasterCard.character_id);
				model_id = masterCharacter != null ? masterCharacter.default_model_id : MasterCard.character_id;
				ActiveSkills = master.ActiveSkills.GetActiveSkillsForCharacter(MasterCard.character_id);
			}
		}
	}
}
