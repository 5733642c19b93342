namespace Models
{
	/// <summary>
	/// One material an evolution route asks for: a card (card_id) or gadget (gadget_id) of the
	/// master id object_id; a card must have at least required_luck
	/// </summary>
	public interface IMasterData_ObjectEvolMaterial
	{
		int object_id { get; }
		int required_luck { get; }
	}
}
