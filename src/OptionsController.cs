/*
 * Runs the settings screen for sound, music, profile reset and purchase restore. The sound and
 * music toggles flip the saved flag and broadcast it through EventsManager, and this screen's own
 * subscribed Refresh handlers then redraw the buttons. A single notice panel serves reset, restore
 * and restore results, with context telling OnOK which action to take. Leaving by button or Escape
 * saves the options before returning to the main menu.
 */
using UnityEngine;

public class OptionsController : MonoBehaviour {
	
	public tk2dSprite btnSound;
	public tk2dSprite btnMusic;
	public tk2dSprite btnResetProfile;
    public GameObject objNotification;
    public GameObject btnOK;
    public GameObject btnCancel;
    public tk2dTextMesh txtNotification;

	/// <summary>
	/// OnRestoreSuccess and OnRestoreFailed set this to 3, which OnOK handles like 0 by simply
	/// closing the notice.
	/// </summary>
	private int context; // 0 = settings, 1 = reset profile, 2 = purchase

	/// <summary>
	/// Each subscription is removed in OnDisable, so a disabled or unloaded screen no longer
	/// receives these callbacks.
	/// </summary>
	void OnEnable () {
		InAppManager.IAPRestoreSuccess += OnRestoreSuccess;
		InAppManager.IAPRestoreFailed += OnRestoreFailed;
		InAppManager.IAPSuccess += OnRestoredItem;
		
		EventsManager.onEnableSound += RefreshSound;
		EventsManager.onEnableMusic += RefreshMusic;
	}
	
	void OnDisable () {
		InAppManager.IAPRestoreSuccess -= OnRestoreSuccess;
		InAppManager.IAPRestoreFailed -= OnRestoreFailed;
		InAppManager.IAPSuccess -= OnRestoredItem;

		EventsManager.onEnableSound -= RefreshSound;
		EventsManager.onEnableMusic -= RefreshMusic;
	}

	// Use this for initialization
	void Start () {
		context = 0;
		
		// Start draws both buttons once from the saved values; later changes arrive through the
		// events.
		RefreshSound(SingletonMonoBehaviour<SaveGameController>.Instance.Sound);
		RefreshMusic(SingletonMonoBehaviour<SaveGameController>.Instance.Music);
	}
	
	/// <summary>
	/// Switches both the sprite, looked up in the button's own collection, and the child text
	/// mesh's label.
	/// </summary>
	void RefreshSound (bool enabled) {
		tk2dTextMesh text = btnSound.GetComponentInChildren<tk2dTextMesh>();
		
		if(enabled) {
			btnSound.spriteId = btnSound.collection.GetSpriteIdByName("button-soundon");
			text.text = Localization.instance.Get("SettingsSoundOn");
		}
		else {
			btnSound.spriteId = btnSound.collection.GetSpriteIdByName("button-soundoff");
			text.text = Localization.instance.Get("SettingsSoundOff");
		}
		
		text.Commit();
	}
	
	void RefreshMusic (bool enabled) {
		tk2dTextMesh text = btnMusic.GetComponentInChildren<tk2dTextMesh>();
		
		if(enabled) {
			btnMusic.spriteId = btnMusic.collection.GetSpriteIdByName("button-musicon");
			text.text = Localization.instance.Get("SettingsMusicOn");
		}
		else {
			btnMusic.spriteId = btnMusic.collection.GetSpriteIdByName("button-musicoff");
			text.text = Localization.instance.Get("SettingsMusicOff");
		}
		
		text.Commit();
	}

	void OnSoundPressed () {
		if(SingletonMonoBehaviour<SaveGameController>.Instance.Sound) {
			SingletonMonoBehaviour<SaveGameController>.Instance.Sound = false;
		}
		else {
			SingletonMonoBehaviour<SaveGameController>.Instance.Sound = true;
		}
        // The broadcast, not this method, updates the button, through RefreshSound.
        EventsManager.EnableSound(SingletonMonoBehaviour<SaveGameController>.Instance.Sound);
		AudioController.Play("Button Press");
	}
	
	void OnMusicPressed () {
		if(SingletonMonoBehaviour<SaveGameController>.Instance.Music) {
			SingletonMonoBehaviour<SaveGameController>.Instance.Music = false;
		}
		else {
			SingletonMonoBehaviour<SaveGameController>.Instance.Music = true;
		}
        EventsManager.EnableMusic(SingletonMonoBehaviour<SaveGameController>.Instance.Music);
		AudioController.Play("Button Press");
	}
	
	void OnResetProfile () {
		context = 1;
		objNotification.SetActiveRecursively (true);
		txtNotification.text = Localization.instance.Get("SettingsResetNotice").Replace("\\n", "\n");
		txtNotification.Commit();
        
	}

	void OnRestorePressed () {
		context = 2;
		objNotification.SetActiveRecursively (true);
		txtNotification.text = Localization.instance.Get("InAppRestore").Replace("\\n", "\n");
		txtNotification.Commit();
	}

	void OnOK () {
		AudioController.Play("Button Press");
		
		if (context == 1) {
			objNotification.SetActiveRecursively (false);
			EventsManager.ResetProfile();
		} else if (context == 2) {
			// For a restore, OK starts the request and hides both buttons, leaving a processing
			// message until the success or failure callback replaces it.
			SingletonMonoBehaviour<InAppManager>.Instance.RestorePurchase();
        	btnOK.SetActiveRecursively (false);
        	btnCancel.SetActiveRecursively (false);
        	txtNotification.text = Localization.instance.Get("InAppProcessing").Replace("\\n", "\n");
        	txtNotification.Commit();
		} else {
			objNotification.SetActiveRecursively (false);
		}
	}
	
	void OnCancel () {
		AudioController.Play("Button Press");
		
		objNotification.SetActiveRecursively (false);
	}

	void OnMainMenu () {
		SingletonMonoBehaviour<SaveGameController>.Instance.SaveOptions();
        AudioController.Play("Button Press");
        Application.LoadLevel("MainMenu");
	}
	
	void OnRestoreSuccess () {
        context = 3;
        objNotification.SetActiveRecursively (true);
        // Only OK stays visible, and with context 3 it just closes the panel.
        btnCancel.SetActiveRecursively (false);
        txtNotification.text = Localization.instance.Get("InAppRestoreDone").Replace("\\n", "\n");
        txtNotification.Commit();
	}

	// Each restored purchase is granted as the shop grants it.
	void OnRestoredItem (InAppPurchase.IAPProduct product) {
		ShopController.RefreshSavegame(product.productEnum);
	}

	void OnRestoreFailed (string reason) {
        context = 3;
        objNotification.SetActiveRecursively (true);
        btnCancel.SetActiveRecursively (false);
        txtNotification.text = Localization.instance.Get("InAppRestoreFailed").Replace("\\n", "\n");
        txtNotification.Commit();
	}
	
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) {
			OnMainMenu();
		}
    }
}
