/*
 * Runs the end-of-level results panel. When EventsManager raises onLevelEnd, OnLevelEnding hides
 * the reward widgets, clears the busy flag and bounces the panel down to y 0. It then runs the
 * chain ShowMoves → ShowFill → ShowStars, which fills labels from GameController's last results
 * and starts delayed star animations. ShowStars then shows either a train-part reward, which may
 * lead on to the new-locomotive group, or one randomly chosen button. Next, Replay and Main Menu
 * raise their EventsManager event, and the isBusy guard stops a repeat until it is cleared. While
 * a locomotive is still pending, those buttons show it first and store the choice in fromButton
 * for OnCloseLoco.
 */
using UnityEngine;
using System.Collections;

public class ScoreScreenController : MonoBehaviour {
	
	// Stars
	public GameObject imgStar1;
	public GameObject imgStar2;
	public GameObject imgStar3;
	
	// Labels
	public tk2dTextMesh	txtMoves;
	public tk2dTextMesh	txtFill;
	public tk2dTextMesh	lblReward;
	public tk2dTextMesh	lblRewardName;
	
	// Train part
	public tk2dSprite	imgTrainPart;
	
	// New locomotive
	public tk2dSprite	imgLocomotive;
	public GameObject	grpNewLoco;
	public GameObject	lblUnlockChapter;
	
	public GameObject	btnMoreGames;
	public GameObject	btnRateGame;
	
	/// <summary>
	/// The action a button put off behind the locomotive popup: 1 next, 2 replay, 3 main menu. It
	/// is set to 0 at each level end, which makes OnCloseLoco only hide the group.
	/// </summary>
	private int 	fromButton;
	/// <summary>
	/// Set once a navigation event has been raised, so further taps don't raise it again. ResetFlag
	/// clears it at level end, or when a slide-out tween that names it as oncomplete finishes.
	/// </summary>
	private bool	isBusy;
	
	/// <summary>
	/// The handler is attached only while the panel is enabled. OnDisable detaches it so the static
	/// event holds no reference to a disabled panel.
	/// </summary>
	void OnEnable() {
		EventsManager.onLevelEnd += OnLevelEnding;
	}
	
	void OnDisable() {
		EventsManager.onLevelEnd -= OnLevelEnding;
	}
	
	// ----------- EVENTS ---------------
	void OnLevelEnding () {
		// Cleared so a choice stored on the previous result screen can't act on this one.
		fromButton = 0;
		
		imgTrainPart.gameObject.active 		= false;
		lblRewardName.gameObject.active			= false;
		lblReward.gameObject.active			= false;
		
		grpNewLoco.SetActiveRecursively(false);
		
		btnMoreGames.SetActiveRecursively(false);
		btnRateGame.SetActiveRecursively(false);
		
		// Reopens the isBusy guard so the buttons work for this new result.
		ResetFlag();
		
		// Slide the panel to position
		iTween.MoveTo(
			gameObject,
			iTween.Hash("y", 0f, "easetype", iTween.EaseType.easeOutBounce, "time", 1f)
		);
		
		ShowMoves();
	}
	
	void ShowMoves () {
		// Shows moves against pipe pairs, e.g. 12 and 8 give "12 / 8". Commit applies the new text
		// to the mesh.
		txtMoves.text = SingletonMonoBehaviour<GameController>.Instance.lastMoves + " / " + SingletonMonoBehaviour<GameController>.Instance.pipePairs;
		txtMoves.Commit();
		
		ShowFill();
	}
	
	void ShowFill () {
		// "P0" is a whole-number percentage, so 0.856 shows as about 86% (spacing depends on
		// culture).
		txtFill.text = SingletonMonoBehaviour<GameController>.Instance.lastFillRate.ToString("P0");
		txtFill.Commit();
		
		ShowStars();
	}
	
	void ShowStars () {
		// All stars are hidden first because AnimateStar reveals each one after its delay. Star 1
		// always plays, star 2 needs 2 or more, and star 3 needs 3. The delays of 1, 1.5 and 2 s
		// stagger them.
		imgStar1.active		= false;
		imgStar2.active		= false;
		imgStar3.active		= false;
		
		StartCoroutine(AnimateStar(imgStar1, 1f));
		if(SingletonMonoBehaviour<GameController>.Instance.lastStars >= 2) {
			StartCoroutine(AnimateStar(imgStar2, 1.5f));
			
			if(SingletonMonoBehaviour<GameController>.Instance.lastStars >= 3) {
				StartCoroutine(AnimateStar(imgStar3, 2f));
				// Raised only for a three-star result.
				EventsManager.RewardsEndLevel();
			} 
		}
		
		// A pending train part takes the place of the random button, so the two never appear
		// together.
		if(SingletonMonoBehaviour<GameController>.Instance.showTrainPart) {
			StartCoroutine(ShowTrainPart());
		} else {
			ShowMoreGames();
		}
	}
	
