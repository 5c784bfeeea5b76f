/*
 * Runs the in-app shop screen, where every prompt and result appears in one shared notification
 * overlay and notificationType records what the OK button should do next. A purchase starts in
 * OnInAppItem and asks CloudDBManager whether the item is free; the answer arrives in
 * OnNotifyItemSale, which leads to a direct grant, a store purchase through InAppManager, or a
 * points purchase through TapjoyManager. Results come back through static events subscribed in
 * OnEnable, and every success writes save flags through RefreshSavegame and redraws the checkmarks
 * from those flags. buttonsActive blocks the shop buttons while the overlay is open, and
 * selectedInAppItem carries the chosen item across the asynchronous callbacks.
 */
using System.Collections;
using UnityEngine;
using static InAppPurchase;

public class ShopController : MonoBehaviour
{
	/* START PUBLIC VARIABLES -------------- */
	public GameObject[] itemButtons;

	public GameObject objNotification;
	public GameObject btnOKNotification;
	public GameObject btnCancelNotification;
	public GameObject btnTapjoy;
	public tk2dTextMesh txtNotification;
	/* END PUBLIC VARIABLES -------------- */
	
	/* START PRIVATE VARIABLES ------------- */
	private InAppItem selectedInAppItem = null;
	
	/// <summary>
	/// True only while no overlay is open; OnInAppItem, OnBack, OnRestore and the external-link
	/// buttons do nothing while it is false.
	/// </summary>
	private bool buttonsActive;
	/// <summary>
	/// Update treats any value above zero as a prompt that Escape can cancel. A general notice (0)
	/// leaves Escape to OnBack, which does nothing because buttonsActive is false while that notice
	/// is open.
	/// </summary>
	private int notificationType; // 0 = general, 1 = purchase prompt, 2 = restore prompt, 3 = free success, 4 = tapjoy check, 5 = tapjoy buy prompt, 6 = tapjoy fail prompt
	/* END PRIVATE VARIABLES ------------- */
	
	/* START EVENT HANDLER ------------- */
	void OnEnable ()
	{
		// These events are reached through the type name, so they are static. They must be removed
		// in OnDisable, or they would keep calling this component after its scene has been
		// unloaded.
		InAppManager.IAPSuccess += OnInAppPurchase;
		InAppManager.IAPFailed += OnPurchaseFail;
		InAppManager.IAPRestoreSuccess += OnRestoreFinished;
		InAppManager.IAPRestoreFailed += OnRestoreFail;
		
		EventsManager.onNotifyItemSale += OnNotifyItemSale;
		EventsManager.onNotifyItemSaleFail += OnNotifyItemSaleFail;
		
		EventsManager.onTapjoyCheckPoints += OnTapjoyCheckPoints;
		EventsManager.onTapjoyPurchaseSuccess += OnTapjoyPurchaseSucceeded;
		EventsManager.onTapjoyPointsEarned += OnTapjoyPointsEarned;
	}
	
	void OnDisable ()
	{
		InAppManager.IAPSuccess -= OnInAppPurchase;
		InAppManager.IAPFailed -= OnPurchaseFail;
		InAppManager.IAPRestoreSuccess -= OnRestoreFinished;
		InAppManager.IAPRestoreFailed -= OnRestoreFail;
		
		EventsManager.onNotifyItemSale -= OnNotifyItemSale;
		EventsManager.onNotifyItemSaleFail -= OnNotifyItemSaleFail;
		
		EventsManager.onTapjoyCheckPoints -= OnTapjoyCheckPoints;
		EventsManager.onTapjoyPurchaseSuccess -= OnTapjoyPurchaseSucceeded;
		EventsManager.onTapjoyPointsEarned -= OnTapjoyPointsEarned;
	}
	/* END EVENT HANDLER ------------- */
	
	/* START MONOBEHAVIOUR METHODS */
	void Start ()
	{
		buttonsActive = true;
		notificationType = 0;
		// The overlay starts hidden and stays hidden until a handler opens it.
		objNotification.SetActiveRecursively(false);
		
		RefreshCheckmark();

        if (!AudioController.IsPlaying("Menu")) {
            AudioController.PlayMusic("Menu");
        }
	}
	/* END MONOBEHAVIOUR METHODS ---------- */
	
