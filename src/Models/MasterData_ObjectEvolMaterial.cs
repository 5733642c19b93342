using System;

namespace Models
{
	/// <summary>
	/// A row of an evolution route's material_card or material_gadget list
	/// </summary>
	[Serializable]
	public class MasterData_ObjectEvolMaterial : WebModelBase, IMasterData_ObjectEvolMaterial
	{
		public int object_id;
		public int required_luck;

		int IMasterData_ObjectEvolMaterial.object_id
		{
			get { return object_id; }
		}

		int IMasterData_ObjectEvolMaterial.required_luck
		{
			get { return required_luck; }
		}
	}
}
