using System;

namespace Models
{
	/// <summary>
	/// A campaign running on a quest: its kind (type_id), its value and its period
	/// </summary>
	[Serializable]
	public class MasterData_Quest_Campaign : WebModelBase
	{
		public enum Types
		{
			None = 0,
			Stamina = 1,
			Drop = 2,
			Experience = 3,
			Reward = 4,
			HeroPoint = 5,
		}

		public int campaign_id;
		public int quest_id;
		public int type_id;
		public int val;

		/// <summary>
		/// When the campaign runs, in server unix seconds, both ends included
		/// </summary>
		public long opened_at;
		public long closed_at;

		/// <summary>
		/// The kind as a number (type_id), as the hero point bonus compares it
		/// </summary>
		public int type
		{
			get { return type_id; }
		}

		public Types Type
		{
			get { return (Types)type_id; }
		}

		/// <summary>
		/// True while the campaign runs, at the server's time
		/// </summary>
		public bool IsValid
		{
			get
			{
				long now = ApiManager.GetCurrentServerTimeStamp();
				return opened_at <= now && now <= closed_at;
			}
		}

		/// <summary>
		/// The end of the campaign, closed_at as a UTC time
		/// </summary>
		public DateTime CloseTime
		{
			get { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(closed_at); }
		}
	}
}
