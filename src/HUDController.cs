/*
 * Drives the in-puzzle heads-up display. It turns static EventsManager events into text updates,
 * sprite swaps, spark effects and halo tints, and it handles the pause-menu buttons. Handlers are
 * attached in OnEnable and detached in OnDisable in matching pairs, so they run only while this
 * component is enabled. In duel mode a timer coroutine shows the time elapsed since
 * GameController.lastGameTime; the isTimerRunning flag both prevents a second copy and lets the
 * loop exit. Sound and music toggles write to SaveGameController, and opening the pause menu
 * redraws those buttons from the saved values.
 */
using UnityEngine;
using System.Collections;

public class HUDController : MonoBehaviour {
	public tk2dTextMesh	txtFill;
	public tk2dTextMesh	txtMove;
	public tk2dTextMesh	txtPipeDone;
	public tk2dTextMesh	txtStage;
	public GameObject	btnPause;
	public GameObject	btnReset;
	public GameObject	menuPause;
	public GameObject	grpHowToPlay;
	public tk2dSprite	imgBackground;
	public tk2dSprite	imgSign;
	public GameObject	imgVeil;
	public tk2dSprite	btnSound;
	public tk2dSprite	btnMusic;
	public GameObject	spark;
	public tk2dSprite	halo1;
	public tk2dSprite	halo2;
	public tk2dTextMesh	txtTimer;
	public GameObject	objSpark;

	/// <summary>
	/// Clip ids are looked up once in Awake from the objSpark prefab's animated sprite, so
	/// StarTrails can pick one per spawn without a name lookup.
	/// </summary>
	private int			sparkAclipId;
	private int			sparkBclipId;
	/// <summary>
	/// OnLevelStarting, StartTimer and OnQuitPuzzle share this flag: it stops a repeated level
	/// start from launching a second timer coroutine, and clearing it ends the loop.
	/// </summary>
	private bool		isTimerRunning;

	// Event Handlers
	private void OnEnable() {
		// Each += here has a matching -= in OnDisable; without that pairing the static events
		// would keep calling into this component after it is disabled.
		EventsManager.onLevelStart			+= OnLevelStarting;
		EventsManager.onLevelEnd			+= OnLevelEnding;
		EventsManager.onQuitPuzzle			+= OnQuitPuzzle;
		EventsManager.onFillChange			+= OnFillChange;
		EventsManager.onNewMove				+= OnNewMove;
		EventsManager.onConnectionChange	+= OnConnectionChange;
		EventsManager.onPipeConnect			+= OnPipeConnect;
		EventsManager.onPipeTouch			+= OnPipeTouch;
		EventsManager.onPipeCreated			+= OnPipeCreated;
		EventsManager.onGridDragEnd			+= OnGridDragEnd;
		EventsManager.onEnableSound			+= RefreshSound;
		EventsManager.onEnableMusic			+= RefreshMusic;
	}

	private void OnDisable() {
		EventsManager.onLevelStart			-= OnLevelStarting;
		EventsManager.onLevelEnd			-= OnLevelEnding;
		EventsManager.onQuitPuzzle			-= OnQuitPuzzle;
		EventsManager.onFillChange			-= OnFillChange;
		EventsManager.onNewMove				-= OnNewMove;
		EventsManager.onConnectionChange	-= OnConnectionChange;
		EventsManager.onPipeConnect			-= OnPipeConnect;
		EventsManager.onPipeTouch			-= OnPipeTouch;
		EventsManager.onPipeCreated			-= OnPipeCreated;
		EventsManager.onGridDragEnd			-= OnGridDragEnd;
		EventsManager.onEnableSound			-= RefreshSound;
		EventsManager.onEnableMusic			-= RefreshMusic;
	}

	void Awake() {
		// The halos and the timer start hidden; OnPipeTouch and a duel-mode level start are what
		// show them.
		halo1.gameObject.active = false;
		halo2.gameObject.active = false;
		txtTimer.gameObject.active = false;
		isTimerRunning = false;
		sparkAclipId = objSpark.GetComponent<tk2dAnimatedSprite>().GetClipIdByName("SmallSparkA");
		sparkBclipId = objSpark.GetComponent<tk2dAnimatedSprite>().GetClipIdByName("SmallSparkB");
	}

