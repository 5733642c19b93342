using System;

namespace Models
{
	/// <summary>
	/// A story scene (ADV) of the ADV master
	/// </summary>
	[Serializable]
	public class MasterData_Adv : WebModelBase
	{
		public int adv_id;
	}
}
