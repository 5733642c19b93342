using System;

namespace Models
{
	/// <summary>
	/// A campaign login bonus granted at login; id is the login bonus id
	/// </summary>
	[Serializable]
	public class UserEventBonusInfo : WebModelBase
	{
		public int id;
	}
}
