using System;

namespace Models
{
	/// <summary>
	/// A character of the character master; default_model_id names its model bundle
	/// </summary>
	[Serializable]
	public class MasterData_Character : WebModelBase
	{
		public int character_id;
		public int default_model_id;
		public string name;
		public string name_ruby;

		/// <summary>
		/// Asset path of the character's icon picture, in the "Textures/CharacterPortraits" bundle
		/// </summary>
		public string PortraitPath
		{
			get { return string.Format("Textures/CharacterPortraits/chp{0}", character_id); }
		}
	}
}