	/* START PRIVATE METHODS */
	void OnRestoreFinished ()
	{
		notificationType = 0;
		
		buttonsActive = false;
		objNotification.SetActiveRecursively(true);
		
		DisableNotificationButtons();
		btnOKNotification.SetActiveRecursively(true);
		
		// Localized strings store line breaks as a literal backslash followed by n, so every
		// message turns them into real newlines before Commit shows the text.
		txtNotification.text = Localization.instance.Get("InAppRestoreDone").Replace("\\n", "\n");
		txtNotification.Commit();
	}
	void OnRestoreFail (string errorMessage)
	{
		notificationType = 0;
		
		buttonsActive = false;
		objNotification.SetActiveRecursively(true);
		
		DisableNotificationButtons();
		btnOKNotification.SetActiveRecursively(true);
		
		txtNotification.text = Localization.instance.Get("InAppRestoreFailed").Replace("\\n", "\n");
		txtNotification.Commit();
	}
	
	void OnInAppItem (int productEnum)
	{
		// Once the item is found, isBought is also checked, so tapping an item that already has a
		// checkmark does nothing.
		if (buttonsActive == true)
		{
			selectedInAppItem = GetInAppItem(productEnum);
			if (selectedInAppItem != null && selectedInAppItem.isBought == false)
			{
				AudioController.Play("Button Press");
				
				ShowPurchasePrompt();
			}
		}
	}
	void OnOKNotification ()
	{
		AudioController.Play("Button Press");
		
		if (notificationType == 0) // general notification OK
		{
			buttonsActive = true;
			objNotification.SetActiveRecursively(false);
		}
		// real purchase
		else if (notificationType == 1)
		{
			// When TryPurchase returns false, the overlay simply closes. On device, a true result
			// starts the 45-second wait, which OnInAppPurchase or OnPurchaseFail stop when the
			// store answers.
			if (SingletonMonoBehaviour<InAppManager>.Instance.TryPurchase(selectedInAppItem.refProductEnum) == true)
			{
				if (!Application.isEditor) {
					// The coroutine is started by its string name because StopCoroutine with a
					// string only stops coroutines that were started by name. In the editor no
					// wait is started.
					StartCoroutine("ProcessingTransaction");
				}
			}
			else
			{
				objNotification.SetActiveRecursively(false);
			}
		}
		// real restore
		else if (notificationType == 2)
		{
			// The overlay closes before RestorePurchase runs, and OnRestoreFinished or
			// OnRestoreFail open it again with the result.
			notificationType = 0;
			
			buttonsActive = true;
			objNotification.SetActiveRecursively(false);
			
			SingletonMonoBehaviour<InAppManager>.Instance.RestorePurchase();
		}
		// free success
		else if (notificationType == 3)
		{
			// The free item is granted at once with no payment, and setting the type to 0 means
			// the next OK just closes the success notice.
			notificationType = 0;
			
			DisableNotificationButtons();
			btnOKNotification.SetActiveRecursively(true);
			
			txtNotification.text = Localization.instance.Get("InAppSuccess").Replace("\\n", "\n");
			txtNotification.Commit();
			
			RefreshSavegame(selectedInAppItem.refProductEnum);
			RefreshCheckmark();
		}
		// actual tapjoy purchase
		else if (notificationType == 5)
		{
			// notificationType stays at 5 while the spend is pending, and the buttons stay hidden
			// until OnTapjoyPurchaseSucceeded shows the result.
			DisableNotificationButtons();
			
			txtNotification.text = Localization.instance.Get("InAppProcessing");
			txtNotification.Commit();
			
			SingletonMonoBehaviour<TapjoyManager>.Instance.SpendPoints(selectedInAppItem.priceInPoints);
		}
		// tapjoy purchase failed
		else if (notificationType == 6)
		{
			notificationType = 0;
			
			buttonsActive = true;
			objNotification.SetActiveRecursively(false);
			
			// When the balance is too low, OK opens the offer wall so the player can earn more
			// points, and cancelling just closes the prompt.
			SingletonMonoBehaviour<TapjoyManager>.Instance.ShowOfferWall();
		}
	}
	void OnCancelNotification ()
	{
		AudioController.Play("Button Press");
		
		// Resetting to 0 here means a late Tapjoy points-check result is ignored, because
		// OnTapjoyCheckPoints only acts while the type is 4.
		notificationType = 0;
		objNotification.SetActiveRecursively(false);
		
		buttonsActive = true;
	}
	void OnTapjoy ()
	{
		AudioController.Play("Button Press");
		
		// Type 4 marks that a balance check is pending. The buttons stay hidden until
		// OnTapjoyCheckPoints receives the balance and offers OK and Cancel.
		notificationType = 4;
		
		DisableNotificationButtons();
		
		txtNotification.text = Localization.instance.Get("InAppProcessing");
		txtNotification.Commit();
		
		SingletonMonoBehaviour<TapjoyManager>.Instance.CheckPoints();
	}
	void OnTapjoyCheckPoints (int points)
	{
		if (notificationType == 4)
		{
			// Example: with a price of 500 points and a balance of 300, the type becomes 6 and the
			// message is filled with 500 for [xxx] and 300 for [yyy]. With a balance of 500 or
			// more, the type becomes 5 and OK spends the points.
			if (points < selectedInAppItem.priceInPoints)
			{
				notificationType = 6;
				
				txtNotification.text = Localization.instance.Get("TapjoyNoMoney").Replace("\\n", "\n");
				txtNotification.text = txtNotification.text.Replace("[xxx]", selectedInAppItem.priceInPoints.ToString());
				txtNotification.text = txtNotification.text.Replace("[yyy]", points.ToString());
			}
			else
			{
				notificationType = 5;
				
				txtNotification.text = Localization.instance.Get("TapjoyBuy").Replace("\\n", "\n");
				txtNotification.text = txtNotification.text.Replace("[xxx]", selectedInAppItem.priceInPoints.ToString());
				txtNotification.text = txtNotification.text.Replace("[yyy]", points.ToString());
			}
			
			DisableNotificationButtons();
			btnOKNotification.SetActiveRecursively(true);
			btnCancelNotification.SetActiveRecursively(true);
			
			txtNotification.Commit();
		}
	}
	
