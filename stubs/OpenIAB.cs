// Stand-in for the OpenIAB billing plugin (namespace OnePF): holds only what ShopManager and ShopEvents call.
// It answers unpaid: billing starts (billingSupportedEvent) and every purchase fails (purchaseFailedEvent).
// Test-only switch: OpenIAB.PayForTesting = true, set by a test's own code (no start, setting or class sets it),
// makes purchases succeed. OpenIAB.Owned: what the store holds for this user (bought, not consumed); tests read it.
// Events are raised at once (synchronously).
using System;
using System.Collections.Generic;

namespace OnePF
{
	public class Purchase
	{
		public string Sku { get; private set; }
		internal Purchase(string sku) { Sku = sku; }
	}

	public class Inventory
	{
		readonly List<Purchase> purchases;
		internal Inventory(List<Purchase> purchases) { this.purchases = purchases; }
		public List<Purchase> GetAllPurchases() { return purchases; }
	}

	public class Options { }

	public static class OpenIABEventManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void QueryInventorySucceeded(Inventory inventory) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inventory); }
		internal static void PurchaseSucceeded(Purchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
		internal static void PurchaseFailed(int code, string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(code, error); }
	}

	public static class OpenIAB
	{
		public static bool PayForTesting;
		public static readonly List<Purchase> Owned = new List<Purchase>();

		public static void init(Options options) { OpenIABEventManager.BillingSupported(); }

		public static void unbindService() { }

		public static void queryInventory(string[] skus)
		{
			OpenIABEventManager.QueryInventorySucceeded(new Inventory(Owned.FindAll(p => Array.IndexOf(skus, p.Sku) >= 0)));
		}

		public static void purchaseProduct(string sku)
		{
			if (Owned.Exists(p => p.Sku == sku)) OpenIABEventManager.PurchaseFailed(7, "Item already owned");
			else if (!PayForTesting) OpenIABEventManager.PurchaseFailed(1, "Not paid");
			else
			{
				Purchase purchase = new Purchase(sku);
				Owned.Add(purchase);
				OpenIABEventManager.PurchaseSucceeded(purchase);
			}
		}

		public static void consumeProduct(Purchase purchase) { Owned.Remove(purchase); }
	}
}
