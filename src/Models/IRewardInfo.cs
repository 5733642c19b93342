namespace Models
{
	/// <summary>
	/// Something given to the player: what kind, its master id and how many
	/// </summary>
	public interface IRewardInfo
	{
		ApiConstants.ObjectTypes ObjectType { get; }
		int object_id { get; }
		int num { get; }
	}
}