	void OnTapjoyPurchaseSucceeded ()
	{
		notificationType = 0;
		
		buttonsActive = false;
		objNotification.SetActiveRecursively(true);
		
		DisableNotificationButtons();
		btnOKNotification.SetActiveRecursively(true);
		
		// The item saved here is the one still held in selectedInAppItem from when the player
		// tapped it.
		RefreshSavegame(selectedInAppItem.refProductEnum);
		RefreshCheckmark();
		
		txtNotification.text = Localization.instance.Get("InAppSuccess").Replace("\\n", "\n");
		txtNotification.Commit();
	}
	
	void OnInAppPurchase (InAppPurchase.IAPProduct product)
	{
		// This applies the product reported by the event, not selectedInAppItem, so the reported
		// product's flags are the ones that get saved.
		StopCoroutine("ProcessingTransaction");
		
		RefreshSavegame(product.productEnum);
		RefreshCheckmark();
		
		notificationType = 0;
		
		buttonsActive = false;
		objNotification.SetActiveRecursively(true);
		
		DisableNotificationButtons();
		btnOKNotification.SetActiveRecursively(true);
		
		txtNotification.text = Localization.instance.Get("InAppSuccess").Replace("\\n", "\n");
		txtNotification.Commit();
	}
	void OnPurchaseFail (int productEnum, string error)
	{
		StopCoroutine("ProcessingTransaction");
		
		notificationType = 0;
		
		buttonsActive = false;
		objNotification.SetActiveRecursively(true);
		
		DisableNotificationButtons();
		btnOKNotification.SetActiveRecursively(true);
		
		// Only these two keys reach the message as they are; any other error text is replaced by
		// the generic "InAppFailed" key. Example: "Timeout" is shown as the InAppFailed message.
		if (error.Equals("InAppNoProduct") == false && error.Equals("InAppCannotPay") == false)
			error = "InAppFailed";
			
		txtNotification.text = Localization.instance.Get(error).Replace("\\n", "\n");
		txtNotification.Commit();
	}
	
