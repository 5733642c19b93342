using System;

namespace Models
{
	/// <summary>
	/// A quest of the quest master
	/// </summary>
	[Serializable]
	public class MasterData_Quest : WebModelBase
	{
		public int quest_id;
	}
}
