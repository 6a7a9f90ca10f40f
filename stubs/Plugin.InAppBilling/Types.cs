// Stand-in for Plugin.InAppBilling: the product, purchase and error types the shop uses.
using System;

namespace Plugin.InAppBilling
{
	/// <summary>
	/// Only in-app purchases here; the plugin also has Subscription.
	/// </summary>
	public enum ItemType
	{
		InAppPurchase
	}

	/// <summary>
	/// The plugin has more purchase states than these two.
	/// </summary>
	public enum PurchaseState
	{
		Purchased,
		Restored
	}

	public class InAppBillingProduct
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public string ProductId { get; set; }
		public string LocalizedPrice { get; set; }
		public string CurrencyCode { get; set; }
		public long MicrosPrice { get; set; }
		public string LocalizedIntroductoryPrice { get; set; }
		public int IntroductoryPriceCycles { get; set; }
		public long MicrosIntroductoryPrice { get; set; }
	}

	public class InAppBillingPurchase
	{
		public string Id { get; set; }
		public DateTime TransactionDateUtc { get; set; }
		public PurchaseState State { get; set; }
		public string PurchaseToken { get; set; }
		public string ProductId { get; set; }
	}

	public class InAppBillingPurchaseException : Exception
	{
		public InAppBillingPurchaseException(string message) : base(message)
		{
		}
	}
}
