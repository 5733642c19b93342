using System;

namespace Models
{
	/// <summary>
	/// A gadget of the gadget master
	/// </summary>
	[Serializable]
	public class MasterData_Gadget : WebModelBase
	{
		public int gadget_id;
		public string gadget_name;

		/// <summary>
		/// The rarity, 1 is the lowest
		/// </summary>
		public int rarity_id;

		/// <summary>
		/// The level curve of the gadget in the CardLevels master, and its passive skill (0 for
		/// none)
		/// </summary>
		public int level_type;
		public int passive_skill_id;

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
		/// What selling one of these gadgets pays: sell_price in-game currency and sell_point
		/// hero points (ApiConstants.GetSellPrice, GetSellHeroPointValue)
		/// </summary>
		public int sell_price;
		public int sell_point;

		public MasterData_Rarity Rarity
		{
			get { return new MasterData_Rarity(rarity_id); }
		}

		/// <summary>
		/// Asset path of the gadget's icon picture, in the "Textures/GadgetPortraits" bundle
		/// </summary>
		public string PortraitPath
		{
			get { return string.Format("Textures/GadgetPortraits/gp{0}", gadget_id); }
		}

		/// <summary>
		/// Asset path of the gadget's large picture, in the "Textures/GadgetBusts" bundle
		/// </summary>
		public string BustPath
		{
			get { return string.Format("Textures/GadgetBusts/gb{0}", gadget_id); }
		}

		/// <summary>
		/// The picture the details show: the bust
		/// </summary>
		public string IllustrationPath
		{
			get { return BustPath; }
		}

		/// <summary>
		/// Asset paths of the background and foreground the details put behind and over the
		/// picture, one of each per rarity, in the "Textures/GadgetDetails" bundle
		/// </summary>
		public string BGPath
		{
			get { return string.Format("Textures/GadgetDetails/gd_bg{0}", rarity_id); }
		}

		public string FGPath
		{
			get { return string.Format("Textures/GadgetDetails/gd_fg{0}", rarity_id); }
		}

		/// <summary>
		/// True until the player has seen the gadget's details once, kept on the device; it can
		/// only be cleared
		/// </summary>
		public bool IsNew
		{
			get { return PlayerPrefsHelper.IsGadgetNew(this); }
			set
			{
				if (!value)
				{
					PlayerPrefsHelper.SetGadgetNotNew(this);
				}
			}
		}

		/// <summary>
		/// Whether the player has ever owned this gadget, kept on the device; it can only be set
		/// </summary>
		public bool IsObtained
		{
			get { return PlayerPrefsHelper.IsGadgetObtained(this); }
			set
			{
				if (value)
				{
					PlayerPrefsHelper.SetGadgetObtained(this);
				}
			}
		}
	}
}
