using System;

namespace Models
{
	/// <summary>
	/// The count held of one stone; id is the stone's id in the stone master
	/// </summary>
	[Serializable]
	public class UserStone : WebModelBase
	{
		public int id;
		public int num;
	}
}
