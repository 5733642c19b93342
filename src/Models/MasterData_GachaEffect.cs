using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The weights of the cut-in patterns of a gacha when the best object drawn has rarity_id:
	/// rates[i] is the weight of pattern i
	/// </summary>
	[Serializable]
	public class MasterData_GachaEffect : WebModelBase
	{
		public int gacha_id;
		public int rarity_id;
		public List<int> rates = new List<int>();

		/// <summary>
		/// Pattern index to its weight
		/// </summary>
		public Dictionary<int, int> RateDict
		{
			get
			{
				var dict = new Dictionary<int, int>();
				for (int i = 0; i < rates.Count; i++)
				{
					dict[i] = rates[i];
				}
				return dict;
			}
		}
	}
}
