using UnityEngine;
using System;

/// <summary>
/// Front end for the store backend chosen in Awake. Callers use these methods and subscribe to the
/// static Actions.
/// </summary>
public class InAppManager : SingletonMonoBehaviour<InAppManager> {
	
	private InAppPurchase currentIAP;
	
	// in-app item collection events
	public static Action<InAppPurchase.IAPProduct> IAPSuccess;
	public static Action<InAppPurchase.IAPProduct[]> IAPQuerySuccess;
	public static Action<int, string> IAPFailed;
	
	// in-app restore events
	public static Action IAPRestoreSuccess;
	public static Action<string> IAPRestoreFailed;
	
	// runs once at startup, and initialize singleton's reference volume.
	protected override void Awake () { 
		
		base.Awake();
		
		// AddComponent runs the backend's Awake at once, so the catalog exists when this returns.
		// Its Start, which queries inventory, runs later.
		currentIAP = gameObject.AddComponent<GooglePlayIAP>();
	}
	
	public bool TryQueryInventory()
	{
		return currentIAP.TryQueryInventory();
	}
	
	// execute the purchase
	public bool TryPurchase(int productEnum) {
		return currentIAP.TryPurchase(productEnum);
	}

	// restore transactions to user
	public void RestorePurchase()
	{
		currentIAP.RestorePurchase();
	}
	
	public bool GetQueryStatus()
	{
		return currentIAP.QueryStatus;
	}
	
	public InAppPurchase.IAPProduct FindByProductEnum(int productEnum)
	{
		return currentIAP.FindByProductEnum(productEnum);
	}
	
	public InAppPurchase.IAPProduct[] GetAllProducts()
	{
		return currentIAP.GetAllProducts();
	}
}
