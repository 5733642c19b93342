using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The ticket master, master file key "Tickets"
	/// </summary>
	[Serializable]
	public class MasterData_Tickets : AMasterDataTable<MasterData_Ticket>
	{
		public List<MasterData_Ticket> Tickets
		{
			get { return rows; }
		}

		public MasterData_Ticket GetMasterData_Ticket(int ticketID)
		{
			return rows.Find(x => x.ticket_id == ticketID);
		}
	}
}
