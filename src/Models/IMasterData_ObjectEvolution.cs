using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// An evolution route of a card or gadget (CardEvolutions, GadgetEvolutions): the base's master
	/// id, the master id it becomes, the currency it costs and the materials it takes
	/// </summary>
	public interface IMasterData_ObjectEvolution
	{
		int evolution_id { get; }
		ApiConstants.ObjectTypes ObjectType { get; }
		int BaseObjectID { get; }
		int ResultObjectID { get; }
		int price { get; }
		List<IMasterData_ObjectEvolMaterial> CardMaterials { get; }
		List<IMasterData_ObjectEvolMaterial> GadgetMaterials { get; }
	}
}
