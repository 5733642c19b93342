using System;

namespace Models
{
	/// <summary>
	/// One level of a card or gadget level curve: exp is what the object must gain while at that
	/// level to reach the next one. Cards and gadgets share the table, each following the curve
	/// of its master row's level_type
	/// </summary>
	[Serializable]
	public class MasterData_CardLevel : WebModelBase
	{
		public int level_type;
		public int level;
		public int exp;
	}
}
