using System;

namespace Models
{
	/// <summary>
	/// Another player as the friend lists show them
	/// </summary>
	[Serializable]
	public class UserProfileModel : WebModelBase
	{
		public string view_id;
		public string nickname;

		/// <summary>
		/// Unix time (seconds) of the player's last login
		/// </summary>
		public int login_ts;

		public int level;
	}
}