	void ShowMoreGames() {
		// Random.value lies in [0,1]. Above 0.5 shows more-games, otherwise rate-game.
		if(Random.value > 0.5f) {
			btnMoreGames.SetActiveRecursively(true);
			iTween.PunchScale(btnMoreGames.gameObject, iTween.Hash("x",0.5f,"y",0.5f, "time",1f));
		} else {
			btnRateGame.SetActiveRecursively(true);
			iTween.PunchScale(btnRateGame.gameObject, iTween.Hash("x",0.5f,"y",0.5f, "time",1f));
		}
	}
	
	IEnumerator ShowTrainPart () {
		// The flag is cleared first so this reward shows only once. The level's trainParts entry
		// (index level-1) supplies both numbers. Its last digit picks the part, and locoId =
		// (level-1)*2 + ceil(entry/10). E.g. level 2 with entry 13 gives part 3 and locoId 2+2=4,
		// so the sprite is "reward-crank-4". Entry 10 gives part 0 (flag) and locoId 3.
		SingletonMonoBehaviour<GameController>.Instance.showTrainPart = false;
		int partType = SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[SingletonMonoBehaviour<GameController>.Instance.level-1] % 10;
		int locoId = (SingletonMonoBehaviour<GameController>.Instance.level-1) * 2 + Mathf.CeilToInt(SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[SingletonMonoBehaviour<GameController>.Instance.level-1] / 10f);
		
		// Lets the stars start animating before the reward appears.
		yield return new WaitForSeconds(0.5f);
		
		lblRewardName.gameObject.active = true;
		lblReward.gameObject.active = true;
		imgTrainPart.gameObject.active = true;
		
		lblReward.text = Localization.instance.Get("ScoreYouGet");
		lblReward.Commit();
		
		switch(partType) {
		case 1:
			imgTrainPart.spriteId = imgTrainPart.GetSpriteIdByName("reward-bell-" + locoId);
			lblRewardName.text = Localization.instance.Get("ScoreWhistle");
			lblRewardName.Commit();
			break;
		case 2:
			imgTrainPart.spriteId = imgTrainPart.GetSpriteIdByName("reward-wheel-" + locoId);
			lblRewardName.text = Localization.instance.Get("ScoreWheel");
			lblRewardName.Commit();
			break;
		case 3:
			imgTrainPart.spriteId = imgTrainPart.GetSpriteIdByName("reward-crank-" + locoId);
			lblRewardName.text = Localization.instance.Get("ScoreCrank");
			lblRewardName.Commit();
			break;
		case 4:
			imgTrainPart.spriteId = imgTrainPart.GetSpriteIdByName("reward-chasis-" + locoId);
			lblRewardName.text = Localization.instance.Get("ScoreChassis");
			lblRewardName.Commit();	
			break;	
		case 5:
			imgTrainPart.spriteId = imgTrainPart.GetSpriteIdByName("reward-smokestack-" + locoId);
			lblRewardName.text = Localization.instance.Get("ScoreSmoke");
			lblRewardName.Commit();
			break;
		case 6:
			imgTrainPart.spriteId = imgTrainPart.GetSpriteIdByName("reward-cowcatch-" + locoId);
			lblRewardName.text = Localization.instance.Get("ScoreCow");
			lblRewardName.Commit();
			break;
		case 7:
			imgTrainPart.spriteId = imgTrainPart.GetSpriteIdByName("reward-body-" + locoId);
			lblRewardName.text = Localization.instance.Get("ScoreBody");
			lblRewardName.Commit();
			break;
		case 8:
			imgTrainPart.spriteId = imgTrainPart.GetSpriteIdByName("reward-windows-" + locoId);
			lblRewardName.text = Localization.instance.Get("ScoreWindows");
			lblRewardName.Commit();
			break;
		case 9:
			imgTrainPart.spriteId = imgTrainPart.GetSpriteIdByName("reward-lamp-" + locoId);
			lblRewardName.text = Localization.instance.Get("ScoreLamp");
			lblRewardName.Commit();
			break;
		case 0:
			imgTrainPart.spriteId = imgTrainPart.GetSpriteIdByName("reward-flag-" + locoId);
			lblRewardName.text = Localization.instance.Get("ScoreFlag");
			lblRewardName.Commit();
			break;
		}
		
		iTween.PunchScale(imgTrainPart.gameObject, iTween.Hash("x",0.5f,"y",0.5f, "time",1f));
		
		// Gives the part's 1 s punch time to finish before the locomotive popup.
		yield return new WaitForSeconds(2f);
		
		if(SingletonMonoBehaviour<GameController>.Instance.showLocomotive) {
			ShowLocomotive();
		}
	}
	
