using System;

namespace Models
{
	/// <summary>
	/// A gadget the player owns; id is the user's own id for it, gadget_id the master id. Its level
	/// is the GadgetDataModel's
	/// </summary>
	[Serializable]
	public class UserGadget : GadgetDataModel, IUserObject
	{
		public int id;
		public int gadget_id;
		public long exp;

		/// <summary>
		/// When the player got the gadget, Unix seconds
		/// </summary>
		public long created_at;

		/// <summary>
		/// The master row of gadget_id in the loaded master data, null when it has none
		/// </summary>
		public override MasterData_Gadget Gadget
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Gadgets.GetGadgetForGadgetId(gadget_id); }
		}

		/// <summary>
		/// How far exp fills the current level, 0 to 1 (1 at the cap)
		/// </summary>
		public float ExpRatio
		{
			get { return GetExpRatioForExp(exp); }
		}

		/// <summary>
		/// The exp still missing for the next level, 0 at the cap
		/// </summary>
		public int ExpUntilNextLevel
		{
			get { return GetExpUntilNextLevelForExp(exp); }
		}

		/// <summary>
		/// Marked by the player to keep the gadget from being sold or used up; kept on the device
		/// </summary>
		public ApiConstants.ObjectTypes ObjectType
		{
			get { return ApiConstants.ObjectTypes.Gadget; }
		}

		int IUserObject.id
		{
			get { return id; }
		}

		int IUserObject.level
		{
			get { return level; }
		}

		long IUserObject.exp
		{
			get { return exp; }
		}

		/// <summary>
		/// Below max level: a combine can still raise it
		/// </summary>
		public bool CanBeCombineBase
		{
			get { return !IsMaxLevel; }
		}

		/// <summary>
		/// The master has at least one evolution route from this gadget
		/// </summary>
		public bool CanBeEvolutionBase
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.GadgetEvolutions.GetGadgetEvolutionsForGadgetIDAsItem(gadget_id).Count > 0; }
		}

		public bool IsFavorite
		{
			get { return PlayerPrefsHelper.IsGadgetFavorite(this); }
			set { PlayerPrefsHelper.SetGadgetFavorite(this, value); }
		}
	}
}