	// Additional Widget Button Methods

	private void RefreshSound(bool enabled) {
		// The label is the first tk2dTextMesh among the button's children; Commit follows the text
		// change, as with every text update in this class.
		tk2dTextMesh			btnSoundText	=	btnSound.GetComponentInChildren<tk2dTextMesh>();
		
		if (enabled) {
			btnSound.spriteId					=	btnSound.collection.GetSpriteIdByName("button-soundon");
			btnSoundText.text					=	Localization.instance.Get("SettingsSoundOn");
		} else {
			btnSound.spriteId					=	btnSound.collection.GetSpriteIdByName("button-soundoff");
			btnSoundText.text					=	Localization.instance.Get("SettingsSoundOff");
		}
		
		btnSoundText.Commit();
	}

	private void RefreshMusic(bool enabled) {
		tk2dTextMesh			btnMusicText	=	btnMusic.GetComponentInChildren<tk2dTextMesh>();
		
		if (enabled) {
			btnMusic.spriteId					=	btnMusic.collection.GetSpriteIdByName("button-musicon");
			btnMusicText.text					=	Localization.instance.Get("SettingsMusicOn");
		} else {
			btnMusic.spriteId					=	btnMusic.collection.GetSpriteIdByName("button-musicoff");
			btnMusicText.text					=	Localization.instance.Get("SettingsMusicOff");
		}

		btnMusicText.Commit();
	}

	/// <summary>
	/// Example: 125.7 seconds gives minutes = 2 and seconds = floor(125.7 - 120) = 5, shown as
	/// "02:05". D2 only pads, so 6000 seconds shows "100:00".
	/// </summary>
	private string FloatToTime(float timeInSeconds) {
		int						minutes		=	Mathf.FloorToInt(timeInSeconds / 60F);
		int						seconds		=	Mathf.FloorToInt(timeInSeconds - minutes * 60);
		
		return (minutes.ToString("D2") + ":" + seconds.ToString("D2"));
	}

	// Coroutines
	private IEnumerator StartTimer() {
		// The flag is checked only once per second, so after it is cleared one more wait can pass;
		// OnQuitPuzzle also stops the coroutine by name.
		while (isTimerRunning) {
			txtTimer.text							=	FloatToTime(Time.time - SingletonMonoBehaviour<GameController>.Instance.lastGameTime);
			txtTimer.Commit();

			yield return new WaitForSeconds(1f);
		}
	}

	// Methods
	private void StarTrails(Vector3 sparkPosition) {
		// Spawns an unparented copy of objSpark and gives clip A or clip B equal odds; the
		// completion delegate destroys the copy when its clip finishes.
		tk2dAnimatedSprite		sparkSprite		=	(Instantiate(objSpark, sparkPosition, Quaternion.identity) as GameObject).GetComponent<tk2dAnimatedSprite>();

		if (Random.value < 0.5f) {
			sparkSprite.clipId	=	sparkAclipId;
		} else {
			sparkSprite.clipId	=	sparkBclipId;
		}

		sparkSprite.animationCompleteDelegate	=	OnTrailCompleted;
	}

	// Event Handlers
	private void OnFillChange(float percentage) {
		// P0 formats a 0 to 1 fraction as a whole percentage, so 0.456 shows as 46 with a
		// culture-dependent percent sign.
		txtFill.text		=	percentage.ToString("P0");
		txtFill.Commit();
	}

	private void OnNewMove(int newMove, int totalPairs) {
		txtMove.text		=	newMove.ToString() + "/" + totalPairs.ToString();
		txtMove.Commit();
	}

	private void OnConnectionChange(int connectedPairs, int totalPairs) {
		txtPipeDone.text	=	connectedPairs.ToString() + "/" + totalPairs.ToString();
		txtPipeDone.Commit();
	}

