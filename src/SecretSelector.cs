/*
 * Runs the secret-mode chapter and stage picker. Start forces SECRET mode and scrolls the chapter
 * strip to the current level's chapter. It then paints each chapter button as locked or unlocked.
 * currentMenu decides which input is live: 1 is the chapter strip, 2 the stage grid and 0 a popup.
 * Each handler checks it first, and Update maps Escape to the back action for that state. A locked
 * chapter opens a popup whose notificationType tells OnOKNotification which link to open, post to
 * send or flag to set. A social post then waits in ProcessingTransaction until OnPostNotification
 * reports the result or the 60 s timeout shows a failure.
 */
using UnityEngine;
using System.Collections;

public class SecretSelector : MonoBehaviour {
	
	// Stage buttons
	public tk2dSprite[]	btnStages;
	
	// Level buttons
	public tk2dSprite[] btnLevels;
	
	// Group
	public GameObject	objLevelSelect;
	public GameObject	objLevelButtons;
	
	// Notification
	public GameObject	objNotification;
	public tk2dTextMesh	lblStarsCollected;
	public tk2dTextMesh	txtNotification;
	public GameObject	btnOKNotification;
	public GameObject	btnCancelNotification;
	
	/// <summary>
	/// 1 chapter strip, 2 stage grid, 0 popup open. Handlers ignore input meant for another state.
	/// </summary>
	int	currentMenu;
	/// <summary>
	/// A popup action code read by OnOKNotification, where 0 just closes. OnLevelSelect sets codes
	/// 7 to 13.
	/// </summary>
	int notificationType;
	/// <summary>
	/// A 1-based slot on the chapter strip, from 1 to 7 and wrapping at both ends. The strip sits
	/// at x = -(slot-1)*768.
	/// </summary>
	int selectedChapterIcon;
	
	void Start () {
		if(SingletonMonoBehaviour<GameController>.Instance.gameMode != (int)GAMEMODE.SECRET) {
			Debug.LogError("Wrong game mode! Expected: " + (int)GAMEMODE.SECRET);
			// On a wrong mode the error is logged, then play continues in secret mode at stage 1.
			SingletonMonoBehaviour<GameController>.Instance.gameMode = (int)GAMEMODE.SECRET;
			SingletonMonoBehaviour<GameController>.Instance.stage = 1;
		}
		
		currentMenu = 1;
		objNotification.SetActiveRecursively(false);
		notificationType = 0;
		
		selectedChapterIcon = MapLevelToChapterPosition(SingletonMonoBehaviour<GameController>.Instance.level);
		RefreshChapterIcons();
		// E.g. level 6 maps to slot 2, so the strip starts at x = -768.
		objLevelButtons.transform.localPosition = new Vector3(-(selectedChapterIcon-1)*768f, objLevelButtons.transform.localPosition.y, objLevelButtons.transform.localPosition.z);
		
		// Music starts only if the menu track isn't already playing, so it carries on without a
		// restart.
		if(!AudioController.IsPlaying("Menu")) {
			AudioController.PlayMusic("Menu");
		}
	}
	
	void OnEnable () {
		EventsManager.onPostNotification += OnPostNotification;
	}
	
	void OnDisable () {
		EventsManager.onPostNotification -= OnPostNotification;
	}
	
	void ActivateChildren(GameObject parent, bool status, bool includeParent=false) {
		// Toggles each direct child along with its whole subtree. The parent itself changes only
		// when includeParent is true.
		foreach(Transform child in parent.transform) {
			child.gameObject.SetActiveRecursively(status);
		}
		
		if(includeParent) parent.active = status;
	}
	
	int CountStars(int level) {
		// Stars are stored in one flat array of MAXSECRETSTAGES entries per chapter. Chapter n
		// covers indices (n-1)*M to n*M-1, so with M=20 chapter 2 sums 20..39.
		int levelStart = (level-1)*GameController.MAXSECRETSTAGES;
		int levelEnd = level*GameController.MAXSECRETSTAGES - 1;
		
		int stars = 0;
		
		for(int i=levelStart;i<=levelEnd;i++) {
			stars += SingletonMonoBehaviour<SaveGameController>.Instance.secretStarsCollected[i];
		}
		
		return stars;
	}
	
