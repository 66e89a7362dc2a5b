// Stand-in for the engine's in-app purchasing plug-in (UnityEngine.Purchasing and .Security). It
// answers unpaid: a purchase fails as declined, unless a test's own call has marked the next
// purchase paid. Its validator accepts only receipts that it issued for such a purchase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine.Purchasing.Security;

[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public interface IPurchasingModule { }
	public interface IStoreExtension { }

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
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class IDs : IEnumerable
	{
		private readonly Dictionary<string, string> ids = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (string s in stores) ids[s] = id; }
		public IEnumerator GetEnumerator() { return ids.GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		/// <summary>
		/// Always true, unlike the plug-in, which gives false for a product that the store does not
		/// offer.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return receipt != null; } }
	}

	public class ProductCollection
	{
		internal readonly List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		/// <summary>
		/// The store IDs are ignored: the store-specific id is always the product id, and the price
		/// is always the fixed string below.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.all.Add(new Product
			{
				definition = new ProductDefinition { id = id, storeSpecificId = id, type = type },
				metadata = new ProductMetadata { localizedPriceString = "0.99 €" }
			});
			return this;
		}
	}

	public static class UnityPurchasing
	{
		internal static bool nextPurchasePaid;
		internal static readonly HashSet<string> issuedReceipts = new HashSet<string>();

		/// <summary>For tests only: the next purchase is paid, once.</summary>
		internal static void PayNextPurchase() { nextPurchasePaid = true; }

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store { listener = listener, products = builder.products };
			// OnInitialized is called at once, inside Initialize, while the plug-in reports it
			// later and asynchronously.
			listener.OnInitialized(store, store);
		}

		private class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			internal IStoreListener listener;
			public ProductCollection products { get; internal set; }

			public void InitiatePurchase(Product product)
			{
				if (!nextPurchasePaid)
				{
					Debug.Log("[Store] purchase of " + product.definition.id + " declined: unpaid");
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				nextPurchasePaid = false;
				product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + Guid.NewGuid() + "\",\"Payload\":\"" + product.definition.id + "\"}";
				issuedReceipts.Add(product.receipt);
				// The listener's ProcessPurchase result is ignored, so Pending leaves nothing
				// pending here.
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			}

			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
			/// <summary>
			/// Restoring always succeeds and reports no purchases through ProcessPurchase.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) { callback(true); }
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception { }

	public interface IPurchaseReceipt { }

	/// <summary>Generated by the store plug-in in a real project; here it holds no key.</summary>
	public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }

	/// <summary>Generated by the store plug-in in a real project; here it holds no key.</summary>
	public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		/// <summary>
		/// The keys given to the constructor are ignored, and a receipt that passes yields an empty
		/// array rather than parsed receipts.
		/// </summary>
		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			if (unityIAPReceipt == null || !UnityPurchasing.issuedReceipts.Contains(unityIAPReceipt))
				throw new IAPSecurityException();
			return new IPurchaseReceipt[0];
		}
	}
}