	void OnTapjoyPointsEarned (int points)
	{
		notificationType = 0;
		
		buttonsActive = false;
		objNotification.SetActiveRecursively(true);
		
		DisableNotificationButtons();
		btnOKNotification.SetActiveRecursively(true);
		
		txtNotification.text = Localization.instance.Get("TapjoyEarned").Replace("\\n", "\n");
		// Only [xxx] is filled here, with the number of points just earned.
		txtNotification.text = txtNotification.text.Replace("[xxx]", points.ToString());
		txtNotification.Commit();
	}
	
	void OnBack ()
	{
		if (buttonsActive == true)
		{
			AudioController.Play("Button Press");
			
			// An empty lastScene sends the player to MainMenu; otherwise the shop returns to the
			// scene recorded in GameController.
			if(SingletonMonoBehaviour<GameController>.Instance.lastScene == string.Empty)
			{
				Application.LoadLevel("MainMenu");
			}
			else
			{
				Application.LoadLevel(SingletonMonoBehaviour<GameController>.Instance.lastScene);
			}
		}
	}
	
	void OnRestore ()
	{
		if (buttonsActive == true)
		{
			// Type 2 makes the next OK start the restore, while Cancel closes the prompt.
			notificationType = 2;
			
			buttonsActive = false;
			objNotification.SetActiveRecursively(true);
			
			DisableNotificationButtons();
			btnOKNotification.SetActiveRecursively(true);
			btnCancelNotification.SetActiveRecursively(true);
			
			txtNotification.text = Localization.instance.Get("InAppRestore").Replace("\\n", "\n");
			txtNotification.Commit();
		}
	}
	
	void OnNotifyItemSale (int productEnum, bool isFree)
	{		
		// The reply is used only if it matches the item currently selected. A paid item gets OK,
		// Cancel and the points button, while a free item gets OK and Cancel plus the extra
		// "InAppFree" line.
		if (selectedInAppItem.refProductEnum == productEnum) {
			txtNotification.text = Localization.instance.Get (selectedInAppItem.refNotifyDesc).Replace ("\\n", "\n");
			DisableNotificationButtons ();
		
			if (isFree == true) {
				notificationType = 3;
			
				btnOKNotification.SetActiveRecursively (true);
				btnCancelNotification.SetActiveRecursively (true);
			
				// This line is appended after the description, so a free item shows its usual
				// notify text followed by the free notice.
				txtNotification.text += "\n" + Localization.instance.Get ("InAppFree");
			} else {
				notificationType = 1;
			
				btnOKNotification.SetActiveRecursively (true);
				btnCancelNotification.SetActiveRecursively (true);
				btnTapjoy.SetActiveRecursively (true);
			}
			
			txtNotification.Commit ();
		}
	}
	void OnNotifyItemSaleFail (string message)
	{
		Debug.LogWarning(message);
		
		notificationType = 0;
		
		// OK stays hidden here, so the player can only cancel or switch to the points route.
		btnCancelNotification.SetActiveRecursively (true);
		btnTapjoy.SetActiveRecursively (true);
		
		txtNotification.text = Localization.instance.Get("InAppFailed").Replace("\\n", "\n");
		txtNotification.Commit();
	}
	
	void OnCuteKill ()
	{
		if (buttonsActive == true)
		{
			AudioController.Play("Button Press");

			Application.OpenURL("market://details?id=com.fentaza.cutekill");
		}
	}
	void OnMoreGames ()
	{
		if (buttonsActive == true)
		{
			AudioController.Play("Button Press");
			
			SingletonMonoBehaviour<TapjoyManager>.Instance.ShowOfferWall();
		}
	}
	
