namespace Models
{
	/// <summary>
	/// Something sold in the platform's store, by its store product id
	/// </summary>
	public interface IPurchasableItemModel
	{
		string product_id { get; }
	}
}