	int MapLevelToChapterPosition (int level) {
		// The strip order is levels 1, 6, 2, 3, 4, 5, 7. Any other level returns 0.
		switch(level) {
		case 1:
			return 1;
		case 6:
			return 2;
		case 2:
			return 3;
		case 3:
			return 4;
		case 4:
			return 5;
		case 5:
			return 6;
		case 7:
			return 7;
		}
		
		return 0;
	}
	
	void RefreshChapterIcons() {
		// Button i belongs to chapter i+1. A locked one gets a prompt sprite (indices 0 and 5 a
		// download prompt, the rest a tap prompt) and has its children hidden. An unlocked one
		// gets the secret sprite and its children shown.
		for(int i=0;i<btnLevels.Length;i++) {
			if(!SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[i]) {
				switch(i) {
				case 0:
					btnLevels[i].spriteId = btnLevels[i].GetSpriteIdByName("button-new-downloadtounlock-1");
					break;
				case 1:
					btnLevels[i].spriteId = btnLevels[i].GetSpriteIdByName("button-new-taptounlock");
					break;
				case 2:
					btnLevels[i].spriteId = btnLevels[i].GetSpriteIdByName("button-new-taptounlock");
					break;
				case 3:
					btnLevels[i].spriteId = btnLevels[i].GetSpriteIdByName("button-new-taptounlock");
					break;
				case 4:
					btnLevels[i].spriteId = btnLevels[i].GetSpriteIdByName("button-new-taptounlock");
					break;
				case 5:
					btnLevels[i].spriteId = btnLevels[i].GetSpriteIdByName("button-new-downloadtounlock-2");
					break;
				case 6:
					btnLevels[i].spriteId = btnLevels[i].GetSpriteIdByName("button-new-taptounlock");
					break;
				}
				
				ActivateChildren(btnLevels[i].gameObject, false);
			} else {
				btnLevels[i].spriteId = btnLevels[i].GetSpriteIdByName("stage-select-secret");
				
				ActivateChildren(btnLevels[i].gameObject, true);
			}
		}
	}
	
	void RandomizeFacebookPost () {
		// Range(int,int) excludes the max, so each of the five texts is picked with equal chance.
		int postId = Random.Range(0, 5);
		
		switch(postId) {
		case 0:
			SingletonMonoBehaviour<SocialController>.Instance.PostToFacebook("If you are reading this, then I am busy playing Train Legend http://link.example/game");
			break;
		case 1:
			SingletonMonoBehaviour<SocialController>.Instance.PostToFacebook("I see everyone is playing this http://link.example/game so I decided to give it a go..");
			break;
		case 2:
			SingletonMonoBehaviour<SocialController>.Instance.PostToFacebook("You are the reason why I am ignoring the world http://link.example/game");
			break;
		case 3:
			SingletonMonoBehaviour<SocialController>.Instance.PostToFacebook("Can anyone solve this? Please.. http://link.example/game");
			break;
		case 4:
			SingletonMonoBehaviour<SocialController>.Instance.PostToFacebook("I am not ignoring you.. I am busy playing Train Legend http://link.example/game");
			break;
		}
	}
	
	void RandomizeTwitterPost ()	{
		// Picks one of the five texts with equal chance, as in RandomizeFacebookPost.
		int postId = Random.Range(0, 5);
		
		switch(postId) {
		case 0:
			SingletonMonoBehaviour<SocialController>.Instance.PostToTwitter("Has anyone played #TrainLegend http://link.example/game Get it from @AppStore #NowPlaying");
			break;
		case 1:
			SingletonMonoBehaviour<SocialController>.Instance.PostToTwitter("If you're reading this, I am too busy playing #TrainLegend http://link.example/game @AppStore #NowPlaying");
			break;
		case 2:
			SingletonMonoBehaviour<SocialController>.Instance.PostToTwitter("How do I solve this? Help me! http://link.example/game #TrainLegend @AppStore #iphonegames");
			break;
		case 3:
			SingletonMonoBehaviour<SocialController>.Instance.PostToTwitter("I am not ignoring you, I am busy playing #TrainLegend http://link.example/game @AppStore");
			break;
		case 4:
			SingletonMonoBehaviour<SocialController>.Instance.PostToTwitter("I recommend #TrainLegend http://link.example/game must download! #iphonegames @AppStore");
			break;
		}
	}
	
