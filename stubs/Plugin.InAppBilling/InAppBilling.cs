// Stand-in for Plugin.InAppBilling: a store that lists the app's products and refuses every purchase as not paid, unless a test has paid for it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
	public interface IInAppBilling
	{
		Task<bool> ConnectAsync(bool enablePendingPurchases = true);
		Task DisconnectAsync();
		Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
		Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
		Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken);
		Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
	}

	public static class CrossInAppBilling
	{
		public static bool IsSupported
		{
			get { return true; }
		}

		public static IInAppBilling Current { get; } = new InAppBillingImplementation();
	}

	public class InAppBillingImplementation : IInAppBilling
	{
		static readonly object sync = new object();

		/// <summary>
		/// Paid for by a test and not yet handed out by PurchaseAsync.
		/// </summary>
		static readonly List<InAppBillingPurchase> paid = new List<InAppBillingPurchase>();

		/// <summary>
		/// Paid for and not consumed: what GetPurchasesAsync lists.
		/// </summary>
		static readonly List<InAppBillingPurchase> owned = new List<InAppBillingPurchase>();

		static readonly InAppBillingProduct[] catalogue =
		{
			Product("lifelines0010", "10 lifelines", 9000000),
			Product("lifelines0025", "25 lifelines", 17000000),
			Product("lifelines0050", "50 lifelines", 25000000),
			Product("lifelines0100", "100 lifelines", 45000000),
			Product("lifelines250", "250 lifelines", 69000000),
			Product("lifelines0500", "500 lifelines", 109000000),
			Product("lifelines1000", "1000 lifelines", 169000000),
			Product("noads", "Remove ads", 25000000),
			Product("dk.elvolor.iphone.ixlevel.iap.lifelines.0010", "10 lifelines", 9000000),
			Product("dk.elvolor.iphone.ixlevel.iap.lifelines.0025", "25 lifelines", 17000000),
			Product("dk.elvolor.iphone.ixlevel.iap.lifelines.0050", "50 lifelines", 25000000),
			Product("dk.elvolor.iphone.ixlevel.iap.lifelines.0100", "100 lifelines", 45000000),
			Product("dk.elvolor.iphone.ixlevel.iap.lifelines.0250", "250 lifelines", 69000000),
			Product("dk.elvolor.iphone.ixlevel.iap.lifelines.0500", "500 lifelines", 109000000),
			Product("dk.elvolor.iphone.ixlevel.iap.lifelines.1000", "1000 lifelines", 169000000),
			Product("dk.elvolor.iphone.ixlevel.iap.noads", "Remove ads", 25000000)
		};

		static InAppBillingProduct Product(string productId, string name, long micros)
		{
			return new InAppBillingProduct
			{
				ProductId = productId,
				Name = name,
				Description = name == "Remove ads" ? "Removes all ads from the app." : "Use lifelines to get help.",
				LocalizedPrice = string.Format("{0},{1:00}\u00A0kr.", micros / 1000000, micros / 10000 % 100),
				CurrencyCode = "DKK",
				MicrosPrice = micros,
				LocalizedIntroductoryPrice = ""
			};
		}

		/// <summary>
		/// For tests only: pays for one purchase of the product, so the next PurchaseAsync of it succeeds
		/// and the purchase is owned (listed by GetPurchasesAsync) until it is consumed.
		/// </summary>
		public static InAppBillingPurchase SetPaidForTest(string productId)
		{
			var purchase = new InAppBillingPurchase
			{
				Id = Guid.NewGuid().ToString(),
				PurchaseToken = Guid.NewGuid().ToString("N"),
				ProductId = productId,
				TransactionDateUtc = DateTime.UtcNow,
				State = PurchaseState.Purchased
			};
			lock (sync)
			{
				paid.Add(purchase);
				owned.Add(purchase);
			}
			return purchase;
		}

		public Task<bool> ConnectAsync(bool enablePendingPurchases = true)
		{
			return Task.FromResult(true);
		}

		public Task DisconnectAsync()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// The products of the catalogue whose ids were asked for, in the order asked; unknown ids are left out.
		/// </summary>
		public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
		{
			IEnumerable<InAppBillingProduct> products = productIds
				.Select(id => catalogue.FirstOrDefault(p => p.ProductId == id))
				.Where(p => p != null)
				.ToList();
			return Task.FromResult(products);
		}

		public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
		{
			lock (sync)
			{
				var purchase = paid.FirstOrDefault(p => p.ProductId == productId);
				if (purchase == null)
					return Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException("The purchase of " + productId + " was not paid."));
				paid.Remove(purchase);
				return Task.FromResult(purchase);
			}
		}

		public Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken)
		{
			lock (sync)
				return Task.FromResult(owned.RemoveAll(p => p.ProductId == productId && p.PurchaseToken == purchaseToken) > 0);
		}

		public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
		{
			lock (sync)
				return Task.FromResult<IEnumerable<InAppBillingPurchase>>(owned.ToList());
		}
	}
}
