using System;

namespace Models
{
	/// <summary>
	/// A ticket of the ticket master
	/// </summary>
	[Serializable]
	public class MasterData_Ticket : WebModelBase
	{
		public int ticket_id;

		public string name;
	}
}