	private void OnLevelStarting() {
		tk2dSpriteCollectionData		bgCollection			=	imgBackground.collection;
		tk2dSpriteCollectionData		signCollection			=	imgSign.collection;
		int								gameLevel				=	0;

		txtStage.text				=	SingletonMonoBehaviour<GameController>.Instance.stage.ToString();
		txtStage.Commit();

		// Restores the playing controls that OnLevelEnding and OnPausePressed hide, and closes the
		// pause menu and veil.
		btnPause.active				=	true;
		btnReset.active				=	true;
		menuPause.SetActiveRecursively(false);
		imgVeil.active				=	false;

		gameLevel					=	SingletonMonoBehaviour<GameController>.Instance.level;
		// Levels 1 to 8 each pick a background and sign sprite by name; any other value leaves the
		// previous sprites in place.
		switch (gameLevel) {
			case 1:
				imgBackground.spriteId	=	bgCollection.GetSpriteIdByName("stagebg-china");
				imgSign.spriteId		=	signCollection.GetSpriteIdByName("sign-china");
				break;
			case 2:
				imgBackground.spriteId	=	bgCollection.GetSpriteIdByName("stagebg-japan");
				imgSign.spriteId		=	signCollection.GetSpriteIdByName("sign-japan");
				break;
			case 3:
				imgBackground.spriteId	=	bgCollection.GetSpriteIdByName("stagebg-usa");
				imgSign.spriteId		=	signCollection.GetSpriteIdByName("sign-usa");
				break;
			case 4:
				imgBackground.spriteId	=	bgCollection.GetSpriteIdByName("stagebg-uk");
				imgSign.spriteId		=	signCollection.GetSpriteIdByName("sign-uk");
				break;
			case 5:
				imgBackground.spriteId	=	bgCollection.GetSpriteIdByName("stagebg-italy");
				imgSign.spriteId		=	signCollection.GetSpriteIdByName("sign-italy");
				break;
			case 6:
				imgBackground.spriteId	=	bgCollection.GetSpriteIdByName("stagebg-indo");
				imgSign.spriteId		=	signCollection.GetSpriteIdByName("sign-indo");
				break;
			case 7:
				imgBackground.spriteId	=	bgCollection.GetSpriteIdByName("stagebg-india");
				imgSign.spriteId		=	signCollection.GetSpriteIdByName("sign-india");
				break;
			case 8:
				imgBackground.spriteId	=	bgCollection.GetSpriteIdByName("stagebg-brazil");
				imgSign.spriteId		=	signCollection.GetSpriteIdByName("sign-brazil");
				break;
		}

		// The timer starts only in duel mode and only when it is not already running, so starting
		// another level keeps the same clock going.
		if (SingletonMonoBehaviour<GameController>.Instance.gameMode == (int)GAMEMODE.DUEL && !isTimerRunning) {
			txtTimer.gameObject.active	=	true;
			isTimerRunning				=	true;
			StartCoroutine("StartTimer");
		}
	}

	private void OnLevelEnding() {
		imgVeil.active			=	true;
		btnPause.active			=	false;
		btnReset.active			=	false;
	}

	private void OnQuitPuzzle(int buttonId) {
		// Stopping the coroutine and clearing the flag lets the next duel-mode level start launch
		// a fresh timer.
		StopCoroutine("StartTimer");
		isTimerRunning			=	false;
	}

	private void OnPipeConnect(System.Collections.Generic.List<Vector2> sparkPositions, Color realColor) {
		tk2dAnimatedSprite		sparkSprite		=	null;

		foreach (Vector2 sparkPosition in sparkPositions) {
			// Creates one spark per position, tinted with the pipe colour and parented to the
			// stage data object; the coordinates are truncated to whole numbers and used as a
			// local position with z of -5.
			GameObject				sparkObject		=	Instantiate(spark) as GameObject;

			sparkSprite								=	sparkObject.GetComponent<tk2dAnimatedSprite>();
			sparkSprite.animationCompleteDelegate	=	OnSparkCompleted;
			sparkSprite.color						=	realColor;
				
			sparkObject.transform.parent			=	SingletonMonoBehaviour<GameController>.Instance.stageData.transform;
			sparkObject.transform.localPosition		=	new Vector3((int) sparkPosition.x, (int) sparkPosition.y, -5f);
		}
	}

	/// <summary>
	/// Called when a connection spark's clip finishes, so each spark removes itself.
	/// </summary>
	private void OnSparkCompleted(tk2dAnimatedSprite sprite, int clipId) {
		Destroy(sprite.gameObject);
	}

