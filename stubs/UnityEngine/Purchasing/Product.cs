// Stand-in for Unity IAP (UnityEngine.Purchasing): Product and its metadata, as plain data.
namespace UnityEngine.Purchasing
{
	public class Product
	{
		public Product()
		{
			metadata = new ProductMetadata();
		}

		public Product(ProductDefinition definition) : this()
		{
			this.definition = definition;
			availableToPurchase = true;
		}

		public ProductDefinition definition { get; private set; }

		/// <summary>Every product the store was initialised with can be bought.</summary>
		public bool availableToPurchase { get; private set; }

		public ProductMetadata metadata { get; set; }

		/// <summary>The store's receipt id of the last purchase; null or empty when none.</summary>
		public string transactionID { get; set; }
	}

	public class ProductMetadata
	{
		public ProductMetadata()
		{
		}

		public ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
		{
			this.localizedPrice = localizedPrice;
			this.isoCurrencyCode = isoCurrencyCode;
		}

		public decimal localizedPrice { get; set; }

		public string isoCurrencyCode { get; set; }
	}
}