	void RefreshCheckmark ()
	{
		// All checkmarks and isBought flags are cleared first, so the display depends only on the
		// current save flags and not on earlier state.
		foreach (GameObject itemButton in itemButtons)
		{
			InAppItem btnScript = itemButton.GetComponent<InAppItem>();
			
			btnScript.checkmarkImage.active = false;
			btnScript.isBought = false;
		}
		
		int itemBoughtCount = 0;
		
		if (SingletonMonoBehaviour<SaveGameController>.Instance.chinaLevelsUnlocked == true)
		{
			InAppItem button = GetInAppItem((int) IAPProductEnum.CHINA);
			
			if (button != null)
			{
				button.checkmarkImage.active = true;
				button.isBought = true;
				
				itemBoughtCount++;
			}
		}
		
		if (SingletonMonoBehaviour<SaveGameController>.Instance.japanLevelsUnlocked == true)
		{
			InAppItem button = GetInAppItem((int) IAPProductEnum.JAPAN);
			
			if (button != null)
			{
				button.checkmarkImage.active = true;
				button.isBought = true;
				
				itemBoughtCount++;
			}
		}
		
		if (SingletonMonoBehaviour<SaveGameController>.Instance.usaLevelsUnlocked == true)
		{
			InAppItem button = GetInAppItem((int) IAPProductEnum.USA);
			
			if (button != null)
			{
				button.checkmarkImage.active = true;
				button.isBought = true;
			
				itemBoughtCount++;
			}
		}
		
		if (SingletonMonoBehaviour<SaveGameController>.Instance.ukLevelsUnlocked == true)
		{
			InAppItem button = GetInAppItem((int) IAPProductEnum.UK);
			
			if (button != null)
			{
				button.checkmarkImage.active = true;
				button.isBought = true;
			
				itemBoughtCount++;
			}
		}
		
		if (SingletonMonoBehaviour<SaveGameController>.Instance.italyLevelsUnlocked == true)
		{
			InAppItem button = GetInAppItem((int) IAPProductEnum.ITALY);
			
			if (button != null)
			{
				button.checkmarkImage.active = true;
				button.isBought = true;
			
				itemBoughtCount++;
			}
		}
		
		if (SingletonMonoBehaviour<SaveGameController>.Instance.indoLevelsUnlocked == true)
		{
			InAppItem button = GetInAppItem((int) IAPProductEnum.INDONESIA);
			
			if (button != null)
			{
				button.checkmarkImage.active = true;
				button.isBought = true;
			
				itemBoughtCount++;
			}
		}

		if (SingletonMonoBehaviour<SaveGameController>.Instance.indiaChapterUnlocked == true)
		{
			InAppItem button = GetInAppItem((int) IAPProductEnum.INDIA);
			
			if (button != null)
			{
				button.checkmarkImage.active = true;
				button.isBought = true;
			
				itemBoughtCount++;
			}
		}
		
		if (SingletonMonoBehaviour<SaveGameController>.Instance.brazilChapterUnlocked == true)
		{
			InAppItem button = GetInAppItem((int) IAPProductEnum.BRAZIL);
			
			if (button != null)
			{
				button.checkmarkImage.active = true;
				button.isBought = true;
			
				itemBoughtCount++;
			}
		}
		
		if (SingletonMonoBehaviour<SaveGameController>.Instance.generatorUnlocked == true)
		{
			InAppItem button = GetInAppItem((int) IAPProductEnum.GENERATOR);
			
			if (button != null)
			{
				button.checkmarkImage.active = true;
				button.isBought = true;
			
				itemBoughtCount++;
			}
		}
		
		if (SingletonMonoBehaviour<SaveGameController>.Instance.adsRemoved == true)
		{
			InAppItem button = GetInAppItem((int) IAPProductEnum.AD_UNLOCK);
			
			if (button != null)
			{
				button.checkmarkImage.active = true;
				button.isBought = true;
			
				itemBoughtCount++;
			}
		}
		
		// Ten separate flags are checked above, so the ALL item is marked only when every one of
		// them is set, for example after RefreshSavegame has received ALL.
		if (itemBoughtCount == 10)
		{
			InAppItem button = GetInAppItem((int) IAPProductEnum.ALL);
			
			if (button != null)
			{
				button.checkmarkImage.active = true;
				button.isBought = true;
			}
		}
	}
	public static void RefreshSavegame (int productEnum)
	{
		SaveGameController saveController = SingletonMonoBehaviour<SaveGameController>.Instance;
		
		// The value -1 sets only the India, Brazil, generator and ad-removal flags and leaves the
		// six level flags unchanged.
		if (productEnum == -1)
		{
			saveController.indiaChapterUnlocked = true;
			saveController.brazilChapterUnlocked = true;
			saveController.generatorUnlocked = true;
			saveController.adsRemoved = true;
		}
		else if (productEnum == (int) IAPProductEnum.ALL)
		{
			saveController.chinaLevelsUnlocked = true;
			saveController.japanLevelsUnlocked = true;
			saveController.usaLevelsUnlocked = true;
			saveController.ukLevelsUnlocked = true;
			saveController.italyLevelsUnlocked = true;
			saveController.indoLevelsUnlocked = true;
			saveController.indiaChapterUnlocked = true;
			saveController.brazilChapterUnlocked = true;
			saveController.generatorUnlocked = true;
			saveController.adsRemoved = true;
		}
		else if (productEnum == (int) IAPProductEnum.CHINA)
		{
			saveController.chinaLevelsUnlocked = true;
		}
		else if (productEnum == (int) IAPProductEnum.JAPAN)
		{
			saveController.japanLevelsUnlocked = true;
		}
		else if (productEnum == (int) IAPProductEnum.USA)
		{
			saveController.usaLevelsUnlocked = true;
		}
		else if (productEnum == (int) IAPProductEnum.UK)
		{
			saveController.ukLevelsUnlocked = true;
		}
		else if (productEnum == (int) IAPProductEnum.ITALY)
		{
			saveController.italyLevelsUnlocked = true;
		}
		else if (productEnum == (int) IAPProductEnum.INDONESIA)
		{
			saveController.indoLevelsUnlocked = true;
		}
		else if (productEnum == (int) IAPProductEnum.INDIA)
		{
			saveController.indiaChapterUnlocked = true;
		}
		else if (productEnum == (int) IAPProductEnum.BRAZIL)
		{
			saveController.brazilChapterUnlocked = true;
		}
		else if (productEnum == (int) IAPProductEnum.GENERATOR)
		{
			saveController.generatorUnlocked = true;
		}
		else if (productEnum == (int) IAPProductEnum.AD_UNLOCK)
		{
			saveController.adsRemoved = true;
		}
		
		// SaveStore runs for every value, including one that matches no branch; in that case it
		// saves the flags unchanged.
		saveController.SaveStore();
	}
	
