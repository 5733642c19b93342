using System;

namespace Models
{
	/// <summary>
	/// A card of the card master
	/// </summary>
	[Serializable]
	public class MasterData_Card : WebModelBase
	{
		public int card_id;
		public int character_id;
		public string card_name;

		/// <summary>
		/// The title shown with the card's name
		/// </summary>
		public string card_alias;

		/// <summary>
		/// The card type (ApiConstants.CardTypes), the rarity (1 is the lowest) and the element
		/// (ApiConstants.CardElements)
		/// </summary>
		public int type_id;
		public int rarity_id;
		public int element_id;

		/// <summary>
		/// The level curve of the card in the CardLevels master
		/// </summary>
		public int level_type;

		/// <summary>
		/// The level cap, and each stat at level 1 (min_*) and at max_level (max_*)
		/// </summary>
		public int max_level = 1;
		public int min_hp;
		public int max_hp;
		public int min_atk;
		public int max_atk;
		public int min_def;
		public int max_def;
		public int min_sp;
		public int max_sp;

		/// <summary>
		/// The luck at which the card is maxed; 99 when the row does not say
		/// </summary>
		public int max_luck = 99;

		/// <summary>
		/// The card's passive skill in the PassiveSkills master, 0 for none
		/// </summary>
		public int passive_skill_id;

		/// <summary>
		/// What selling one of these cards pays: sell_price in-game currency and sell_point hero
		/// points (ApiConstants.GetSellPrice, GetSellHeroPointValue)
		/// </summary>
		public int sell_price;
		public int sell_point;

		public ApiConstants.CardElements Element
		{
			get { return (ApiConstants.CardElements)element_id; }
		}

		public MasterData_Rarity Rarity
		{
			get { return new MasterData_Rarity(rarity_id); }
		}

		/// <summary>
		/// Asset path of the card's icon picture, in the "Textures/CardPortraits" bundle
		/// </summary>
		public string PortraitPath
		{
			get { return string.Format("Textures/CardPortraits/cp{0}", card_id); }
		}

		/// <summary>
		/// Asset path of the card's large picture, in the "Textures/CardBusts" bundle
		/// </summary>
		public string BustPath
		{
			get { return string.Format("Textures/CardBusts/cb{0}", card_id); }
		}

		/// <summary>
		/// Asset path of the card's picture in the skill cut-in, in the "Textures/SkillCardCutins" bundle
		/// </summary>
		public string SkillBustPath
		{
			get { return string.Format("Textures/SkillCardCutins/sc{0}", card_id); }
		}

		/// <summary>
		/// True until the player has seen the card's details once, kept on the device; it can only
		/// be cleared
		/// </summary>
		public bool IsNew
		{
			get { return PlayerPrefsHelper.IsCardNew(this); }
			set
			{
				if (!value)
				{
					PlayerPrefsHelper.SetCardNotNew(this);
				}
			}
		}

		/// <summary>
		/// Whether the player has ever owned this card, kept on the device; it can only be set
		/// </summary>
		public bool IsObtained
		{
			get { return PlayerPrefsHelper.IsCardObtained(this); }
			set
			{
				if (value)
				{
					PlayerPrefsHelper.SetCardObtained(this);
				}
			}
		}
	}
}
