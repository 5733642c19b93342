using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The login reply's "login" block: whether this login granted the daily bonus, and the
	/// comeback and campaign bonuses that came with it
	/// </summary>
	[Serializable]
	public class UserLoginInfos : WebModelBase
	{
		/// <summary>
		/// 1 when this login granted today's login bonus, 0 when it was already granted today
		/// </summary>
		public int bonus_flg;

		/// <summary>
		/// The days the user has logged in on, and of them the days in a row up to this one
		/// </summary>
		public int total;
		public int @continue;

		/// <summary>
		/// Rank of the comeback bonus granted by this login, 0 for none
		/// </summary>
		public int comeback_rank;

		/// <summary>
		/// Campaign bonuses granted by this login; null when there are none
		/// </summary>
		public List<UserEventBonusInfo> event_bonus;

		/// <summary>
		/// Kept on the client only: the bonus window was shown for this login
		/// </summary>
		private bool receivedLoginBonus;

		public bool HaveToViewLoginBonusWindow
		{
			get { return bonus_flg != 0 && !receivedLoginBonus; }
		}

		public void SetReceivedLoginBonus(bool received)
		{
			receivedLoginBonus = received;
		}
	}
}
