using System;

namespace Models
{
	/// <summary>
	/// A card the player owns; id is the user's own id for it, card_id the master id. Its level
	/// and luck are the PlayerCharacterModel's
	/// </summary>
	[Serializable]
	public class UserCard : PlayerCharacterModel, IUserObject
	{
		public int id;
		public int card_id;
		public long exp;

		/// <summary>
		/// The element of this card (ApiConstants.CardElements)
		/// </summary>
		public int element_id;

		/// <summary>
		/// When the player got the card, Unix seconds
		/// </summary>
		public long created_at;

		/// <summary>
		/// The master row of card_id in the loaded master data, null when it has none
		/// </summary>
		public override MasterData_Card Card
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Cards.GetCardForCardId(card_id); }
		}

		/// <summary>
		/// The element of this card (element_id); the master card's when it has none
		/// </summary>
		public override ApiConstants.CardElements Element
		{
			get { return element_id > 0 ? (ApiConstants.CardElements)element_id : base.Element; }
		}

		/// <summary>
		/// How far exp fills the current level, 0 to 1 (1 at the cap)
		/// </summary>
		public float ExpRatio
		{
			get { return GetExpRatioForExp(exp); }
		}

		/// <summary>
		/// The exp still missing for the next level, 0 at the cap
		/// </summary>
		public int ExpUntilNextLevel
		{
			get { return GetExpUntilNextLevelForExp(exp); }
		}

		/// <summary>
		/// The user's character of the card's master character_id; one at level 1 when the user has
		/// none (null without a master row)
		/// </summary>
		public UserCharacter UserCharacter
		{
			get
			{
				MasterData_Card card = Card;
				if (card == null)
				{
					return null;
				}
				UserCharacter character = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCharacterForCharacterID(card.character_id);
				return character ?? new UserCharacter { character_id = card.character_id };
			}
		}

		/// <summary>
		/// The voice set of the card: the voices are filed by character ("VOICE/CHARACTER_{id}"), so
		/// it is the master character_id (0 without a master row)
		/// </summary>
		public int voice_id
		{
			get
			{
				MasterData_Card card = Card;
				return card != null ? card.character_id : 0;
			}
		}

		/// <summary>
		/// True once luck has reached the card's max_luck
		/// </summary>
		public bool IsLuckMax
		{
			get
			{
				MasterData_Card card = Card;
				return card != null && luck >= card.max_luck;
			}
		}

		/// <summary>
		/// Marked by the player to keep the card from being sold or used up; kept on the device
		/// </summary>
		public ApiConstants.ObjectTypes ObjectType
		{
			get { return ApiConstants.ObjectTypes.Card; }
		}

		int IUserObject.id
		{
			get { return id; }
		}

		int IUserObject.level
		{
			get { return level; }
		}

		long IUserObject.exp
		{
			get { return exp; }
		}

		/// <summary>
		/// Below max level or max luck: a combine can still raise one of them
		/// </summary>
		public bool CanBeCombineBase
		{
			get { return !(IsMaxLevel && IsLuckMax); }
		}

		/// <summary>
		/// The master has at least one evolution route from this card
		/// </summary>
		public bool CanBeEvolutionBase
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.CardEvolutions.GetCardEvolutionsForCardIDAsItem(card_id).Count > 0; }
		}

		public bool IsFavorite
		{
			get { return PlayerPrefsHelper.IsCardFavorite(this); }
			set { PlayerPrefsHelper.SetCardFavorite(this, value); }
		}
	}
}