	void CloseNotification () {
		currentMenu = 1;
		notificationType = 0;
		// Saves before the refresh so any unlock flag set while the popup was open is saved and
		// shown together.
		SingletonMonoBehaviour<SaveGameController>.Instance.SaveProgress();
		RefreshChapterIcons();
		objNotification.SetActiveRecursively(false);
	}
	
	IEnumerator ProcessingTransaction () {
		// Started by string name so StopCoroutine("ProcessingTransaction") can end it. Both
		// buttons are hidden while waiting, which leaves Escape or a result as the only ways out.
		float timeout = 60f;
		float timeStart = Time.time;
		
		btnOKNotification.SetActiveRecursively(false);
		btnCancelNotification.SetActiveRecursively(false);
		txtNotification.text = Localization.instance.Get("InAppProcessing");
		txtNotification.Commit();
		
		// Polls once a second until 60 s have passed since the start.
		while(Time.time - timeStart < timeout) {
			yield return new WaitForSeconds(1f);
		}
		
		// After a timeout, OK with code 0 only closes the popup.
		notificationType = 0;
		btnOKNotification.SetActiveRecursively(true);
		// Turns a literal backslash-n in the localized text into a real line break.
		txtNotification.text = Localization.instance.Get("InAppFailed").Replace("\\n","\n");
		txtNotification.Commit();
	}
	
	void OnLevelSelect (string level) {
		if(currentMenu == 1) {
			// The button passes its 1-based chapter number as a string. int.Parse throws on
			// anything that isn't numeric.
			int chapter = int.Parse(level);
			AudioController.Play("Button Press");
			
			// Chapters 2, 3, 4, 5 and 7 set their unlock flag as soon as the popup opens, so even
			// Cancel closes it with the chapter unlocked and saved. Chapters 1 and 6 unlock only
			// through OK (codes 7 and 8).
			if(!SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[chapter-1]) {
				currentMenu = 0;
				objNotification.SetActiveRecursively(true);
				
				switch(chapter) {
				case 1:
					notificationType = 7;
					txtNotification.text = Localization.instance.Get("SecretCuteKill").Replace("\\n","\n");
					txtNotification.Commit();
					break;
				case 2:
					notificationType = 9;
					SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[chapter-1] = true;
					txtNotification.text = Localization.instance.Get("SecretLike2").Replace("\\n","\n");
					txtNotification.Commit();
					break;
				case 3:
					notificationType = 10;
					SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[chapter-1] = true;
					txtNotification.text = Localization.instance.Get("SecretFollow2").Replace("\\n","\n");
					txtNotification.Commit();
					break;
				case 4:
					notificationType = 11;
					SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[chapter-1] = true;
					txtNotification.text = Localization.instance.Get("SecretShare2").Replace("\\n","\n");
					txtNotification.Commit();
					break;
				case 5:
					notificationType = 12;
					SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[chapter-1] = true;
					txtNotification.text = Localization.instance.Get("SecretTweet2").Replace("\\n","\n");
					txtNotification.Commit();
					break;
				case 6:
					notificationType = 8;
					txtNotification.text = Localization.instance.Get("SecretInfiniteSky").Replace("\\n","\n");
					txtNotification.Commit();
					break;
				case 7:
					notificationType = 13;
					SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[chapter-1] = true;
					txtNotification.text = Localization.instance.Get("SecretRate2").Replace("\\n","\n");
					txtNotification.Commit();
					break;
				}
			} else {
				currentMenu = 2;
				// The chosen chapter is stored as the level that the Game scene loads.
				SingletonMonoBehaviour<GameController>.Instance.level = chapter;
				
				// Fills the "[xxx]" placeholder, e.g. 23 stars gives "23/60".
				lblStarsCollected.text = Localization.instance.Get("SecretStars").Replace("[xxx]", CountStars(chapter) + "/" + 60.ToString());
				lblStarsCollected.Commit();
				
				for(int i=0;i<GameController.MAXSECRETSTAGES;i++) {
					btnStages[i].transform.FindChild("TextMesh").gameObject.active = true;
					
					// Each stage shows as many stars as it has collected. Any count other than 1
					// to 3 hides all three.
					switch(SingletonMonoBehaviour<SaveGameController>.Instance.secretStarsCollected[(chapter-1)*GameController.MAXSECRETSTAGES+i]) {
					case 1:
						btnStages[i].transform.FindChild("star1").gameObject.active = true;
						btnStages[i].transform.FindChild("star2").gameObject.active = false;
						btnStages[i].transform.FindChild("star3").gameObject.active = false;
						break;
					case 2:
						btnStages[i].transform.FindChild("star1").gameObject.active = true;
						btnStages[i].transform.FindChild("star2").gameObject.active = true;
						btnStages[i].transform.FindChild("star3").gameObject.active = false;
						break;
					case 3:
						btnStages[i].transform.FindChild("star1").gameObject.active = true;
						btnStages[i].transform.FindChild("star2").gameObject.active = true;
						btnStages[i].transform.FindChild("star3").gameObject.active = true;
						break;
					default:
						btnStages[i].transform.FindChild("star1").gameObject.active = false;
						btnStages[i].transform.FindChild("star2").gameObject.active = false;
						btnStages[i].transform.FindChild("star3").gameObject.active = false;
						break;
					}
				}
				
				
				// Slides the chapter group up to y 1024 to reveal the stage grid. OnBackToChapter
				// slides it back to 0.
				iTween.MoveTo(objLevelSelect, iTween.Hash("y", 1024f, "time", 0.5f));
			}
		}
	}
	
