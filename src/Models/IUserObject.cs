namespace Models
{
	/// <summary>
	/// A card or gadget the player owns, as the screens that take either compare it: its level cap
	/// and the stats it has by itself at its level. UserCard and UserGadget are the two kinds
	/// </summary>
	public interface IUserObject
	{
		int MaxLevel { get; }
		int Natural_HP { get; }
		int Natural_ATK { get; }
		int Natural_DEF { get; }
		int Natural_SP { get; }
	}
}
