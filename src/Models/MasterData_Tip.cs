using System;

namespace Models
{
	/// <summary>
	/// A loading tip of the tips master
	/// </summary>
	[Serializable]
	public class MasterData_Tip : WebModelBase
	{
		public int tip_id;
		public string text;
	}
}
