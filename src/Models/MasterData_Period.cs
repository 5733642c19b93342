using System;

namespace Models
{
	/// <summary>
	/// When something of the master is available: from opened_at to closed_at (unix seconds,
	/// closed_at excluded), for the row period_id of the kind period_type
	/// </summary>
	[Serializable]
	public class MasterData_Period : WebModelBase
	{
		public enum PeriodTypes
		{
			Gacha = 1,
			Shop = 2,
		}

		public int period_type;
		public int period_id;
		public long opened_at;
		public long closed_at;
	}
}
