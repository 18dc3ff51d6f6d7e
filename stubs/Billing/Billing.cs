// Stand-in for the platform billing library (the store's in-app purchases), which is not rebuilt
// here: the store answers unpaid. Purchases fail, nothing is purchased and a restore finds
// nothing, unless a test's own call grants a product.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Framework.Utilities.Billing
{
	public enum PurchasingStatus
	{
		NotPurchased,
		Purchased,
		Restored,
	}

	public class ProductInfo
	{
		public string Id { get; set; }

		public bool IsPurchased { get; set; }
	}

	public interface IBilling
	{
		Task<PurchasingStatus> PurchaseAsync(string productId);

		Task RestorePurchases();

		Task<IEnumerable<ProductInfo>> GetProductsInfoAsync(string[] productIds);
	}

	public static class BillingFactory
	{
		public static IBilling CreateBilling()
		{
			return new StoreBilling();
		}
	}

	/// <summary>
	/// The store: a product is paid for only once a test has granted it.
	/// </summary>
	public class StoreBilling : IBilling
	{
		private static readonly HashSet<string> Granted = new HashSet<string>();

		public static void GrantForTest(string productId)
		{
			Granted.Add(productId);
		}

		public Task<PurchasingStatus> PurchaseAsync(string productId)
		{
			return Task.FromResult(Granted.Contains(productId) ? PurchasingStatus.Purchased : PurchasingStatus.NotPurchased);
		}

		public Task RestorePurchases()
		{
			return Task.CompletedTask;
		}

		public Task<IEnumerable<ProductInfo>> GetProductsInfoAsync(string[] productIds)
		{
			return Task.FromResult(productIds.Select(id => new ProductInfo { Id = id, IsPurchased = Granted.Contains(id) }));
		}
	}
}

namespace Framework.Utilities.Billing.Android
{
	using System;
	using global::Android.App;
	using global::Android.Content;

	/// <summary>
	/// The activity the store's purchase screens report back to.
	/// </summary>
	public interface IApplicationActivity
	{
		Action<int, Result, Intent> ActivityResult { get; set; }

		Activity CatsToActivity();
	}

	public static class BillingConfigurator
	{
		/// <summary>
		/// The folder where the product list is cached.
		/// </summary>
		public static string CacheFolder;

		public static string PublicKey;

		public static IApplicationActivity ApplicationActivity;

		public static event Action<Exception> OnException;
	}
}
