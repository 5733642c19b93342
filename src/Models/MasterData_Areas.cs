using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The area master, master file key "Areas"
	/// </summary>
	[Serializable]
	public class MasterData_Areas : AMasterDataTable<MasterData_Area>
	{
		public List<MasterData_Area> Areas
		{
			get { return rows; }
		}

		public MasterData_Area GetAreaForID(int areaID)
		{
			return rows.Find(x => x.area_id == areaID);
		}

		/// <summary>
		/// A new list of the areas of that type, in area_id order
		/// </summary>
		public List<MasterData_Area> GetAreasForType(MasterData_Area.AreaTypes type)
		{
			List<MasterData_Area> list = rows.FindAll(x => x.AreaType == type);
			list.Sort((a, b) => a.area_id.CompareTo(b.area_id));
			return list;
		}
	}
}
