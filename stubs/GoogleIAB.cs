// Stand-in for the Google Play billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): answers unpaid; callbacks on a later frame.
#pragma warning disable 0067
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Billing is supported; a query returns the asked products from a small price list and, as
/// purchases, only those a test recorded; a purchase always fails as unpaid.
/// </summary>
public static class GoogleIAB
{
	internal static readonly HashSet<string> recorded = new HashSet<string>();

	/// <summary>For tests only: records that the store holds a purchase of productId. Nothing else may call it.</summary>
	public static void TestRecordPurchase(string productId) { recorded.Add(productId); }

	/// <summary>For tests only: forgets every recorded purchase.</summary>
	public static void TestReset() { recorded.Clear(); }

	/// <summary>The small price list: "$4.99" for an id ending in "ultimate", "$0.99" for any other.</summary>
	internal static string PriceOf(string productId)
	{
		return productId != null && productId.EndsWith("ultimate") ? "$4.99" : "$0.99";
	}

	public static void init(string publicKey)
	{
		PluginCallbacks.Post(GoogleIABManager.RaiseBillingSupported);
	}

	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus ?? new string[0])
		{
			string title = sku.Substring(sku.LastIndexOf('.') + 1);
			infos.Add(new GoogleSkuInfo { productId = sku, title = title, description = title, price = PriceOf(sku) });
			if (recorded.Contains(sku)) purchases.Add(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
		}
		PluginCallbacks.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, infos));
	}

	public static void purchaseProduct(string sku)
	{
		Engine.Print("STORE PURCHASE " + sku + " FAILED: not paid");
		PluginCallbacks.Post(() => GoogleIABManager.RaisePurchaseFailed("Payment not completed"));
	}

	public static void consumeProduct(string sku)
	{
		if (!recorded.Remove(sku)) return;
		GooglePurchase purchase = new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
		PluginCallbacks.Post(() => GoogleIABManager.RaiseConsumeSucceeded(purchase));
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

	internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
	internal static void RaisePurchaseFailed(string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
	internal static void RaiseConsumeSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
}

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased }

	public string productId;
	public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string description;
	public string price;
}
