using System;

namespace Models
{
	/// <summary>
	/// A chapter of the chapter master; banner_id names its header banner, 0 for none
	/// </summary>
	[Serializable]
	public class MasterData_Chapter : WebModelBase
	{
		public int chapter_id;
		public int banner_id;

		/// <summary>
		/// Asset path of the banner, in the "Textures/ChapterBanners" bundle
		/// </summary>
		public string Banner
		{
			get { return string.Format("Textures/ChapterBanners/cb{0}", banner_id); }
		}
	}
}
