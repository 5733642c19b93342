using System;

namespace Models
{
	/// <summary>
	/// A lesson ticket the player holds; using it opens a lesson slot
	/// </summary>
	[Serializable]
	public class UserTicket : WebModelBase
	{
		public int id;
		public int ticket_id;

		/// <summary>
		/// 1 once the ticket has been used
		/// </summary>
		public int use_flg;

		public bool AbleToUseTicket()
		{
			return use_flg == 0;
		}
	}
}
