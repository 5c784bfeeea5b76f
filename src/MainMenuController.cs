/*
 * Runs the main menu. A splash covers the screen until tapped, then slides away and enables the
 * buttons. Every menu handler checks buttonsActive, so taps do nothing before the splash clears or
 * while a notice is open. Mode handlers set the shared game controller's mode, level and stage
 * before loading the next scene. notificationType tells OK, cancel and Escape which notice they
 * are acting on.
 */
using UnityEngine;

public class MainMenuController : MonoBehaviour {
	
	public GameObject splashScreen;
	public GameObject btnDuel;
    public GameObject btnSettings;
	public GameObject btnShop;

    public GameObject objNotification;
    public GameObject btnOKNotification;
    public GameObject btnCancelNotification;
    public tk2dTextMesh txtNotification;

	/// <summary>
	/// Stays false while the splash or a notice is up; only RemoveSplash and closing a notice set
	/// it back to true.
	/// </summary>
	private bool buttonsActive;
    private int notificationType; // 0 = exit, 1 = extra content
	private GameObject rewardManager;
	
	void Start () {
		rewardManager = GameObject.FindGameObjectWithTag("RewardManager");
		
		buttonsActive = false;
		splashScreen.SetActiveRecursively(true);
        objNotification.SetActiveRecursively(false);
        notificationType = 0;
		
		// Check map region
		if(rewardManager.GetComponent<RewardsManager>().checkCountryValid()){
			btnDuel.SetActiveRecursively(true);
		} else {
			// When the region check fails, the duel button is hidden and the shop button moves
			// into its position.
			btnDuel.SetActiveRecursively(false);
			btnShop.transform.position = btnDuel.transform.position;
		}
		
		if(!AudioController.IsPlaying("Menu")) AudioController.PlayMusic("Menu");
		
	}
	
	void OnEnable () {
	}

	void OnDisable () {
	}

	void RemoveSplash () {
		buttonsActive = true;
		splashScreen.SetActiveRecursively(false);
	}

    /// <summary>
    /// For an exit notice OK only closes it; for the extra-content notice OK resets the type and
    /// opens the shop scene.
    /// </summary>
    void OnOKNotification () {
        AudioController.Play("Button Press");
        if (notificationType == 0) {
            objNotification.SetActiveRecursively(false);
            buttonsActive = true;
        }
        else if (notificationType == 1) {
            notificationType = 0;
            Application.LoadLevel("Shop");
        }
    }

    void OnCancelNotification () {
        AudioController.Play("Button Press");
        objNotification.SetActiveRecursively(false);
        buttonsActive = true;
        notificationType = 0;
    }

    void OnSplashTap () {
		// Slides the splash to y 1024 over half a second; iTween then calls RemoveSplash on this
		// object, so the buttons unlock only after the slide ends.
		iTween.MoveTo (splashScreen, iTween.Hash("y", 1024f, "time", 0.5f, "easetype", iTween.EaseType.linear, "oncomplete", "RemoveSplash", "oncompletetarget", gameObject));
	}

	void OnCampaign () {
		if (buttonsActive) {
			AudioController.Play("Button Press");

			SingletonMonoBehaviour<GameController>.Instance.gameMode = (int)GAMEMODE.CAMPAIGN;
			SingletonMonoBehaviour<GameController>.Instance.level = 1;
			SingletonMonoBehaviour<GameController>.Instance.stage = 1;

			// Players flagged as first timers go through the naming scene first.
			if(SingletonMonoBehaviour<SaveGameController>.Instance.firstTimer) {
				Application.LoadLevel("Naming");
			}
			else {
				Application.LoadLevel("CampaignSelector");
			}
			
			EventsManager.MenuClicked(1);
		}
	}
	
	void OnFreePlay () {
		if (buttonsActive) {
			AudioController.Play("Button Press");
			
			SingletonMonoBehaviour<GameController>.Instance.gameMode = (int)GAMEMODE.FREEPLAY;
			SingletonMonoBehaviour<GameController>.Instance.level = 1;
			SingletonMonoBehaviour<GameController>.Instance.stage = 1;
			
			Application.LoadLevel("FreePlaySelector");
			
			EventsManager.MenuClicked(2);
		}
	}
	
	void OnRandom () {
		if (buttonsActive) {
            // Either unlock flag is enough to proceed; otherwise a notice offering the extra
            // content opens and blocks the other buttons until it is closed.
            if (SingletonMonoBehaviour<SaveGameController>.Instance.extraContentUnlocked || SingletonMonoBehaviour<SaveGameController>.Instance.generatorUnlocked) {
                AudioController.Play("Button Press");

                SingletonMonoBehaviour<GameController>.Instance.gameMode = (int)GAMEMODE.RANDOM;
                // Starts from a 5 by 5 grid, the smallest the random selector allows, with 5 pipe
                // pairs.
                SingletonMonoBehaviour<GameController>.Instance.horizontalSize = 5;
                SingletonMonoBehaviour<GameController>.Instance.verticalSize = 5;
                SingletonMonoBehaviour<GameController>.Instance.pipePairs = 5;

                Application.LoadLevel("RandomSelector");

                EventsManager.MenuClicked(3);
            }
            else {
                notificationType = 1;
                objNotification.SetActiveRecursively(true);
                buttonsActive = false;

                txtNotification.text = Localization.instance.Get("InAppCustom").Replace("\\n", "\n");
                txtNotification.Commit();
            }
		}
	}

    void OnSecretStages () {
		if (buttonsActive) {
			AudioController.Play("Button Press");
			
			SingletonMonoBehaviour<GameController>.Instance.gameMode = (int)GAMEMODE.SECRET;
			SingletonMonoBehaviour<GameController>.Instance.level = 1;
			SingletonMonoBehaviour<GameController>.Instance.stage = 1;
			
			Application.LoadLevel("SecretSelector");
			
			EventsManager.MenuClicked(5);
		}
	}
	
	void OnShop () {
		if(buttonsActive){
			AudioController.Play("Button Press");
			Application.LoadLevel("Shop");
			EventsManager.MenuClicked(6);
		}
	}
	
	void OnDuel () {
		if (buttonsActive) {
			AudioController.Play("Button Press");
			
			SingletonMonoBehaviour<SocialController>.Instance.OpenGimmie();
			
			EventsManager.MenuClicked(4);
		}
	}

	/// <summary>
	/// Ignores the level argument and opens the same social screen as the duel button.
	/// </summary>
	void OnPlayerDuelStart (string level) {
		SingletonMonoBehaviour<SocialController>.Instance.OpenGimmie();
	}
	
	void OnOptions () {
		if (buttonsActive) {
			AudioController.Play("Button Press");
			
			Application.LoadLevel("Settings");
		}
	}
	
	void OnCredits () {
		if (buttonsActive) {
			AudioController.Play("Button Press");

			Application.LoadLevel("Credits");
		}
	}
	
	void OnGarage () {
		if (buttonsActive) {
			AudioController.Play("Button Press");
			
			Application.LoadLevel("Garage");
		}
	}
	
    void OnMoreGames () {
        if (buttonsActive) {
            AudioController.Play("Button Press");
			
            Application.OpenURL("https://play.google.com/store/apps/developer?id=Fentaza");
        }
    }
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {

            // Escape does not check buttonsActive: it closes an open extra-content notice, and
            // otherwise calls the plugin's finish screen.
            if(notificationType == 1) {
                OnCancelNotification();
            }
            else {
                ExchangerPluginAndroid.ShowFinishScreen(false, false);
            }
		}	
	}

}
