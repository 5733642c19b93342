using System;

namespace Models
{
	/// <summary>
	/// A stone of the stone master
	/// </summary>
	[Serializable]
	public class MasterData_Stone : WebModelBase
	{
		public int stone_id;

		/// <summary>
		/// The most that can be held, 0 for no limit
		/// </summary>
		public int limit_num;

		public string name;
	}
}
