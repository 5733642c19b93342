using System;

namespace Models
{
	/// <summary>
	/// One setting of the config master: key is a MasterData_Configs.ConfigKeys name
	/// </summary>
	[Serializable]
	public class MasterData_Config : WebModelBase
	{
		public string key;
		public long value;
	}
}
