// Stand-in for Unity IAP (UnityEngine.Purchasing): the store. UnityPurchasing.Initialize answers at
// once with the products configured (OnInitialized), or NoProductsAvailable when there are none.
// A purchase is answered at once too: declined (OnPurchaseFailed, PaymentDeclined), unless a
// test's own call set UnityPurchasing.PaysPurchases; then it is paid (ProcessPurchase) and, when
// the listener answers Pending, stays pending until ConfirmPendingPurchase, a second purchase
// meanwhile failing with ExistingPurchasePending. Nothing else sets PaysPurchases.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription,
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			storeSpecificId = id;
			this.type = type;
		}

		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all)
		{
			this.all = all;
		}

		public Product[] all { get; private set; }

		public Product WithID(string id)
		{
			return all.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return instance;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		/// <summary>
		/// The modules are ignored and a new empty builder comes back, whereas in Unity IAP the
		/// module given here chooses the store the builder will talk to.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
		{
			this.products.AddRange(products);
			return this;
		}
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown,
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		Unknown,
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending,
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}

		public Product purchasedProduct { get; private set; }
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public static class UnityPurchasing
	{
		/// <summary>Stand-in: false (the default) declines every purchase; only a test sets it.</summary>
		public static bool PaysPurchases { get; set; }

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var store = new Store(listener, builder.products.Select(d => new Product(d)).ToArray());
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;
			Product pending;

			public Store(IStoreListener listener, Product[] products)
			{
				this.listener = listener;
				this.products = new ProductCollection(products);
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product)
			{
				if (pending != null)
					listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
				else if (!PaysPurchases)
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				else
				{
					// A random id of 32 hex digits stands in for the receipt id a real store would
					// send, and a new one is made for each paid purchase.
					product.transactionID = Guid.NewGuid().ToString("N");
					pending = product;
					if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
						pending = null;
				}
			}

			public void ConfirmPendingPurchase(Product product)
			{
				if (pending == product)
					pending = null;
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return (T)(object)this;
			}

			/// <summary>There is nothing to restore: the callback answers at once.</summary>
			public void RestoreTransactions(Action<bool> callback)
			{
				callback(true);
			}
		}
	}
}
