using System;

namespace Models
{
	/// <summary>
	/// The count held of one stone; id is the stone's id in the stone master
	/// </summary>
	[Serializable]
	public class UserStone : WebModelBase
	{
		public int id;
		public int num;

		/// <summary>
		/// The stone's row in the loaded stone master, null when it has none
		/// </summary>
		public MasterData_Stone Stone
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Stones.GetStoneForStoneID(id); }
		}
	}
}
