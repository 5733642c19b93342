namespace Models
{
	/// <summary>
	/// A card or gadget the player owns, as the screens that take either compare it: its level cap
	/// and the stats it has by itself at its level. UserCard and UserGadget are the two kinds
	/// </summary>
	public interface IUserObject
	{
		int MaxLevel { get; }

		/// <summary>
		/// Card or Gadget
		/// </summary>
		ApiConstants.ObjectTypes ObjectType { get; }

		/// <summary>
		/// The user's own id for the object
		/// </summary>
		int id { get; }

		int level { get; }

		/// <summary>
		/// The exp gained inside the current level
		/// </summary>
		long exp { get; }

		int level_type { get; }
		bool IsMaxLevel { get; }
		float ExpRatio { get; }
		int GetExpUntilNextLevelForExp(long exp);
		float GetExpRatioForExp(long exp);
		int Natural_HP { get; }
		int Natural_ATK { get; }
		int Natural_DEF { get; }
		int Natural_SP { get; }
	}
}
