using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// A gacha of the gacha master: what it draws (draw_type) and its prices (the GachaPrices rows
	/// of its gacha_id). It is open while the server clock is inside its period (Periods row of
	/// type Gacha and period_id gacha_id); a gacha without a period is not open
	/// </summary>
	[Serializable]
	public class MasterData_Gacha : WebModelBase
	{
		public enum Types
		{
			Normal = 0,
			/// <summary>Also drawn with hero points, up to ten at a time</summary>
			Free = 1,
		}

		public enum DrawTypes
		{
			Card = 1,
			Gadget = 2,
			Both = 3,
		}

		public int gacha_id;
		public int gacha_type;
		public DrawTypes draw_type;
		public string description;

		/// <summary>
		/// The banner's file under GameConfig.BannerURL; empty for none
		/// </summary>
		public string banner;

		public Types GachaType
		{
			get { return (Types)gacha_type; }
		}

		public string BannerURL
		{
			get { return string.IsNullOrEmpty(banner) ? string.Empty : GameConfig.BannerURL + banner; }
		}

		public List<MasterData_GachaPrice> GachaPrices
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.GachaPrices.GetPricesForGachaID(gacha_id); }
		}

		public bool IsOpen
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Periods.IsInPeriod(MasterData_Period.PeriodTypes.Gacha, gacha_id, false); }
		}
	}
}
