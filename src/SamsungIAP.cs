/*
 * Implements the InAppPurchase flow over the Samsung IAP plugin. Awake makes sure an
 * IAPSamsungManager exists and starts the service, and the Try and Restore methods send requests.
 * Replies come back as IAPSamsungManager events, and the handlers turn them into InAppManager
 * calls. The events are subscribed only while the component is enabled. isAwaitingPurchase gates
 * every request, so a query, purchase or restore cannot start while a purchase is pending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SamsungIAP : InAppPurchase
{
	private string samsungAppsItemGroupId;

	void OnEnable()
	{
		IAPSamsungManager.retrieveItemInfoSuccessEvent += OnQuerySuccessful;
		// Item-info failures share the purchase failure handler.
		IAPSamsungManager.retrieveItemInfoFailureEvent += OnPurchaseFailed;
		
		IAPSamsungManager.retrievePurchasedItemInfoSuccessEvent += OnRestoreFinished;
		IAPSamsungManager.retrievePurchasedItemInfoFailureEvent += OnRestoreFailed;
		
		IAPSamsungManager.purchasedItemSuccessEvent += OnPurchaseSuccessful;
		IAPSamsungManager.purchasedItemFailureEvent += OnPurchaseFailed;
	}
	
	void OnDisable()
	{
		IAPSamsungManager.retrieveItemInfoSuccessEvent -= OnQuerySuccessful;
		IAPSamsungManager.retrieveItemInfoFailureEvent -= OnPurchaseFailed;
		
		IAPSamsungManager.retrievePurchasedItemInfoSuccessEvent -= OnRestoreFinished;
		IAPSamsungManager.retrievePurchasedItemInfoFailureEvent -= OnRestoreFailed;
		
		IAPSamsungManager.purchasedItemSuccessEvent -= OnPurchaseSuccessful;
		IAPSamsungManager.purchasedItemFailureEvent -= OnPurchaseFailed;
	}

	protected override void Awake()
	{
		base.Awake();

		// The plugin's events come from an IAPSamsungManager component, so one is created on a new
		// object when the scene has none.
		if (FindObjectOfType(typeof(IAPSamsungManager)) == null)
		{
			GameObject go = (GameObject)Instantiate(new GameObject());						
			go.AddComponent<IAPSamsungManager>();
		}
				
		// Initialize IAP
		// Initialize method begins Samsung Apps purchase service. 
		IAPSamsung.initIAP(samsungAppsItemGroupId, 0, false);

		IAPSamsung.showProgressDialog(true);
	}

	protected override void FillContent()
	{
		// Each product pairs the number callers pass to TryPurchase with the store id used in
		// purchase requests and reply lookups; the numbers run from -1 to 10, twelve items in all.
		samsungAppsItemGroupId = "YOUR_SAMSUNG_ITEM_GROUP_ID";

		inAppItems.Add(new IAPProduct(-1, "com.fentaza.trainlegend.unlockextras", false));
		inAppItems.Add(new IAPProduct(0, "000000062364", false));
		inAppItems.Add(new IAPProduct(1, "000000062365", false));
		inAppItems.Add(new IAPProduct(2, "000000062366", false));
		inAppItems.Add(new IAPProduct(3, "000000062367", false));
		inAppItems.Add(new IAPProduct(4, "000000062368", false));
		inAppItems.Add(new IAPProduct(5, "000000062369", false));
		inAppItems.Add(new IAPProduct(6, "000000062370", false));
        inAppItems.Add(new IAPProduct(7, "000000062371", false));
        inAppItems.Add(new IAPProduct(8, "000000062372", false));
        inAppItems.Add(new IAPProduct(9, "000000062373", false));
        inAppItems.Add(new IAPProduct(10, "000000062374", false));

	}
	
	public override bool TryQueryInventory(){
		
		if(!isAwaitingPurchase){
			
			Debug.Log("IAP QUERY: Try to query inventory");
			
			
			// Returns true once the request is sent; the product data arrives later through
			// OnQuerySuccessful.
			IAPSamsung.requestProductData(100);
			return true;
			
		}else{
			
			Debug.LogWarning("IAP QUERY: In app purchase is still in process");
			return false;
			
		}
	}
	
	public override bool TryPurchase ( int productEnum )
	{
		//Check if no pending IAP exists
		if(!isAwaitingPurchase)
		{
			//Try find if the required enum exist
			selectedProduct = FindByProductEnum(productEnum);

			if(selectedProduct != null)
			{
				// The coroutine is started by its string name, so renaming PurchaseTimer means
				// changing this string as well.
				StartCoroutine("PurchaseTimer");

                IAPSamsung.purchaseProduct(selectedProduct.productId);
				
			}else{
				
				// An unknown number is reported through the normal failure handler and returns
				// false, without starting the timer.
				OnPurchaseFailed("No Such Product");	
				return false;
			}
		}
		else
		{
			//If there is pending IAP, then return a false bool
			
			Debug.LogWarning("IAP CHECK: Cannot make another purchase while other purchase is still in the process");
			
			return false;
		}
		
		return true;
	}

	public override void RestorePurchase ()
	{
		// A pending purchase makes the restore fail at once instead of being queued.
		if(!isAwaitingPurchase)
		{	
			IAPSamsung.requestPurchasedItems(100);	
		
		}
		else
		{
			//Return error restore
			OnRestoreFailed("Another purchase is still in the process");
		}
	}

	//IAP Event handler
	void OnQuerySuccessful(List<IAPSamsungItem> itemList)
	{
		Debug.Log("IAP QUERY: Product list received, count: " + itemList.Count);
		
		// A reply that arrives while a purchase is pending is dropped whole, and isQueried stays
		// unchanged.
		if(!isAwaitingPurchase)
		{
			foreach(IAPSamsungItem item in itemList)
			{	
				//find the product and assign the right values
				IAPProduct product = FindByProductId(item.ProductID);
				
				// Store items with no matching product are skipped; the full inAppItems list is
				// still reported, including products the store did not return.
				if( product!= null)
				{
					product.title = item.Name;
					product.description = item.Description;
					product.formattedPrice = item.Price;
				}
			} 
			
			isQueried = true;
			
			InAppManager.IAPQuerySuccess(inAppItems.ToArray());
		}
	}

	void OnPurchaseSuccessful(string productID)
	{
		Debug.Log("IAP PURCHASE: " + productID + " purchased!");
		
		IAPProduct purchasedItem = FindByProductId(productID);
		
		if(purchasedItem != null){
			
			InAppManager.IAPSuccess(purchasedItem);
		}
		else
		{
			Debug.LogError("IAP MESSAGE: Error in returning " + productID + " successful purchase");
		}
		
		// Runs also when the product id is unknown, so the purchase state is reset either way.
		ResetPurchaseState();
	}
	
	void OnRestoreFinished (List<IAPSamsungItem> purchasedItemList)
	{
		// Each owned item is reported through the same IAPSuccess path as a new purchase, so that
		// handler must accept repeats. The end of the restore is raised after the loop, also for
		// an empty list.
		foreach(IAPSamsungItem item in purchasedItemList)
		{	
			IAPProduct purchasedItem = FindByProductId(item.ProductID);
			
			if(purchasedItem != null){
				
				InAppManager.IAPSuccess(purchasedItem);
				
			}else{
				Debug.LogError("IAP MESSAGE: Error in returning " + item.ProductID + " successful restore");	
			}
		}
		InAppManager.IAPRestoreSuccess();
	}
	
	void OnRestoreFailed(string error){
		
		Debug.LogError("IAP RESTORE: " + error);
		
		// Listeners get a fixed message; the plugin's error text is only logged.
		InAppManager.IAPRestoreFailed("InAppRestoreFailed");
 
	}
}
