using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The gadget evolution master, master file key "GadgetEvolutions"
	/// </summary>
	[Serializable]
	public class MasterData_GadgetEvolutions : AMasterDataTable<MasterData_GadgetEvolution>
	{
		public List<MasterData_GadgetEvolution> GadgetEvolutions
		{
			get { return rows; }
		}

		/// <summary>
		/// The routes from that gadget, in master order
		/// </summary>
		public List<IMasterData_ObjectEvolution> GetGadgetEvolutionsForGadgetIDAsItem(int gadgetID)
		{
			return rows.FindAll(x => x.gadget_id == gadgetID).ConvertAll(x => (IMasterData_ObjectEvolution)x);
		}

		public MasterData_GadgetEvolution GetGadgetEvolutionForID(int evolutionID)
		{
			return rows.Find(x => x.evolution_id == evolutionID);
		}
	}
}
