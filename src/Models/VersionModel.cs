using System;

namespace Models
{
	/// <summary>
	/// One entry of the init JSON: the hosts this app version talks to, and whether the server is in
	/// maintenance
	/// </summary>
	[Serializable]
	public class VersionModel : WebModelBase
	{
		public bool maintenance;

		public string end_point;
		public string master;
		public string text;
		public string asset;
		public string image;
		public string gacha;
		public string photon;

		/// <summary>
		/// True when the entry names an API end point; every server call is sent there, so an entry
		/// without one (or no matching entry at all) cannot be used
		/// </summary>
		public bool IsValid()
		{
			return !string.IsNullOrEmpty(end_point);
		}
	}
}
