using System;

namespace Models
{
	/// <summary>
	/// The word joining the two achievements of a title; every user may use every one
	/// </summary>
	[Serializable]
	public class MasterData_Achievement_Conjunction : WebModelBase
	{
		public int conjunction_id;
		public string conjunction;
	}
}
