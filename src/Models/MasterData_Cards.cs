using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The card master, master file key "Cards"
	/// </summary>
	[Serializable]
	public class MasterData_Cards : AMasterDataTable<MasterData_Card>
	{
		public List<MasterData_Card> Cards
		{
			get { return rows; }
		}

		public MasterData_Card GetCardForCardId(int cardID)
		{
			return rows.Find(x => x.card_id == cardID);
		}
	}
}
