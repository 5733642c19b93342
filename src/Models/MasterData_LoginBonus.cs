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
	}
}
