/*
 * Shows a store price on an item button and forwards clicks. Awake fills the price from the
 * manager's product lookup when that product is found. While the item is enabled, a successful
 * inventory query refreshes the price from the returned list. A click sends the product number to
 * the target object as OnInAppItem.
 */
using UnityEngine;
using static InAppPurchase;

public class InAppItem : MonoBehaviour {

	public bool isBought;
	public string refNotifyDesc;
	public GameObject checkmarkImage;
	public int refProductEnum;
	public GameObject targetMessage;

	public tk2dTextMesh priceText;
	public int priceInPoints;

	void Awake () {
		if (checkmarkImage == null) {
			checkmarkImage = transform.FindChild ("check").gameObject;
		}
		string price = SingletonMonoBehaviour<InAppManager>.Instance.FindByProductEnum(refProductEnum) != null ? SingletonMonoBehaviour<InAppManager>.Instance.FindByProductEnum(refProductEnum).formattedPrice : string.Empty;
		if(price != string.Empty) {
			priceText.text = price;
			priceText.Commit();
		}
	}

	void OnEnable() {
		InAppManager.IAPQuerySuccess += OnQueryInventory;
	}

    void OnDisable() {
		InAppManager.IAPQuerySuccess -= OnQueryInventory;
    }

	void OnQueryInventory(IAPProduct[] products) {
		string price = GetPrice (products);
		if (!string.IsNullOrEmpty(price)) {
			priceText.text = price;
			priceText.Commit();
		}
	}

	void OnClick () {
		targetMessage.SendMessage ("OnInAppItem", refProductEnum);
	}

	/// <summary>
	/// Returns the first matching product's price, or an empty string, which the caller treats as
	/// keeping the current text.
	/// </summary>
	string GetPrice(IAPProduct[] products) {
		foreach (IAPProduct item in products) {
			if (item.productEnum == refProductEnum) {
				return item.formattedPrice;
			}
		}
		return string.Empty;
	}
}
