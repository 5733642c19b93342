using System;

namespace Models
{
	/// <summary>
	/// A login bonus of the login bonus master; event_id is the campaign it belongs to (its window
	/// shows Textures/CampaignLogin/CampaignLogin_&lt;event_id&gt;)
	/// </summary>
	[Serializable]
	public class MasterData_LoginBonus : WebModelBase
	{
		/// <summary>
		/// The login counters that login bonuses are given on
		/// </summary>
		public enum BonusType
		{
			TotalLoginCount = 1,
			ContinueLoginCount,
			ComebackLoginCount,
			ComebackLoginTimesCount,
			OffsetDayCount,
		}

		public int bonus_id;
		public int event_id;

		/// <summary>
		/// The counter it is given on (BonusType) and at which count; a comeback bonus's rank
		/// </summary>
		public int bonus_type;
		public int count;
		public int rank;

		/// <summary>
		/// What it gives: num of the item
		/// </summary>
		public int item_id;
		public int num;

		/// <summary>
		/// "{item name} x{num}"
		/// </summary>
		public string RewardText
		{
			get
			{
				MasterData_Item item = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(item_id);
				return string.Format(Localization.Get("LoginBonus_Reward"), item != null ? item.name : string.Empty, num);
			}
		}
	}
}