	void OnNextLevel () {
		// Scroll to next chapter
		if(currentMenu == 1) {
			// Wraps from slot 7 back to slot 1.
			if(selectedChapterIcon >= 7) {
				selectedChapterIcon = 1;
			} else {
				selectedChapterIcon++;
			}
			
			// The move is local, so x is relative to the parent, and chapters sit 768 units apart.
			iTween.MoveTo(objLevelButtons, iTween.Hash("x", -(selectedChapterIcon-1)*768f, "time", 1f, "islocal", true));
			
			AudioController.Play("Button Press");
		}
	}
	
	void OnPrevLevel () {
		// Scroll to previous chapter
		if(currentMenu == 1) {
			// Wraps from slot 1 back to slot 7.
			if(selectedChapterIcon <= 1) {
				selectedChapterIcon = 7;
			} else {
				selectedChapterIcon--;
			}
			
			iTween.MoveTo(objLevelButtons, iTween.Hash("x", -(selectedChapterIcon-1)*768f, "time", 1f, "islocal", true));
			
			AudioController.Play("Button Press");
		}
	}
	
	void OnBackToMainMenu () {
		if(currentMenu == 1) {
			AudioController.Play("Button Press");
			
			Application.LoadLevel("MainMenu");
		}
	}
	
	void OnStageSelect (string stage) {
		if(currentMenu == 2) {
			AudioController.Play("Button Press");
			
			// The button passes its stage number as a string. It is stored with fromMainMenu set
			// before the Game scene loads.
			SingletonMonoBehaviour<GameController>.Instance.stage = int.Parse(stage);
			SingletonMonoBehaviour<GameController>.Instance.fromMainMenu = true;
			
			Application.LoadLevel("Game");
		}
	}
	
	void OnBackToChapter () {
		if(currentMenu == 2) {
			currentMenu = 1;
			AudioController.Play("Button Press");
			
			iTween.MoveTo(objLevelSelect, iTween.Hash("y", 0f, "time", 0.5f));
		}
	}
	
