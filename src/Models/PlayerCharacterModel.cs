using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// A card as a playable character at a level and luck; a UserCard is one, and other screens
	/// build one from a master card to show a card the player does not own, or a simulated level.
	/// Stats come from the master card's min_* (level 1) and max_* (max_level) values
	/// </summary>
	[Serializable]
	public class PlayerCharacterModel : AEntityData_Leveled
	{
		public int luck;

		private MasterData_Card card;

		/// <summary>
		/// The level of the player's character of this card, as given to the constructor; 1 when
		/// not given
		/// </summary>
		public int CharacterLevel { get; protected set; }

		/// <summary>
		/// Used when a reply fills the model by name
		/// </summary>
		public PlayerCharacterModel()
		{
			CharacterLevel = 1;
		}

		public PlayerCharacterModel(MasterData_Card card, int level, int characterLevel, int luck)
		{
			this.card = card;
			this.level = level;
			this.luck = luck;
			CharacterLevel = characterLevel;
		}

		public PlayerCharacterModel(MasterData_Card card, int level, int characterLevel)
			: this(card, level, characterLevel, 0)
		{
		}

		/// <summary>
		/// A copy of that character's card, level and luck (a user card as a plain character)
		/// </summary>
		public PlayerCharacterModel(PlayerCharacterModel character)
			: this(character.Card, character.level, character.CharacterLevel, character.luck)
		{
		}

		/// <summary>
		/// The master row of the card; a subclass may look it up instead of keeping it
		/// </summary>
		public virtual MasterData_Card Card
		{
			get { return card; }
		}

		/// <summary>
		/// The card's element; None when there is no master row
		/// </summary>
		public virtual ApiConstants.CardElements Element
		{
			get { return Card != null ? Card.Element : ApiConstants.CardElements.None; }
		}

		/// <summary>
		/// The card's passive skills: its master row's passive_skill_id, when it has one and the
		/// passive skill master holds it
		/// </summary>
		public List<MasterData_PassiveSkill> PassiveSkills
		{
			get
			{
				var skills = new List<MasterData_PassiveSkill>();
				MasterData_Card master = Card;
				if (master != null && master.passive_skill_id != 0)
				{
					MasterData_PassiveSkill skill = MonoSingleton<WebModelData>.GetInstance.MasterData.PassiveSkills.GetPassiveSkillForID(master.passive_skill_id);
					if (skill != null)
					{
						skills.Add(skill);
					}
				}
				return skills;
			}
		}

		/// <summary>
		/// The card's max_level; the current level when there is no master row
		/// </summary>
		public override int MaxLevel
		{
			get
			{
				MasterData_Card master = Card;
				return master != null ? master.max_level : level;
			}
		}

		public override int level_type
		{
			get { return Card != null ? Card.level_type : 0; }
		}

		public override int Natural_HP
		{
			get { return Card != null ? GetStatForLevel(Card.min_hp, Card.max_hp, level, MaxLevel) : 0; }
		}

		public override int Natural_ATK
		{
			get { return Card != null ? GetStatForLevel(Card.min_atk, Card.max_atk, level, MaxLevel) : 0; }
		}

		public override int Natural_DEF
		{
			get { return Card != null ? GetStatForLevel(Card.min_def, Card.max_def, level, MaxLevel) : 0; }
		}

		public override int Natural_SP
		{
			get { return Card != null ? GetStatForLevel(Card.min_sp, Card.max_sp, level, MaxLevel) : 0; }
		}
	}
}
