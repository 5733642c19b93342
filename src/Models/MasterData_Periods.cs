using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The period master, master file key "Periods"
	/// </summary>
	[Serializable]
	public class MasterData_Periods : AMasterDataTable<MasterData_Period>
	{
		public List<MasterData_Period> Periods
		{
			get { return rows; }
		}

		/// <summary>
		/// Whether the server clock is inside the period of that row; withoutPeriod answers for a
		/// row that has none
		/// </summary>
		public bool IsInPeriod(MasterData_Period.PeriodTypes type, int id, bool withoutPeriod)
		{
			MasterData_Period period = rows.Find(x => x.period_type == (int)type && x.period_id == id);
			if (period == null)
			{
				return withoutPeriod;
			}
			long now = ApiManager.GetCurrentServerTimeStamp();
			return period.opened_at <= now && now < period.closed_at;
		}
	}
}
