using System;

namespace Models
{
	/// <summary>
	/// A character of the character master; default_model_id names its model bundle
	/// </summary>
	[Serializable]
	public class MasterData_Character : WebModelBase
	{
		public int character_id;
		public int default_model_id;
	}
}
