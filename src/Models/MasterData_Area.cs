using System;

namespace Models
{
	/// <summary>
	/// An area of the area master; bg_id names its background (Textures/AreaBG/ag&lt;bg_id&gt;)
	/// </summary>
	[Serializable]
	public class MasterData_Area : WebModelBase
	{
		public int area_id;
		public int bg_id;
	}
}