	void ShowLocomotive () {
		// Clears the flag so the popup isn't shown again, and uses the same locoId formula as
		// ShowTrainPart. The unlock-chapter label stays visible only when the level's entry is
		// exactly 10 and the level is below 6.
		SingletonMonoBehaviour<GameController>.Instance.showLocomotive = false;
		int locoId = (SingletonMonoBehaviour<GameController>.Instance.level-1) * 2 + Mathf.CeilToInt(SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[SingletonMonoBehaviour<GameController>.Instance.level-1] / 10f);
		
		grpNewLoco.SetActiveRecursively(true);
		
		if(SingletonMonoBehaviour<SaveGameController>.Instance.trainParts[SingletonMonoBehaviour<GameController>.Instance.level-1] != 10 || SingletonMonoBehaviour<GameController>.Instance.level >= 6) {
			lblUnlockChapter.active = false;
		}
		
		imgLocomotive.spriteId = imgLocomotive.GetSpriteIdByName("loco-complete-" + locoId);
		iTween.PunchScale(imgLocomotive.gameObject, iTween.Hash("x",0.2f,"y",0.2f, "time",1f));
	}
	
	IEnumerator AnimateStar (GameObject star, float delay) {
		// After the delay the star is shown, plays its sound and shrinks from 3x its local scale
		// back to its own size over 0.5 s.
		yield return new WaitForSeconds(delay);
		
		star.active = true;
		
		AudioController.Play("Star");
		iTween.ScaleFrom(
			star,
			iTween.Hash("x",3f,"y",3f,"easetype",iTween.EaseType.easeOutElastic, "time",0.5f,"islocal",true)
		);
	}
	
	void OnCloseLoco () {
		AudioController.Play("Button Press");
		
		// Hides the popup, then carries out the action fromButton put off. Cases 1 and 2 slide the
		// panel away with no oncomplete, so isBusy stays set until the next OnLevelEnding.
		grpNewLoco.SetActiveRecursively(false);
		
		// Next state, replay or return to menu
		switch(fromButton){
		case 1:
			if(!isBusy) {
				EventsManager.NextPuzzle();
				
				isBusy = true;
			}
			
			iTween.MoveTo(
				gameObject,
				iTween.Hash("y",1024f,"easetype",iTween.EaseType.easeInExpo, "time",1f)
			);
			break;
		case 2:
			if(!isBusy) {
				EventsManager.RestartPuzzle(true);
				
				isBusy= true;
			}
			
			iTween.MoveTo(
				gameObject,
				iTween.Hash("y",1024f,"easetype",iTween.EaseType.easeInExpo, "time",1f)
			);
			break;
		case 3:
			if(!isBusy) {
				// The menu case leaves the panel in place and only raises the quit event.
				EventsManager.QuitPuzzle(2);
				
				isBusy = true;
			}
			break;
		}
	}
	
	// ------------- BUTTONS -----------------
	void OnBtnNext () {
		AudioController.Play("Button Press");
		
		if(SingletonMonoBehaviour<GameController>.Instance.showLocomotive) {
			// A pending locomotive comes first. The choice is stored so OnCloseLoco can perform it
			// after the popup closes.
			fromButton = 1;
			ShowLocomotive();
		} else {
			// Next!
			if(!isBusy) {
				EventsManager.NextPuzzle();
				
				// The slide-out below names ResetFlag as its oncomplete, so the guard reopens once
				// the 1 s tween ends.
				isBusy = true;
			}
			
			// Go away
			iTween.MoveTo(
				gameObject,
				iTween.Hash("y",1024f,"easetype",iTween.EaseType.easeInExpo, "time",1f, "oncomplete","ResetFlag")
			);
		}
	}
	
	void OnBtnReplay () {
		AudioController.Play("Button Press");
		
		if(SingletonMonoBehaviour<GameController>.Instance.showLocomotive) {
			fromButton = 2;
			ShowLocomotive();
		} else {
			// Replay!
			if(!isBusy) {
				EventsManager.RestartPuzzle(true);
				
				isBusy = true;
			}
			
			// Go away
			iTween.MoveTo(
				gameObject,
				iTween.Hash("y",1024f,"easetype",iTween.EaseType.easeInExpo, "time",1f, "oncomplete","ResetFlag")
			);
		}
	}
	
	void OnBtnMainMenu () {
		AudioController.Play("Button Press");
		
		if(SingletonMonoBehaviour<GameController>.Instance.showLocomotive) {
			fromButton = 3;
			ShowLocomotive();
		} else {
			// Go back to main menu
			if(!isBusy) {
				// Unlike Next and Replay, the panel is not slid away here.
				EventsManager.QuitPuzzle(2);
				
				isBusy = true;
			}
		}
	}
	
	void OnShop () {
		AudioController.Play("Button Press");
		// Loads the shop scene directly, whatever the state of isBusy.
		Application.LoadLevel("Shop");
	}
	
	void OnBtnMoreGames () {
		AudioController.Play("Button Press");
		
		EventsManager.MoreGames();
	}

	/// <summary>
	/// iTween calls this by its string name through oncomplete, so renaming it breaks those calls.
	/// </summary>
	void ResetFlag () {
		isBusy = false;
	}
}
