using System;

namespace Models
{
	/// <summary>
	/// The present box; total is the number of presents waiting
	/// </summary>
	[Serializable]
	public class UserPresentContainer : WebModelBase
	{
		public int total;
	}
}