	private void OnPipeTouch(Color realColor) {
		// The first touch during a drag shows both halos; every touch then retints them, and
		// OnGridDragEnd hides them again.
		if (!halo1.gameObject.active || !halo2.gameObject.active) {
			halo1.gameObject.active		=	true;
			halo2.gameObject.active		=	true;
		}

		halo1.color						=	realColor;
		halo2.color						=	realColor;
	}

	private void OnPipeCreated(Vector3 position) {
		// Keeps only x and y of the given position and uses z -5, the same depth as the connection
		// sparks.
		StarTrails(new Vector3(position.x, position.y, -5));
	}

	// Animation
	private void OnTrailCompleted(tk2dAnimatedSprite sprite, int clipId) {
		Destroy(sprite.gameObject);
	}

	private void OnGridDragEnd() {
		halo1.gameObject.active				=	false;
		halo2.gameObject.active				=	false;
	}

	// Button Methods
	private void OnResetPressed() {
		// Asks for the restart first, then closes the pause menu.
		AudioController.Play("Button Press");
		EventsManager.RestartPuzzle(true);
		menuPause.SetActiveRecursively(false);
	}

	private void OnPausePressed() {
		// Hides the in-game buttons and the how-to-play group. Each opening redraws the sound and
		// music buttons from the saved settings so they show the current state.
		btnPause.active					=	false;
		btnReset.active					=	false;
		AudioController.Play("Button Press");
		EventsManager.PausePuzzle(true);
		menuPause.SetActiveRecursively(true);
		grpHowToPlay.SetActiveRecursively(false);

		RefreshSound(SingletonMonoBehaviour<SaveGameController>.Instance.Sound);
		RefreshMusic(SingletonMonoBehaviour<SaveGameController>.Instance.Music);
	}

	private void OnResumePressed() {
		btnPause.active					=	true;
		btnReset.active					=	true;
		// Options are saved on resume and on the main menu button, so toggles made in the pause
		// menu are stored.
		SingletonMonoBehaviour<SaveGameController>.Instance.SaveOptions();
		AudioController.Play("Button Press");
		EventsManager.PausePuzzle(false);
		menuPause.SetActiveRecursively(false);
	}

	private void OnMainMenuPressed() {
		SingletonMonoBehaviour<SaveGameController>.Instance.SaveOptions();
		AudioController.Play("Button Press");
		// This quit uses button id 1; OnQuitPuzzle here stops the timer whatever the id.
		EventsManager.QuitPuzzle(1);
	}

	private void OnSoundPressed() {
		// Flips the saved flag, then passes the new value to EventsManager.EnableSound.
		if (SingletonMonoBehaviour<SaveGameController>.Instance.Sound) {
			SingletonMonoBehaviour<SaveGameController>.Instance.Sound	=	false;
		} else {
			SingletonMonoBehaviour<SaveGameController>.Instance.Sound	=	true;
		}

		EventsManager.EnableSound(SingletonMonoBehaviour<SaveGameController>.Instance.Sound);
		AudioController.Play("Button Press");
	}

	private void OnMusicPressed() {
		// Same toggle pattern as sound, applied to the music flag and EnableMusic.
		if (SingletonMonoBehaviour<SaveGameController>.Instance.Music) {
			SingletonMonoBehaviour<SaveGameController>.Instance.Music	=	false;
		} else {
			SingletonMonoBehaviour<SaveGameController>.Instance.Music	=	true;
		}

		EventsManager.EnableMusic(SingletonMonoBehaviour<SaveGameController>.Instance.Music);
		AudioController.Play("Button Press");
	}

	private void OnOpenInstruction() {
		AudioController.Play("Button Press");
		grpHowToPlay.SetActiveRecursively(true);
	}

	private void OnCloseInstruction() {
		AudioController.Play("Button Press");
		grpHowToPlay.SetActiveRecursively(false);
	}

	private void Update() {
		// Escape opens the pause menu only in the PLAYING state, so pressing it again while
		// already paused does nothing here.
		if (Input.GetKeyDown(KeyCode.Escape) && SingletonMonoBehaviour<GameController>.Instance.gameState == (int)GAMESTATE.PLAYING) {
			OnPausePressed();
		}
	}
}
