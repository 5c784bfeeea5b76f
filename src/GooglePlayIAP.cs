/*
 * Implements the purchase base class on top of the Google Play billing plugin. It registers
 * product ids, listens to the plugin's static events while enabled, and turns their results into
 * calls on InAppManager's static actions. Every flow begins with an inventory query. A plain query
 * refreshes titles and prices. A purchase first queries the selected product and only then asks
 * the plugin to buy it. A restore replays owned non-consumables. Which branch a query result takes
 * depends on isRestoring and the base isAwaitingPurchase flag, so those flags must be set before
 * the query is sent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An In-App purchasing wrapper class for Google Play Store
/// </summary>
public class GooglePlayIAP : InAppPurchase {

	/// <summary>
	/// Changed only by the plugin's billing-support callbacks; until billing is reported as
	/// supported, TryPurchase fails with "Cannot Pay".
	/// </summary>
	private bool canBill;
	
	//	YOU CAN EDIT THIS ONE
	string googlePlayPublicKey;
	
	/// <summary>
	/// Stays true from a restore request until its query result is handled, and steers
	/// OnQuerySuccessful toward the restore branches instead of buying or reporting a plain query.
	/// </summary>
	private bool isRestoring;

	/// <summary>
	/// Subscribe to some events from GoogleIABManager plugin
	/// </summary>
	private void OnEnable() {
		// The same handlers are removed in OnDisable; a handler left on these static plugin events
		// would keep this component referenced.
		GoogleIABManager.billingSupportedEvent += OnBillingSupportedEvent;
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSuccessful;
		GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeSuccessful;
		GoogleIABManager.queryInventorySucceededEvent += OnQuerySuccessful;
		GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
		GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
		GoogleIABManager.queryInventoryFailedEvent += OnQueryFailed;
	}

	/// <summary>
	/// Unsubscribe to some events from GoogleIABManager plugin
	/// </summary>
	private void OnDisable() {
		GoogleIABManager.billingSupportedEvent -= OnBillingSupportedEvent;
		GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSuccessful;
		GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumeSuccessful;
		GoogleIABManager.queryInventorySucceededEvent -= OnQuerySuccessful;
		GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;
		GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
		GoogleIABManager.queryInventoryFailedEvent -= OnQueryFailed;
	}
	
	/// <summary>
	/// base.Awake runs FillContent, which assigns the public key, so it must come before init;
	/// calling init first would pass the key before it is set.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		isRestoring = false;
		canBill = false;
		
		GoogleIAB.init(googlePlayPublicKey);
	}

	/// <summary>
	/// Fill the In-Game item catalog with items
	/// </summary>
	protected override void FillContent() {
		//	YOU HAVE TO EDIT THIS CONSTANT VALUE FROM GOOGLE PLAY CONSOLE
		//	Go to Services & APIs
		//	Create a copy the licence key and replace the googlePlayPublicKey value
		googlePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

		//	IDENTIFIERS
		//	Replace the second parameter with the apps identifier
		inAppItems.Add(new IAPProduct(-1, "com.fentaza.trainlegend.unlockextras", false));
		// Numbers 0 to 10 match the IAPProductEnum values, and the -1 entry has no enum member.
		// Every entry is non-consumable, so the consume calls in the callbacks never fire for this
		// catalog.
		inAppItems.Add(new IAPProduct(0, "com.fentaza.trainlegend.ultimate", false));
		inAppItems.Add(new IAPProduct(1, "com.fentaza.trainlegend.morelevelschina", false));
		inAppItems.Add(new IAPProduct(2, "com.fentaza.trainlegend.morelevelsjapan", false));
		inAppItems.Add(new IAPProduct(3, "com.fentaza.trainlegend.morelevelsusa", false));
		inAppItems.Add(new IAPProduct(4, "com.fentaza.trainlegend.morelevelsuk", false));
		inAppItems.Add(new IAPProduct(5, "com.fentaza.trainlegend.morelevelsitaly", false));
		inAppItems.Add(new IAPProduct(6, "com.fentaza.trainlegend.morelevelsindo", false));
		inAppItems.Add(new IAPProduct(7, "com.fentaza.trainlegend.unlockindia", false));
		inAppItems.Add(new IAPProduct(8, "com.fentaza.trainlegend.unlockbrazil", false));
	    inAppItems.Add(new IAPProduct(9, "com.fentaza.trainlegend.unlockgenerator", false));
	    inAppItems.Add(new IAPProduct(10, "com.fentaza.trainlegend.removeads", false));
	}
	
	public override bool TryQueryInventory()
	{
		Debug.Log("IAP QUERY: Trying to query inventory..");
		
		// Refused while a purchase is pending, because the result would take the purchase branch
		// and request the buy again.
		if(!isAwaitingPurchase)
		{
			// With neither flag set, the result lands in the last branch of OnQuerySuccessful,
			// which marks the inventory as queried and reports all items.
			GoogleIAB.queryInventory(GetAllProductIds());
			return true;
		}
		
		Debug.LogWarning("IAP QUERY: Awaiting other transactions to complete");
		return false;
	}
	
	/// <summary>
	/// Make a purchase
	/// </summary>
	public override bool TryPurchase(int productEnum) {
		Debug.Log("IAP PURCHASE: Trying to purchase product: " + productEnum);
		
		if(!isAwaitingPurchase)
		{
			if(canBill)
			{
				selectedProduct = FindByProductEnum(productEnum);
				
				if(selectedProduct != null)
				{
					// StartCoroutine runs PurchaseTimer up to its first yield at once, so
					// isAwaitingPurchase is already true when this query returns; that is what
					// makes OnQuerySuccessful issue the real purchase.
					StartCoroutine("PurchaseTimer");
					GoogleIAB.queryInventory(new string[] { selectedProduct.productId });
				}
				else
				{
					// No purchase is pending yet, so OnPurchaseFailed only logs and resets; no
					// failure action reaches InAppManager listeners.
					OnPurchaseFailed("No Such Product");
					return false;
				}
			}
			else
			{
				OnPurchaseFailed("Cannot Pay");
				return false;
			}
		}
		else
		{
			Debug.LogWarning("IAP CHECK: Cannot make another purchase while other purchase is still in the process");
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Restore the previous transactions
	/// </summary>
	public override void RestorePurchase() {
		Debug.Log("IAP RESTORE: Trying to restore products..");
		
		// With nothing pending, every catalog id is queried. The result takes the restore-only
		// branch, which reports success even when nothing is owned.
		if(!isAwaitingPurchase)
		{
			//	Make a request to restore this item
			//	Turn on the restore flag
			isRestoring = true;
			
			GoogleIAB.queryInventory(GetAllProductIds());
		}
		else if(selectedProduct != null){
			isRestoring = true;
			GoogleIAB.queryInventory(new string[] { selectedProduct.productId });
		}
		else {
			OnRestoreFailed("Another purchase is still in the process");
		}
	}
	
	//	CALLBACK FUNCTIONS	-------------------------------------------------
	private void OnBillingSupportedEvent() {
		Debug.Log("IAP CHECK: Billing is supported");
		
		canBill = true;
	}
	
	private void OnBillingNotSupportedEvent(string message) {
		Debug.LogError("IAP CHECK: " + message);
		
		canBill = false;
	}
	
	private void OnQuerySuccessful(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{		
		// Details are copied only onto catalog entries with a matching id; other SKUs are ignored.
		Debug.LogWarning("IAP QUERY: Product list received, count: " + skus.Count);
		
		foreach(GoogleSkuInfo sku in skus)
		{
			IAPProduct foundProduct = FindByProductId(sku.productId);
			
			if(foundProduct != null)
			{
				foundProduct.title = sku.title;
				foundProduct.description = sku.description;
				foundProduct.formattedPrice = sku.price;
			}
		}
		
		// Owned consumables are consumed on every query result, before whichever branch follows.
		foreach(GooglePurchase transaction in purchases)
		{
			bool isConsumable;
			if(TryGetConsumableState(transaction.productId, out isConsumable) && isConsumable)
			{
				GoogleIAB.consumeProduct(transaction.productId);
			}
		}
		
		//	Restore purchase flag is enabled
		if(isRestoring && isAwaitingPurchase)
		{
			bool isRestored = false;
			
			//	Check the purchase transactions of the products
			foreach(GooglePurchase transaction in purchases)
			{
				bool isConsumable;
				
				if(TryGetConsumableState(transaction.productId, out isConsumable) && 
					!isConsumable &&
					transaction.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					OnPurchaseSuccessful(transaction);
					isRestored = true;
				}
			}
			
			if(isRestored)
			{
				InAppManager.IAPRestoreSuccess();
			}
			else
			{
				OnRestoreFailed("CancelledPayment");
			}
			
			isRestoring = false;
			// Runs even when no transaction matched, so the timer is stopped and the selection
			// cleared in every case.
			ResetPurchaseState();
		}
		else if(isRestoring)
		{
			foreach(GooglePurchase transaction in purchases) {
				bool isConsumable;
				
				if(TryGetConsumableState(transaction.productId, out isConsumable) && 
					!isConsumable &&
					transaction.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					OnPurchaseSuccessful(transaction);
				}
			}
			
			// Success is reported after the loop whether or not any transaction matched.
			InAppManager.IAPRestoreSuccess();
			isRestoring = false;
		}
		else if(isAwaitingPurchase)
		{
			// The second half of TryPurchase: the selected id's query has returned, so the buy is
			// requested now.
			GoogleIAB.purchaseProduct(selectedProduct.productId);
		}
		else
		{
			// A plain query marks the inventory as loaded for QueryStatus and sends an array copy
			// of the catalog.
			isQueried = true;
			InAppManager.IAPQuerySuccess(inAppItems.ToArray());
		}
	}
	
	private void OnConsumeSuccessful(GooglePurchase transaction) {
		Debug.Log("IAP PURCHASE: " + transaction.productId + " consumed!");		
	}
	
	private void OnPurchaseSuccessful(GooglePurchase transaction) {		
		Debug.Log("IAP PURCHASE: " + transaction.productId + " purchased!");
		
		// The success action is raised before consumption is requested, and ResetPurchaseState
		// runs on both paths, including an unknown id.
		IAPProduct product = FindByProductId(transaction.productId);
		if(product != null) {
			
			InAppManager.IAPSuccess(product);
			
			if(product.isConsumable)
			{
				GoogleIAB.consumeProduct(transaction.productId);
			}
		}
		else {
			OnPurchaseFailed("Unknown Product Identifier");
		}
		
		ResetPurchaseState();
	}

	/// <summary>
	/// Only clears the queried flag and raises no action, so a pending purchase waits for
	/// PurchaseTimer to fail it with "Timeout".
	/// </summary>
	private void OnQueryFailed(string error) {
		Debug.Log("IAP QUERY: " + error);
		
		isQueried = false;
	}
	
	protected override void OnPurchaseFailed(string message) {
		Debug.LogError("IAP FAILED: " + message);
		
		if(isAwaitingPurchase)
		{
			// For a non-consumable, the failure becomes a restore of the selected id, so an item
			// the account already owns is reported as bought; consumables report the failure and
			// reset.
			if(!selectedProduct.isConsumable)
			{
				RestorePurchase();
			}
			else
			{
				if(selectedProduct == null)
				{
					InAppManager.IAPFailed(-666, message);
				}
				else
				{
					InAppManager.IAPFailed(selectedProduct.productEnum, message);
				}
				ResetPurchaseState();
			}
		}
		else
		{
			ResetPurchaseState();
		}
	}
	
	private void OnRestoreFailed(string error) {
		Debug.LogError("IAP RESTORE: " + error);
		
		// Both flags set means a purchase was being rechecked, so purchase listeners get
		// "Cancelled"; otherwise restore listeners get the failure.
		if(isRestoring && isAwaitingPurchase)
		{
			InAppManager.IAPFailed(selectedProduct.productEnum, "Cancelled");
		}
		else
		{
			InAppManager.IAPRestoreFailed("Restore Failed");
		}
	}
}