	void OnOKNotification () {
		AudioController.Play("Button Press");
		
		// Codes 3, 4, 11 and 12 reset the type to 0 before posting, so OK after a result or
		// timeout only closes the popup. Codes 9, 10 and 13 only open a link, because
		// OnLevelSelect already set the flag.
		if(notificationType == 1) {
			// Follow Facebook page
			Application.OpenURL("https://www.facebook.com/Fentazagames");
			SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[1] = true;
			CloseNotification();
		} else if(notificationType == 2) {
			// Follow Twitter page
			Application.OpenURL("https://twitter.com/FentazaGames");
			SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[2] = true;
			CloseNotification();
		} else if(notificationType == 3) {
			notificationType = 0;
			// Post to Facebook
			RandomizeFacebookPost();
			// Started by name so OnPostNotification and Escape can stop it.
			StartCoroutine("ProcessingTransaction");
		} else if(notificationType == 4) {
			// Post to Twitter
			notificationType = 0;
			RandomizeTwitterPost();
			StartCoroutine("ProcessingTransaction");
		} else if(notificationType == 5) {
			// Rate the game
			Application.OpenURL("https://userpub.itunes.apple.com/WebObjects/MZUserPublishing.woa/wa/addUserReview?id=YOUR_APP_ID&type=Purple+Software");
			SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[5] = true;
			CloseNotification();
		} else if(notificationType == 6) {
			// Get CuteKill from iOS App Store
			Application.OpenURL("https://itunes.apple.com/us/app/cute-kill/idYOUR_APP_ID?mt=8&uo=4");
			
			SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[6] = true;
			CloseNotification();
		} else if(notificationType == 7) {
			// Get Cute Kill from Google Play only
			Application.OpenURL("market://details?id=com.fentaza.cutekill");
			SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[0] = true;
			CloseNotification();
		} else if(notificationType == 8) {
			// Get Infinite Sky from Google Play only
			Application.OpenURL("market://details?id=com.fentaza.infinitesky");
			SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[5] = true;
			CloseNotification();
		} else if(notificationType == 9) {
			// Liked Post Facebook
			Application.OpenURL("https://www.facebook.com/Fentazagames");
			
			CloseNotification();
		} else if(notificationType == 10) {
			// Followed Post Twitter
			Application.OpenURL("https://twitter.com/FentazaGames");
			
			CloseNotification();
		} else if(notificationType == 11) {
			notificationType = 0;
			// Post to Facebook
			RandomizeFacebookPost();
			StartCoroutine("ProcessingTransaction");
		} else if(notificationType == 12) {
			// Post to Twitter
			notificationType = 0;
			RandomizeTwitterPost();
			StartCoroutine("ProcessingTransaction");
		} else if(notificationType == 13) {
			// Rate the game
			Application.OpenURL("market://details?id=com.fentaza.trainlegend");
			CloseNotification();
		} else {
			CloseNotification();
		}
	}
	
	void OnPostNotification (int type, bool result) {
		// A Facebook result (type 0) unlocks index 3 and a Twitter result (type 1) index 4. The
		// flag is saved when OK closes the popup through CloseNotification. Any other type leaves
		// the text unchanged but still commits it.
		StopCoroutine("ProcessingTransaction");
		
		// The result may come after Escape closed the wait, so the notification takes the menu again.
		currentMenu = 0;
		objNotification.SetActiveRecursively(true);
		
		btnOKNotification.SetActiveRecursively(true);
		btnCancelNotification.SetActiveRecursively(false);
		
		if(type == 0 && result) {
			// Successful
			txtNotification.text = Localization.instance.Get("SocialFacebookSuccess").Replace("\\n","\n");
			SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[3] = true;
		} else if(type == 0 && !result) {
			// Failed
			txtNotification.text = Localization.instance.Get("SocialFacebookFail").Replace("\\n","\n");
		} else if(type == 1 && result) {
			// Successful
			txtNotification.text = Localization.instance.Get("SocialTwitterSuccess").Replace("\\n","\n");
			SingletonMonoBehaviour<SaveGameController>.Instance.unlockedSecretLevels[4] = true;
		} else if(type == 1 && !result) {
			// Failed
			txtNotification.text = Localization.instance.Get("SocialTwitterFail").Replace("\\n","\n");
		}
		
		txtNotification.Commit();
	}
	
	void OnCancelNotification () {
		AudioController.Play("Button Press");
		
		CloseNotification();
	}
	
	void OnFreeGames () {
		AudioController.Play("Button Press");
		
		EventsManager.MoreGames();
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(currentMenu == 2) {
				OnBackToChapter();
			} else {
				if(currentMenu == 0) {
					// The wait is stopped before closing so it can't later re-show OK on a closed
					// popup.
					StopCoroutine("ProcessingTransaction");
					OnCancelNotification();
				} else {
					OnBackToMainMenu();
				}
			}
		}
	}
}
