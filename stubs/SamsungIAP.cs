// Stand-in for Samsung's billing plug-in (IAPSamsung, IAPSamsungManager, IAPSamsungItem): answers unpaid; callbacks on a later frame.
#pragma warning disable 0067
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item group holds the small price list below; a product query returns it,
/// a purchase always fails as unpaid, and restore returns only the purchases a test recorded.
/// </summary>
public static class IAPSamsung
{
	static readonly HashSet<string> recorded = new HashSet<string>();

	/// <summary>The group's items: numbered ids 000000062364 to 000000062374 (as the game's catalogue has them), priced as Google's list prices by id.</summary>
	public static readonly List<IAPSamsungItem> Catalogue = MakeCatalogue();

	static List<IAPSamsungItem> MakeCatalogue()
	{
		List<IAPSamsungItem> items = new List<IAPSamsungItem>();
		for (long n = 62364; n <= 62374; n++)
		{
			string id = n.ToString("D12");
			items.Add(new IAPSamsungItem { ProductID = id, Name = "Item " + n, Description = "", Price = GoogleIAB.PriceOf(id) });
		}
		return items;
	}

	/// <summary>For tests only: records that the store holds a purchase of productId. Nothing else may call it.</summary>
	public static void TestRecordPurchase(string productId) { recorded.Add(productId); }

	/// <summary>For tests only: forgets every recorded purchase.</summary>
	public static void TestReset() { recorded.Clear(); }

	public static void initIAP(string itemGroupId, int mode, bool showSuccessDialog) { }

	public static void showProgressDialog(bool show) { }

	public static void requestProductData(int count)
	{
		List<IAPSamsungItem> items = new List<IAPSamsungItem>(Catalogue);
		PluginCallbacks.Post(() => IAPSamsungManager.RaiseItemInfo(items));
	}

	public static void purchaseProduct(string productId)
	{
		Engine.Print("STORE PURCHASE " + productId + " FAILED: not paid");
		PluginCallbacks.Post(() => IAPSamsungManager.RaisePurchaseFailed("Payment not completed"));
	}

	public static void requestPurchasedItems(int count)
	{
		List<IAPSamsungItem> owned = Catalogue.FindAll(i => recorded.Contains(i.ProductID));
		Engine.Print("STORE RESTORE " + owned.Count + " purchases");
		PluginCallbacks.Post(() => IAPSamsungManager.RaisePurchasedItems(owned));
	}
}

public class IAPSamsungManager : MonoBehaviour
{
	public static event Action<List<IAPSamsungItem>> retrieveItemInfoSuccessEvent;
	public static event Action<string> retrieveItemInfoFailureEvent;
	public static event Action<List<IAPSamsungItem>> retrievePurchasedItemInfoSuccessEvent;
	public static event Action<string> retrievePurchasedItemInfoFailureEvent;
	public static event Action<string> purchasedItemSuccessEvent;
	public static event Action<string> purchasedItemFailureEvent;

	internal static void RaiseItemInfo(List<IAPSamsungItem> items) { if (retrieveItemInfoSuccessEvent != null) retrieveItemInfoSuccessEvent(items); }
	internal static void RaisePurchasedItems(List<IAPSamsungItem> items) { if (retrievePurchasedItemInfoSuccessEvent != null) retrievePurchasedItemInfoSuccessEvent(items); }
	internal static void RaisePurchaseFailed(string error) { if (purchasedItemFailureEvent != null) purchasedItemFailureEvent(error); }
}

public class IAPSamsungItem
{
	public string ProductID;
	public string Name;
	public string Description;
	public string Price;
}
