using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The card evolution master, master file key "CardEvolutions"
	/// </summary>
	[Serializable]
	public class MasterData_CardEvolutions : AMasterDataTable<MasterData_CardEvolution>
	{
		public List<MasterData_CardEvolution> CardEvolutions
		{
			get { return rows; }
		}

		/// <summary>
		/// The routes from that card, in master order
		/// </summary>
		public List<IMasterData_ObjectEvolution> GetCardEvolutionsForCardIDAsItem(int cardID)
		{
			return rows.FindAll(x => x.card_id == cardID).ConvertAll(x => (IMasterData_ObjectEvolution)x);
		}

		public MasterData_CardEvolution GetCardEvolutionForID(int evolutionID)
		{
			return rows.Find(x => x.evolution_id == evolutionID);
		}
	}
}
