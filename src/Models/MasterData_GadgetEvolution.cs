using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// An evolution route of a gadget, master file key "GadgetEvolutions": gadget_id becomes
	/// result_gadget_id (at level 1, exp 0) for price in currency and the materials listed
	/// </summary>
	[Serializable]
	public class MasterData_GadgetEvolution : WebModelBase, IMasterData_ObjectEvolution
	{
		public int evolution_id;
		public int gadget_id;
		public int result_gadget_id;
		public int price;
		public List<MasterData_ObjectEvolMaterial> material_card = new List<MasterData_ObjectEvolMaterial>();
		public List<MasterData_ObjectEvolMaterial> material_gadget = new List<MasterData_ObjectEvolMaterial>();

		int IMasterData_ObjectEvolution.evolution_id
		{
			get { return evolution_id; }
		}

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return ApiConstants.ObjectTypes.Gadget; }
		}

		public int BaseObjectID
		{
			get { return gadget_id; }
		}

		public int ResultObjectID
		{
			get { return result_gadget_id; }
		}

		int IMasterData_ObjectEvolution.price
		{
			get { return price; }
		}

		public List<IMasterData_ObjectEvolMaterial> CardMaterials
		{
			get { return material_card.ConvertAll(x => (IMasterData_ObjectEvolMaterial)x); }
		}

		public List<IMasterData_ObjectEvolMaterial> GadgetMaterials
		{
			get { return material_gadget.ConvertAll(x => (IMasterData_ObjectEvolMaterial)x); }
		}
	}
}
