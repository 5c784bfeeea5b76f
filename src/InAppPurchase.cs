/*
 * Holds the product catalog and the purchase state shared by store-specific subclasses. Awake
 * resets the state and has the subclass fill the catalog, Start sends a first inventory query, and
 * lookups scan the list linearly by id or by number. A purchase is bounded by the PurchaseTimer
 * coroutine, which sets the pending flag and fails the purchase after about sixty seconds unless
 * ResetPurchaseState stops it first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class InAppPurchase : MonoBehaviour
{
	// Product numbers, as the store catalogues number them
	public enum IAPProductEnum
	{
		ALL = 0,
		CHINA,
		JAPAN,
		USA,
		UK,
		ITALY,
		INDONESIA,
		INDIA,
		BRAZIL,
		GENERATOR,
		AD_UNLOCK = 10
	}
	
	// All products
	protected List<IAPProduct> inAppItems;
	
	// Currently selected product
	protected IAPProduct selectedProduct;
	
	/// <summary>
	/// Set by PurchaseTimer and cleared by ResetPurchaseState, which also stops that coroutine.
	/// </summary>
	protected bool isAwaitingPurchase;
	
	protected bool isQueried;
		
	public bool QueryStatus
	{
		get { return isQueried; }
	}
	
	protected virtual void Awake()
	{
		inAppItems = new List<IAPProduct>();
		selectedProduct = null;
		isAwaitingPurchase = false;
		isQueried = false;
		// Called last, so the subclass adds entries to the freshly created list.
		FillContent();
	}
	
	protected virtual void Start()
	{
		// The returned bool is ignored, so a query refused at start is not retried here.
		TryQueryInventory();
	}
	
	/// <summary>
	/// Fill the In-Game item catalog with items
	/// </summary>
	protected abstract void FillContent();

	public class IAPProduct
	{
		public int productEnum;
		public string productId;
		public bool isConsumable;
		public string title;
		public string description;
		public string formattedPrice;
		
		public IAPProduct(int number, string id, bool consumable)
		{
			productEnum = number;
			productId = id;
			isConsumable = consumable;
			title = string.Empty;
			description = string.Empty;
			formattedPrice = string.Empty;
		}
	}
	
	public abstract bool TryQueryInventory();
	
	public abstract bool TryPurchase(int productEnum);
	
	public abstract void RestorePurchase();
	
	public bool TryGetProductEnum(string productId, out int productEnum)
	{
		// Returns the first match, so a duplicate id resolves to the earliest added entry.
		foreach(IAPProduct product in inAppItems)
		{
			if(product.productId.Equals(productId))
			{
				productEnum = product.productEnum;
				return true;
			}
		}
		
		// A failed lookup gives false and -666, the same number failures report when no product is
		// selected.
		productEnum = -666;
		return false;
	}
	
	public bool TryGetProductId(int productEnum, out string productId)
	{
		foreach(IAPProduct product in inAppItems)
		{
			if(product.productEnum == productEnum)
			{
				productId = product.productId;
				return true;
			}
		}
		
		productId = string.Empty;
		return false;
	}
	
	public bool TryGetConsumableState(string productId, out bool isConsumable)
	{
		foreach(IAPProduct product in inAppItems)
		{
			if(product.productId.Equals(productId))
			{
				isConsumable = product.isConsumable;
				return true;
			}
		}
		
		isConsumable = false;
		return false;
	}
	
	public IAPProduct FindByProductId(string productId)
	{
		foreach(IAPProduct product in inAppItems)
		{
			if(product.productId.Equals(productId))
			{
				return product;
			}
		}
		
		return null;
	}
	
	public IAPProduct FindByProductEnum(int productEnum)
	{
		foreach(IAPProduct product in inAppItems)
		{
			if(product.productEnum == productEnum)
			{
				return product;
			}
		}
		
		return null;
	}
	
	// Return IAPProduct list
	public IAPProduct[] GetAllProducts()
	{
		return inAppItems.ToArray();
	}
	
	// return only product ids
	public string[] GetAllProductIds() 
	{
		string[] ids = new string[inAppItems.Count];
		for(int i = 0; i < ids.Length; i++)
		{
			ids[i] = inAppItems[i].productId;
		}
		
		return ids;
	}
	
	protected void ResetPurchaseState()
	{	
		// Stopped by name; a string-based stop only ends coroutines that were started by the same
		// name.
		StopCoroutine("PurchaseTimer");
		isAwaitingPurchase = false;
		selectedProduct = null;
	}
	
	protected IEnumerator PurchaseTimer()
	{
		float startTime = Time.time;
		float purchaseTimeout = 60.0f;
		
		isAwaitingPurchase = true;
		
		// Checks once a second, so the timeout fires between 60 and about 61 seconds after the
		// start.
		while(Time.time - startTime < purchaseTimeout)
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		// Goes through the virtual OnPurchaseFailed, so the subclass's handling applies to a
		// timeout too.
		if(isAwaitingPurchase) {
			
			if(selectedProduct == null)
			{
				OnPurchaseFailed("Timeout");
			}
			else
			{
				OnPurchaseFailed("Timeout");
			}
			
			ResetPurchaseState();
		}
	}
	
	// Purchase failed or restore failed
	protected virtual void OnPurchaseFailed (string message) {
		Debug.LogError("IAP FAILED: " + message);
		
		// A failure action is raised only while a purchase is pending; otherwise the state is
		// simply reset.
		if(isAwaitingPurchase)
		{
			if(selectedProduct == null)
			{
				InAppManager.IAPFailed(-666, message);
			}
			else
			{
				InAppManager.IAPFailed(selectedProduct.productEnum, message);
			}
		}
		
		ResetPurchaseState();
	}
}