	void ShowPurchasePrompt ()
	{
		// Shop buttons stay locked until OnNotifyItemSale or OnNotifyItemSaleFail fills the
		// overlay with the answer to CheckFreeItem.
		buttonsActive = false;
		objNotification.SetActiveRecursively(true);
		
		DisableNotificationButtons();
		
		txtNotification.text = Localization.instance.Get("InAppProcessing");
		txtNotification.Commit();
		
		SingletonMonoBehaviour<CloudDBManager>.Instance.CheckFreeItem(selectedInAppItem.refProductEnum);
	}
	
	IEnumerator ProcessingTransaction ()
	{
		const float timeout = 45f;
		
		float timeStart = Time.time;
		
		// Setting the type to 0 makes OK close the overlay and keeps Escape on the OnBack path
		// during the wait.
		notificationType = 0;
		
		DisableNotificationButtons();
		
		txtNotification.text = Localization.instance.Get("InAppProcessing");
		txtNotification.Commit();
		
		// This polls once a second until 45 seconds have passed since the start. If nothing stops
		// it first, it then shows the failure text with only an OK button.
		while (Time.time - timeStart < timeout)
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		btnOKNotification.SetActiveRecursively(true);
		txtNotification.text = Localization.instance.Get("InAppFailed").Replace("\\n", "\n");
		txtNotification.Commit();
	}
	
	InAppItem GetInAppItem (int productEnum)
	{
		// Returns the first button whose refProductEnum matches, or null when none matches.
		// Callers such as RefreshCheckmark check for null.
		foreach (GameObject button in itemButtons)
		{
			InAppItem btnScript = button.GetComponent<InAppItem>();
			
			if (btnScript.refProductEnum == productEnum)
			{
				return btnScript;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Every state change hides all three buttons first, then shows only the ones that state needs.
	/// </summary>
	void DisableNotificationButtons ()
	{
		btnOKNotification.SetActiveRecursively(false);
		btnCancelNotification.SetActiveRecursively(false);
		btnTapjoy.SetActiveRecursively(false);
	}
	
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape also stops a pending transaction wait before closing the prompt, so the
			// coroutine cannot later write a failure message over a closed overlay.
			if (notificationType > 0) // notification visible
			{
				StopCoroutine("ProcessingTransaction");
				OnCancelNotification();
			}
			else // general
			{
				OnBack();
			}
		}
	}
	/* END PRIVATE METHODS --------- */
}
