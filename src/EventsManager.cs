/*
 * Acts as a static hub for game-wide notifications. Every handler type here has a matching static
 * event. Each raise method checks its event for subscribers and, if there are any, calls them
 * synchronously with the arguments unchanged. Publishers call the raise methods, and listeners add
 * and remove themselves on the events. Nothing is stored apart from the subscriber lists, so a
 * notification raised before anyone subscribes is lost. Because the events are static, they
 * outlive scenes and keep references to their subscribers until those remove themselves, as the
 * localization label does when it is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every member is static, so raising or subscribing needs no instance of this component in the
/// scene.
/// </summary>
public class EventsManager : MonoBehaviour {
	// POST NOTIFICATION TYPES
	public static class Event {
		/// <summary>
		/// These codes sit under the post-notification heading, but PostNotification accepts any
		/// int as its type and never checks it against them.
		/// </summary>
		public const int SOCIALPOST = 0;
		public const int TWITTERPOST = 1;
	}
	
	// DELEGATE EVENT FUNCTIONS
	public delegate void GridDragEndHandler();
	/// <summary>
	/// Positions reach listeners exactly as the caller passed them; the dispatcher applies no
	/// conversion or bounds check.
	/// </summary>
	public delegate void GridClickHandler(Vector2 position);
	public delegate void GridDragHandler(Vector2 position);
	/// <summary>
	/// The whole Localization object is passed, so listeners read the current language from it
	/// rather than receiving a language name.
	/// </summary>
	public delegate void LocalizeHandler(Localization language);
	public delegate void LevelStartHandler();
	public delegate void LevelEndHandler();
	public delegate void GetLocoHandler(int locoId);
	public delegate void RestartPuzzleHandler(bool fromMainMenu);
	public delegate void PausePuzzleHandler(bool status);
	public delegate void QuitPuzzleHandler(int buttonId);
	public delegate void ResetProfileHandler();
	public delegate void CutsceneStartHandler(int cutsceneType);
	public delegate void CutsceneEndHandler(int cutsceneType);
	public delegate void NextPuzzleHandler();
	/// <summary>
	/// Both counts arrive together in one call, in the order move count then pair count.
	/// </summary>
	public delegate void NewMoveHandler(int moveCount, int pairCount);
	public delegate void FillChangeHandler(float percentage);
	public delegate void ConnectionChangeHandler(int pipeCompleted, int pairCount);
	public delegate void PipeTouchHandler(Color pipeColor);
	/// <summary>
	/// The path list is handed to every listener by reference, so a listener that changes it
	/// changes what later listeners and the caller see.
	/// </summary>
	public delegate void PipeConnectHandler(List<Vector2> pathPositions, Color pipeColor);
	public delegate void PipeCreateHandler(Vector3 physicalPosition);
	public delegate void NotifyItemSaleHandler(int productEnum, bool isFree);
	
	public delegate void NotifyItemSaleFailHandler(string message);
	
	public delegate void TapjoyCheckPointsHandler(int points);
	public delegate void TapjoyPurchaseSuccessHandler();
	public delegate void TapjoyPointsEarnedHandler(int points);

	public delegate void EnableSoundHandler(bool status);
	public delegate void EnableMusicHandler(bool status);
	public delegate void MoreGamesHandler();
	public delegate void MenuButtonHandler(int index);
	public delegate void PostNotificationHandler(int type, bool status);
	public delegate void RewardsEndLevelHandler();
	public delegate void CountryDetectedHandler(string countryId);
	// EVENT HANDLERS
	public static event GridDragEndHandler onGridDragEnd;
	public static event GridClickHandler onGridClick;
	public static event GridDragHandler onGridDrag;
	public static event LocalizeHandler onLocalize;
	public static event LevelStartHandler onLevelStart;
	public static event LevelEndHandler onLevelEnd;
	public static event GetLocoHandler onGetLoco;
	public static event RestartPuzzleHandler onRestartPuzzle;
	public static event PausePuzzleHandler onPausePuzzle;
	public static event QuitPuzzleHandler onQuitPuzzle;
	public static event ResetProfileHandler onResetProfile;
	public static event CutsceneStartHandler onCutsceneStart;
	public static event CutsceneEndHandler onCutsceneEnd;
	public static event NextPuzzleHandler onNextPuzzle;
	public static event NewMoveHandler onNewMove;
	public static event FillChangeHandler onFillChange;
	public static event ConnectionChangeHandler onConnectionChange;
	public static event PipeTouchHandler onPipeTouch;
	public static event PipeConnectHandler onPipeConnect;
	public static event PipeCreateHandler onPipeCreated;
	
	public static event NotifyItemSaleHandler onNotifyItemSale;
	public static event NotifyItemSaleFailHandler onNotifyItemSaleFail;
	
	public static event TapjoyCheckPointsHandler onTapjoyCheckPoints;
	public static event TapjoyPurchaseSuccessHandler onTapjoyPurchaseSuccess;
	public static event TapjoyPointsEarnedHandler onTapjoyPointsEarned;
	public static event EnableSoundHandler onEnableSound;
	public static event EnableMusicHandler onEnableMusic;
	public static event MoreGamesHandler onMoreGames;
	public static event MenuButtonHandler onMenuButton;
	public static event PostNotificationHandler onPostNotification;
	
	public static event RewardsEndLevelHandler onRewardsEndLevel;
	
	/// <summary>
	/// Unlike the others, this event name ends in Handler; CountryDetected is the method that
	/// raises it.
	/// </summary>
	public static event CountryDetectedHandler onCountryDetectedHandler;
	// CLASS ACTIONS
	public static void CountryDetected(string countryId){
		if(onCountryDetectedHandler != null){
			onCountryDetectedHandler(countryId);
		}
	}

	public static void RewardsEndLevel(){
		if (onRewardsEndLevel != null) {
			onRewardsEndLevel();
		}
	}
	
	// DEFAULT ACTIONS
	public static void GridDragEnd() {
		if (onGridDragEnd != null) {
			onGridDragEnd();
		}
	}
	
	public static void GridClick(Vector2 position) {
		if (onGridClick != null) {
			onGridClick(position);
		}
	}
	
	public static void GridDrag(Vector2 position) {
		if (onGridDrag != null) {
			onGridDrag(position);
		}
	}
	
	/// <summary>
	/// The label component compares the passed instance's current language with the last one it
	/// applied, and skips the work when they match.
	/// </summary>
	public static void Localize(Localization language) {
		if (onLocalize != null) {
			onLocalize(language);
		}
	}
	
	/// <summary>
	/// The method name differs from the event name (onLevelStart), so trace listeners by the event
	/// name.
	/// </summary>
	public static void LevelStarting() {
		if (onLevelStart != null) {
			onLevelStart();
		}
	}
	
	/// <summary>
	/// Raises onLevelEnd; again the method and event names differ.
	/// </summary>
	public static void LevelEnding() {
		if (onLevelEnd != null) {
			onLevelEnd();
		}
	}
	
	public static void GetLoco(int locoId) {
		if (onGetLoco != null) {
			onGetLoco(locoId);
		}
	}
	
	/// <summary>
	/// The flag is forwarded untouched; each listener decides what a restart from the main menu
	/// means.
	/// </summary>
	public static void RestartPuzzle(bool fromMainMenu) {
		if (onRestartPuzzle != null) {
			onRestartPuzzle(fromMainMenu);
		}
	}
	
	public static void PausePuzzle(bool status) {
		if (onPausePuzzle != null) {
			onPausePuzzle(status);
		}
	}
	
	public static void QuitPuzzle(int buttonId) {
		if (onQuitPuzzle != null) {
			onQuitPuzzle(buttonId);
		}
	}
	
	public static void ResetProfile() {
		if (onResetProfile != null) {
			onResetProfile();
		}
	}
	
	public static void CutsceneStart(int cutsceneType) {
		if (onCutsceneStart != null) {
			onCutsceneStart(cutsceneType);
		}
	}
	
	public static void CutsceneEnd(int cutsceneType) {
		if (onCutsceneEnd != null) {
			onCutsceneEnd(cutsceneType);
		}
	}
	
	public static void NextPuzzle() {
		if (onNextPuzzle != null) {
			onNextPuzzle();
		}
	}
	
	public static void NewMove(int moveCount, int pairCount) {
		if (onNewMove != null) {
			onNewMove(moveCount, pairCount);
		}
	}
	
	public static void FillChange(float percentage) {
		if (onFillChange != null) {
			onFillChange(percentage);
		}
	}
	
	public static void ConnectionChange(int pipeCompleted, int pairCount) {
		if (onConnectionChange != null) {
			onConnectionChange(pipeCompleted, pairCount);
		}
	}
	
	public static void PipeTouch(Color pipeColor) {
		if (onPipeTouch != null) {
			onPipeTouch(pipeColor);
		}
	}
	
	/// <summary>
	/// A null list or an empty path is forwarded as is; nothing here validates it.
	/// </summary>
	public static void PipeConnect(List<Vector2> pathPositions, Color pipeColor) {
		if (onPipeConnect != null) {
			onPipeConnect(pathPositions, pipeColor);
		}
	}
	
	/// <summary>
	/// Raises onPipeCreated, whose name differs from this method's.
	/// </summary>
	public static void PipeCreate(Vector3 physicalPosition) {
		if (onPipeCreated != null) {
			onPipeCreated(physicalPosition);
		}
	}
	
	public static void NotifyItemSale(int productEnum, bool isFree){
		if(onNotifyItemSale != null){
			onNotifyItemSale(productEnum, isFree);
		}
	}
	
	/// <summary>
	/// The failure text goes to listeners unchanged, with no product number attached.
	/// </summary>
	public static void NotifyItemSaleFail(string message){
		if(onNotifyItemSaleFail != null){
			onNotifyItemSaleFail(message);
		}
	}
	
	public static void TapjoyCheckPoints(int currentPoints){
		if(onTapjoyCheckPoints != null){
			onTapjoyCheckPoints(currentPoints);
		}
	}
	
	/// <summary>
	/// Raises onTapjoyPurchaseSuccess and carries no point count, unlike the two neighbouring point
	/// methods.
	/// </summary>
	public static void TapjoySpentPoints(){
		if(onTapjoyPurchaseSuccess != null){
			onTapjoyPurchaseSuccess();
		}
	}
	
	public static void TapjoyEarnPoints(int pointsEarned){
		if(onTapjoyPointsEarned != null){
			onTapjoyPointsEarned(pointsEarned);
		}
	}
	
	public static void EnableSound(bool status) {
		if (onEnableSound != null) {
			onEnableSound(status);
		}
	}
	
	public static void EnableMusic(bool status) {
		if (onEnableMusic != null) {
			onEnableMusic(status);
		}
	}
	
	public static void MoreGames() {
		if (onMoreGames != null) {
			onMoreGames();
		}
	}
	
	/// <summary>
	/// Raises onMenuButton with the index unchanged.
	/// </summary>
	public static void MenuClicked(int index) {
		if (onMenuButton != null) {
			onMenuButton(index);
		}
	}

	/// <summary>
	/// The type is not checked against the Event constants before it is forwarded.
	/// </summary>
	public static void PostNotification(int type, bool status) {
		if (onPostNotification != null) {
			onPostNotification(type, status);
		}
	}
}
