// Stand-in for Unity IAP (UnityEngine.Purchasing): initializes at once; every purchase answers unpaid unless a test calls TestStore.PayNextPurchase(); restore restores nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductDefinition(string id) { this.id = id; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public Product(ProductDefinition definition) { this.definition = definition; }
	}

	public class ProductCollection
	{
		readonly List<Product> list = new List<Product>();
		internal void Add(Product p) { list.Add(p); }
		public Product WithID(string id) { return list.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		public PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreExtension { }

	public interface IGooglePlayStoreExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection products = new ProductCollection();
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new Product(new ProductDefinition(id)));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			TestStore store = new TestStore(listener, builder.products);
			// This stub calls OnInitialized at once, inside Initialize, and never calls
			// OnInitializeFailed. Unity IAP answers only after the store has responded.
			listener.OnInitialized(store, store);
		}
	}

	// The store itself: answers every purchase unpaid. Only a test's own call to PayNextPurchase makes the next one pay.
	public class TestStore : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
	{
		static bool payNext;

		// Test-only: the next purchase of a product in the catalogue goes through (ProcessPurchase with its id).
		public static void PayNextPurchase() { payNext = true; }

		readonly IStoreListener listener;
		public ProductCollection products { get; private set; }

		internal TestStore(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public void InitiatePurchase(string productId)
		{
			bool pay = payNext;
			payNext = false;
			Product product = products.WithID(productId);
			if (product == null)
			{
				listener.OnPurchaseFailed(new Product(new ProductDefinition(productId)), PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (!pay)
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			// The returned PurchaseProcessingResult is ignored here, so Pending acts like
			// Complete. Unity IAP keeps a Pending purchase open and offers it again until it is
			// confirmed.
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() where T : IStoreExtension { return (T)(IStoreExtension)this; }

		public void RestoreTransactions(Action<bool> callback)
		{
			if (callback != null)
				callback(true);
		}
	}
}
