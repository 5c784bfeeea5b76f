// The host's screen builders: the objects each screen's script wires or looks up, with blank placeholder art (a sprite is its name).
using System.Reflection;
using UnityEngine;

public static class Screens
{
	/// <summary>
	/// The middle of the 768 by 1024 screen that Program.Boot sets; objects land here when no
	/// position is given, and Show lists only objects whose position lies inside 0..768 across and
	/// 0..1024 up.
	/// </summary>
	const float MidX = 384f, MidY = 512f;

	/// <summary>
	/// Program.Boot calls this before its first LoadLevel, so each key here is a name that
	/// LoadLevel and the typed load command accept; the key, not the builder's name, is what
	/// counts, as with Test2 and PostScore.
	/// </summary>
	public static void Register()
	{
		Engine.Scenes["MainMenu"] = MainMenu;
		Engine.Scenes["Naming"] = Naming;
		Engine.Scenes["Cutscenes"] = Cutscenes;
		Engine.Scenes["CampaignSelector"] = CampaignSelector;
		Engine.Scenes["FreePlaySelector"] = FreePlaySelector;
		Engine.Scenes["RandomSelector"] = RandomSelector;
		Engine.Scenes["SecretSelector"] = SecretSelector;
		Engine.Scenes["DuelSelector"] = DuelSelector;
		Engine.Scenes["Game"] = Game;
		Engine.Scenes["Shop"] = Shop;
		Engine.Scenes["Settings"] = Settings;
		Engine.Scenes["Credits"] = Credits;
		Engine.Scenes["Garage"] = Garage;
		Engine.Scenes["Test2"] = WebServiceDemo;
		Engine.Scenes["PostScore"] = PostScoreScreen;
	}

	/// <summary>The kept object holding the managers every screen finds.</summary>
	public static GameObject Managers()
	{
		// Boot calls this while Engine.Building is true and calls Engine.AwakeBuilt only after it
		// returns, so every manager below is added before that call runs.
		GameObject managers = new GameObject("Managers");
		managers.tag = "RewardManager";
		// As the scene gives it: the language file and one placeholder font, in the same order.
		Localization localization = managers.AddComponent<Localization>();
		// startingLanguage is read from the component just added, so the one language loaded is
		// whatever that field holds by default.
		localization.languages = new[] { (TextAsset)Resources.Load(localization.startingLanguage, typeof(TextAsset)) };
		localization.fontSets = new[] { new tk2dFontData() };
		managers.AddComponent<SaveGameController>();
		managers.AddComponent<GameController>();
		managers.AddComponent<InAppManager>();
		managers.AddComponent<SocialController>();
		managers.AddComponent<TapjoyManager>();
		managers.AddComponent<CloudDBManager>();
		managers.AddComponent<AudioSetup>();
		managers.AddComponent<RewardsManager>();
		return managers;
	}

	// ---------- helpers ----------

	public static GameObject Obj(string name, GameObject parent, float x = MidX, float y = MidY)
	{
		// The parent is set before localPosition, so x and y are relative to the parent; with no
		// parent they are the position Show checks. A child left at the defaults under a root at
		// 0,0 ends up at 384,512, the screen's middle.
		GameObject o = new GameObject(name);
		if (parent != null) o.transform.parent = parent.transform;
		o.transform.localPosition = new Vector3(x, y, 0);
		return o;
	}

	public static tk2dSprite Sprite(string name, GameObject parent, float x = MidX, float y = MidY, string sprite = null)
	{
		tk2dSprite s = Obj(name, parent, x, y).AddComponent<tk2dSprite>();
		// With no sprite name given, the object's own name is looked up; Button asks for "button"
		// whatever the object is called.
		s.spriteId = s.GetSpriteIdByName(sprite ?? name);
		return s;
	}

	/// <summary>A label; with a key, a LanguageLoader (or a LanguageCustomizer, which also makes "\n" line breaks, when customize is set) fills it from the language file.</summary>
	public static tk2dTextMesh Text(string name, GameObject parent, string key = null, float x = MidX, float y = MidY, bool customize = false)
	{
		// A label built without a key keeps whatever text its caller sets; Show leaves out labels
		// whose committed text is empty.
		tk2dTextMesh t = Obj(name, parent, x, y).AddComponent<tk2dTextMesh>();
		if (key != null)
		{
			if (customize) t.gameObject.AddComponent<LanguageCustomizer>().key = key;
			else t.gameObject.AddComponent<LanguageLoader>().key = key;
		}
		return t;
	}

	/// <summary>Makes a tap on this object send message (with its parameter) to target.</summary>
	public static GameObject Tap(GameObject o, GameObject target, string message, string parameter = null)
	{
		// Program.Press finds this button by messageName and, when a parameter is typed, by
		// parameter too. The object is returned so a caller can chain a position onto it.
		tk2dButton b = o.AddComponent<tk2dButton>();
		b.targetObject = target;
		b.messageName = message;
		b.parameter = parameter;
		return o;
	}

	public static GameObject Button(string message, GameObject parent, GameObject target, string parameter = null, float x = MidX, float y = MidY)
	{
		// The object is named btn plus the message without its first two letters, plus the
		// parameter: OnCampaign gives btnCampaign, and OnLevelBack gives btnLevelBack. A message
		// shorter than two characters would throw in Substring.
		return Tap(Sprite("btn" + message.Substring(2) + parameter, parent, x, y, "button").gameObject, target, message, parameter);
	}

	/// <summary>
	/// The screen's root object with its script; every public GameObject, tk2dSprite and tk2dTextMesh
	/// field left empty gets a child named after it.
	/// </summary>
	public static T Script<T>(string name = null, float x = 0, float y = 0) where T : MonoBehaviour
	{
		// The root has no parent, so x and y are its screen position; the children made below sit
		// at MidX,MidY relative to it.
		GameObject root = Obj(name ?? typeof(T).Name, null, x, y);
		T script = root.AddComponent<T>();
		// Only public instance fields are visited; arrays and other field types are left for each
		// builder to fill.
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			// A field the script already set keeps its value, so only empty ones get a child.
			if (f.GetValue(script) != null) continue;
			// Every generated GameObject field carries a tk2dSprite named after the field;
			// builders that need a plain holder remove it again, as Cutscenes and RandomSelector
			// do.
			if (f.FieldType == typeof(GameObject)) f.SetValue(script, Sprite(f.Name, root).gameObject);
			else if (f.FieldType == typeof(tk2dSprite)) f.SetValue(script, Sprite(f.Name, root));
			else if (f.FieldType == typeof(tk2dTextMesh)) f.SetValue(script, Text(f.Name, root));
		}
		return script;
	}

	/// <summary>Moves objects under a new parent (e.g. a notification's buttons under it).</summary>
	public static void Under(GameObject parent, params Component[] children)
	{
		// Only the parent changes here; callers set the moved objects' localPosition afterwards
		// where it matters.
		foreach (Component c in children) c.transform.parent = parent.transform;
	}

	public static void Under(GameObject parent, params GameObject[] children)
	{
		foreach (GameObject c in children) c.transform.parent = parent.transform;
	}

	static void Notification(GameObject target, GameObject panel, GameObject ok, GameObject cancel, tk2dTextMesh text, string okMessage = "OnOKNotification", string cancelMessage = "OnCancelNotification")
	{
		// The buttons and text become children of the panel, so Program's parent checks treat them
		// as hidden whenever the panel is inactive; the default messages are the ones Settings
		// replaces with OnOK and OnCancel.
		Under(panel, ok, cancel, text.gameObject);
		Tap(ok, target, okMessage);
		Tap(cancel, target, cancelMessage);
	}

	/// <summary>A stage button with its number and three stars.</summary>
	static tk2dSprite StageButton(GameObject parent, GameObject target, int number, float x, float y)
	{
		tk2dSprite b = Sprite("stage" + number, parent, x, y, "stage-button");
		// The tap parameter is the stage number as text, so press OnStageSelect 3 reaches the
		// third button.
		Tap(b.gameObject, target, "OnStageSelect", number.ToString());
		Text("TextMesh", b.gameObject, null, 0, 0).text = number.ToString();
		// Stars sit at x -10, 0 and 10 (s * 10 - 20 for s from 1 to 3), 20 below the button's
		// centre.
		for (int s = 1; s <= 3; s++) Sprite("star" + s, b.gameObject, s * 10 - 20, -20, "star");
		return b;
	}

	static Camera MainCamera()
	{
		// Every screen builder starts with this, a camera at the screen's middle.
		return Obj("Main Camera", null, MidX, MidY).AddComponent<Camera>();
	}

	/// <summary>The Back and Next arrows of one of a picker's values (OnLevelBack, OnLevelNext...).</summary>
	static void Arrows(GameObject root, string value, float y)
	{
		// Back at x 150 and Next at 618 lie 234 either side of MidX; both buttons send to the root
		// itself.
		Button("On" + value + "Back", root, root, null, 150, y);
		Button("On" + value + "Next", root, root, null, 618, y);
	}

	/// <summary>
	/// A chapter picker: levelSelect holds the chapter strip (a 768-wide page a chapter, each button
	/// sending OnLevelSelect with its number) and, below the screen, the stage panel that it slides
	/// up 1024 to show; returns the panel. Chapter N sits in page N, or in the page that slots gives it.
	/// </summary>
	static GameObject ChapterPicker(GameObject root, GameObject levelSelect, GameObject levelButtons, tk2dSprite[] chapters, string sprite, tk2dSprite[] stages, int[] slots = null)
	{
		// levelSelect is a generated child at MidX,MidY; moving it to zero makes the positions
		// below screen positions.
		levelSelect.transform.localPosition = Vector3.zero;
		levelButtons.transform.parent = levelSelect.transform;
		levelButtons.transform.localPosition = Vector3.zero;
		for (int i = 0; i < chapters.Length; i++)
		{
			// A chapter's x is (page - 1) * 768 + MidX. Without slots, chapter 3 sits at 1920;
			// with SecretSelector's slots, chapter 6 (i 5) takes page 2 and sits at 1152. While
			// the strip is at zero, only page 1 falls inside the width Show checks.
			chapters[i] = Sprite("chapter" + (i + 1), levelButtons, ((slots == null ? i + 1 : slots[i]) - 1) * 768f + MidX, 600, sprite + (i + 1));
			// The parameter is the chapter number, not its page.
			Tap(chapters[i].gameObject, root, "OnLevelSelect", (i + 1).ToString());
		}
		Button("OnPrevLevel", levelSelect, root, null, 60, 600);
		Button("OnNextLevel", levelSelect, root, null, 708, 600);
		Button("OnBackToMainMenu", levelSelect, root, null, 60, 60);
		GameObject panel = Obj("stagePanel", levelSelect, 0, -1024f);
		// Stages form four columns at x 134, 300, 466 and 632, in rows 150 apart from y 820 down;
		// stage 10 (i 9) is column 1, row 2, at 300,520. The panel is at -1024, so none of them
		// show until it moves.
		for (int i = 0; i < stages.Length; i++) stages[i] = StageButton(panel, root, i + 1, 134 + (i % 4) * 166, 820 - (i / 4) * 150);
		Button("OnBackToChapter", panel, root, null, 60, 60);
		return panel;
	}

	// ---------- screens ----------

	static void MainMenu()
	{
		MainCamera();
		MainMenuController c = Script<MainMenuController>();
		GameObject root = c.gameObject;
		Text("lblTitle", root, "MenuTitle", MidX, 900).gameObject.AddComponent<ZoomLoop>();
		Sprite("gear", root, 100, 100).gameObject.AddComponent<RotateGear>().speed = 45f;
		// A four-frame smoke sheet: SpriteSheet needs a renderer and steps its texture offset.
		GameObject smoke = Obj("smoke", root, 600, 800);
		smoke.AddComponent<Renderer>();
		smoke.AddComponent<SpriteSheet>().UvTieX = 4;
		Button("OnCampaign", root, root, null, MidX, 700);
		Button("OnFreePlay", root, root, null, MidX, 620);
		Button("OnRandom", root, root, null, MidX, 540);
		Button("OnSecretStages", root, root, null, MidX, 460);
		// btnDuel, btnShop and btnSettings are children Script made at the middle; Tap returns the
		// object so each is moved into place here.
		Tap(c.btnDuel, root, "OnDuel").transform.localPosition = new Vector3(MidX, 380, 0);
		Tap(c.btnShop, root, "OnShop").transform.localPosition = new Vector3(MidX, 300, 0);
		Tap(c.btnSettings, root, "OnOptions").transform.localPosition = new Vector3(100, 40, 0);
		Button("OnCredits", root, root, null, 250, 40);
		Button("OnGarage", root, root, null, 500, 40);
		Button("OnMoreGames", root, root, null, 650, 40);
		// The splash covers the menu until tapped; it slides up to y 1024.
		c.splashScreen.transform.localPosition = Vector3.zero;
		Tap(Sprite("splash", c.splashScreen).gameObject, root, "OnSplashTap");
		Text("lblTapToStart", c.splashScreen, "MenuTapToStart", MidX, 200).gameObject.AddComponent<FadeLoop>();
		Sprite("arrow", c.splashScreen, MidX, 120).gameObject.AddComponent<Boing>();
		Notification(root, c.objNotification, c.btnOKNotification, c.btnCancelNotification, c.txtNotification);
	}

	static void Naming()
	{
		MainCamera();
		NamingController c = Script<NamingController>();
		// Script fills only GameObject, sprite and label fields, so the GUI style and fonts are
		// given new empty objects here.
		c.textFieldStyle = new GUIStyle();
		c.largeFont = new Font();
		c.mediumFont = new Font();
		c.smallFont = new Font();
		Tap(c.btnEnterName.gameObject, c.gameObject, "OnEnterName");
		Text("lblEnterName", c.gameObject, "NamingTitle", MidX, 900);
	}

	static void Cutscenes()
	{
		MainCamera();
		CutscenesController c = Script<CutscenesController>();
		GameObject root = c.gameObject;
		// The groups are plain holders: PlayCutscene takes the first sprite and label under grpCutscene.
		foreach (GameObject group in new[] { c.grpIntro, c.grpCutscene, c.grpOutro }) UnityEngine.Object.DestroyImmediate(group.GetComponent<tk2dSprite>());
		c.introSequences = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			// Each intro display is shown on its own (grpIntro is switched off and never back on).
			GameObject sequence = Obj("intro" + (i + 1), null, 0, 0);
			Sprite("imgIntro" + (i + 1), sequence, MidX, 600, "intro-" + (i + 1));
			// Only the first intro label gets a language key; the second has none, so it stays
			// empty, and Show leaves it out, until something sets its text.
			tk2dTextMesh text = Text("lblIntro" + (i + 1), sequence, i == 0 ? "Intro1-1" : null, MidX, 200, true);
			if (i == 0) text.gameObject.AddComponent<FadeIn>().time = 1f;
			else
			{
				// The second display's text slides in from the right over three seconds.
				MoveText move = text.gameObject.AddComponent<MoveText>();
				move.time = 3f;
				move.relativeX = -300f;
				// It starts 300 right of its place, at x 684, which relativeX -300 offsets over
				// the three-second move.
				text.transform.localPosition = new Vector3(MidX + 300f, 200, 0);
			}
			c.introSequences[i] = sequence;
			// Each display starts inactive, so neither shows until the script turns it on.
			sequence.active = false;
		}
		// The groups are reset to zero because Script placed them at MidX,MidY, which would add
		// 384,512 to their children: imgCutscene at 384,600 would land at 768,1112, off the screen
		// Show checks.
		c.grpIntro.transform.localPosition = Vector3.zero;
		c.grpCutscene.transform.localPosition = Vector3.zero;
		c.grpOutro.transform.localPosition = Vector3.zero;
		Sprite("imgCutscene", c.grpCutscene, MidX, 600, "cutscene-1");
		Text("lblCutscene", c.grpCutscene, null, MidX, 200).gameObject.AddComponent<FadeIn>().time = 1f;
		Sprite("imgOutro", c.grpOutro, MidX, 600, "outro");
		Text("lblOutro", c.grpOutro, "Outro", MidX, 200, true).gameObject.AddComponent<FadeIn>().time = 1f;
		Tap(c.btnSkip, root, "OnSkip").transform.localPosition = new Vector3(650, 60, 0);
		Button("OnNextSequence", root, root, null, MidX, 60);
	}

	static void CampaignSelector()
	{
		MainCamera();
		CampaignSelector c = Script<CampaignSelector>();
		GameObject root = c.gameObject;
		// ChapterPicker fills these arrays in place, so their lengths set how many chapters (8)
		// and stage buttons (20) are built.
		c.btnLevels = new tk2dSprite[8];
		c.btnStages = new tk2dSprite[20];
		GameObject stages = ChapterPicker(root, c.objLevelSelect, c.objLevelButtons, c.btnLevels, "stage-select-", c.btnStages);
		c.imgFlags = new GameObject[8];
		// All eight flags share one spot at MidX,900 under the chapter strip's holder.
		for (int i = 0; i < 8; i++) c.imgFlags[i] = Sprite("flag" + (i + 1), c.objLevelSelect, MidX, 900, "flag-" + (i + 1)).gameObject;
		// These go under the stage panel, so their positions are relative to it: lblTrainParts at
		// 960 sits at -64 on screen until the panel rises by 1024.
		Under(stages, c.btnStory, c.btnLeftStages, c.btnRightStages, c.lblTrainParts.gameObject);
		Tap(c.btnStory, root, "OnStory").transform.localPosition = new Vector3(MidX, 60, 0);
		// Both side buttons send the same OnNextStage message.
		Tap(c.btnLeftStages, root, "OnNextStage").transform.localPosition = new Vector3(40, 480, 0);
		Tap(c.btnRightStages, root, "OnNextStage").transform.localPosition = new Vector3(728, 480, 0);
		c.lblTrainParts.transform.localPosition = new Vector3(MidX, 960, 0);
		Notification(root, c.objNotification, c.btnOKNotification, c.btnCancelNotification, c.txtNotification);
	}

	static void FreePlaySelector()
	{
		MainCamera();
		FreePlaySelector c = Script<FreePlaySelector>();
		GameObject root = c.gameObject;
		Text("lblLevel", root, "FreePlayLevel", MidX, 760);
		Text("lblStage", root, "FreePlayStage", MidX, 560);
		// Each label is 60 above its arrows: Level at 760 with arrows at 700, and Stage at 560
		// with arrows at 500.
		Arrows(root, "Level", 700);
		Arrows(root, "Stage", 500);
		Tap(c.btnGo, root, "OnGo");
		Button("OnBack", root, root, null, 60, 60);
	}

	static void RandomSelector()
	{
		MainCamera();
		RandomSelector c = Script<RandomSelector>();
		GameObject root = c.gameObject;
		// Removing the generated sprite leaves txtNotice as a holder whose only visible content is
		// the label below, placed at its origin.
		UnityEngine.Object.Destroy(c.txtNotice.GetComponent<tk2dSprite>());
		Text("lblNotice", c.txtNotice, "RandomTooManyPairs", 0, 0);
		Text("lblHorizontal", root, "RandomWidth", MidX, 800);
		Text("lblVertical", root, "RandomHeight", MidX, 650);
		Text("lblPairs", root, "RandomPairs", MidX, 500);
		Arrows(root, "Horizontal", 760);
		Arrows(root, "Vertical", 610);
		Arrows(root, "Pair", 460);
		Tap(c.btnGenerate, root, "OnGeneratePuzzle");
		Button("OnBack", root, root, null, 60, 60);
	}

	static void SecretSelector()
	{
		MainCamera();
		SecretSelector c = Script<SecretSelector>();
		GameObject root = c.gameObject;
		c.btnLevels = new tk2dSprite[7];
		c.btnStages = new tk2dSprite[20];
		// The carousel's pages as SecretSelector's MapLevelToChapterPosition gives them: chapter 6 second.
		GameObject stages = ChapterPicker(root, c.objLevelSelect, c.objLevelButtons, c.btnLevels, "secret-", c.btnStages, new[] { 1, 3, 4, 5, 6, 2, 7 });
		// The children RefreshChapterIcons shows on an open chapter.
		for (int i = 0; i < 7; i++) Sprite("title" + (i + 1), c.btnLevels[i].gameObject, 0, -120, "secret-title-" + (i + 1));
		Button("OnFreeGames", c.objLevelSelect, root, null, 708, 60);
		// lblStarsCollected goes under the stage panel, so at 960 it stays off screen until the
		// panel rises.
		Under(stages, c.lblStarsCollected);
		c.lblStarsCollected.transform.localPosition = new Vector3(MidX, 960, 0);
		Notification(root, c.objNotification, c.btnOKNotification, c.btnCancelNotification, c.txtNotification);
	}

	static void DuelSelector()
	{
		MainCamera();
		DuelSelector c = Script<DuelSelector>();
		GameObject root = c.gameObject;
		Text("lblDifficulty", root, "DuelSize", MidX, 760);
		Arrows(root, "Difficulty", 600);
		Button("OnDuelGo", root, root, null, MidX, 300);
		Button("OnBack", root, root, null, 60, 60);
	}

	static void Game()
	{
		MainCamera();
		// The board, with the rail prefabs kept under an inactive holder.
		StageController stage = Script<StageController>("Stage", MidX, 560);
		stage.gameObject.tag = "StageController";
		stage.gameObject.AddComponent<MapGenerator>();
		// An inactive holder: Program's Shown checks every parent, so nothing under it is listed,
		// pressed or found as a board cell.
		GameObject prefabs = Obj("prefabs", null, 0, 0);
		prefabs.active = false;
		// Every public GameObject field of StageController was filled by Script with a sprite
		// child, and each one is moved under the inactive holder.
		foreach (FieldInfo f in typeof(StageController).GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.FieldType != typeof(GameObject)) continue;
			GameObject prefab = (GameObject)f.GetValue(stage);
			prefab.transform.parent = prefabs.transform;
			// Only boxGrid gets a Grid; Program.Finger looks cells up by gridIndex among shown
			// objects only, so this prefab copy is never matched.
			if (f.Name == "boxGrid") prefab.AddComponent<Grid>();
		}

		// The HUD root stays at 0,0, so the positions set below are screen positions.
		HUDController hud = Script<HUDController>("HUD");
		GameObject root = hud.gameObject;
		hud.txtFill.transform.localPosition = new Vector3(150, 980, 0);
		hud.txtMove.transform.localPosition = new Vector3(MidX, 980, 0);
		hud.txtPipeDone.transform.localPosition = new Vector3(618, 980, 0);
		hud.txtStage.transform.localPosition = new Vector3(MidX, 920, 0);
		hud.txtTimer.transform.localPosition = new Vector3(650, 920, 0);
		// The background gets z 10, the only z other than 0 in these builders.
		hud.imgBackground.transform.localPosition = new Vector3(MidX, MidY, 10);
		Tap(hud.btnPause, root, "OnPausePressed").transform.localPosition = new Vector3(60, 60, 0);
		Tap(hud.btnReset, root, "OnResetPressed").transform.localPosition = new Vector3(708, 60, 0);
		// The sound and music buttons move under the pause menu; each gets an empty label child,
		// and their taps go to the HUD root.
		Under(hud.menuPause, hud.btnSound, hud.btnMusic);
		Text("TextMesh", hud.btnSound.gameObject, null, 0, 0);
		Text("TextMesh", hud.btnMusic.gameObject, null, 0, 0);
		Tap(hud.btnSound.gameObject, root, "OnSoundPressed");
		Tap(hud.btnMusic.gameObject, root, "OnMusicPressed");
		// The pause menu and the instructions sit at the middle of the screen; their children are placed from there.
		Button("OnResumePressed", hud.menuPause, root, null, 0, 200);
		Button("OnMainMenuPressed", hud.menuPause, root, null, 0, 100);
		Button("OnOpenInstruction", hud.menuPause, root, null, 0, -100);
		Button("OnCloseInstruction", hud.grpHowToPlay, root, null, 0, -300);
		Text("lblHowToPlay", hud.grpHowToPlay, "HowToPlay", 0, 100, true);
		// The instructions start hidden, so Program's parent checks also hide their close button
		// and text.
		hud.grpHowToPlay.active = false;
		hud.objSpark.AddComponent<tk2dAnimatedSprite>();
		hud.spark.AddComponent<tk2dAnimatedSprite>();
		// The sparks get animated sprites and join the inactive prefab holder, so they never show
		// on their own.
		Under(prefabs, hud.objSpark, hud.spark);

		// The score panel waits above the screen and slides down when a level ends.
		ScoreScreenController score = Script<ScoreScreenController>("ScoreScreen", 0, 1024);
		GameObject panel = score.gameObject;
		Text("lblMoves", panel, "ScoreMoves", 200, 800);
		Text("lblFill", panel, "ScoreFill", 200, 740);
		// These buttons send to the score panel itself, not to the HUD root.
		Tap(Sprite("btnNext", panel, 600, 100, "button").gameObject, panel, "OnBtnNext");
		Tap(Sprite("btnReplay", panel, MidX, 100, "button").gameObject, panel, "OnBtnReplay");
		Tap(Sprite("btnMainMenu", panel, 160, 100, "button").gameObject, panel, "OnBtnMainMenu");
		Tap(Sprite("btnShop", panel, 160, 200, "button").gameObject, panel, "OnShop");
		Tap(score.btnMoreGames, panel, "OnBtnMoreGames");
		Tap(Sprite("btnCloseLoco", score.grpNewLoco, 0, -200, "button").gameObject, panel, "OnCloseLoco");
		Under(score.grpNewLoco, score.imgLocomotive, score.lblUnlockChapter.transform);
		// The new-locomotive group, with its close button, image and label, starts hidden.
		score.grpNewLoco.active = false;
	}

	static void Shop()
	{
		MainCamera();
		ShopController c = Script<ShopController>();
		GameObject root = c.gameObject;
		string[] descriptions = { "InAppDescExtras", "InAppDescAll", "InAppDescChina", "InAppDescJapan", "InAppDescUSA", "InAppDescUK", "InAppDescItaly", "InAppDescIndonesia", "InAppDescIndia", "InAppDescBrazil", "InAppDescGenerator", "InAppDescAdUnlock" };
		c.itemButtons = new GameObject[descriptions.Length];
		for (int i = 0; i < descriptions.Length; i++)
		{
			// Product numbers run from -1 to 10: the first item is -1, so its object is item-1 and
			// its sprite shop-item--1, and the second is item0.
			int product = i - 1;
			tk2dSprite button = Sprite("item" + product, root, MidX, 900 - i * 60, "shop-item-" + product);
			InAppItem item = button.gameObject.AddComponent<InAppItem>();
			item.refProductEnum = product;
			item.refNotifyDesc = descriptions[i];
			item.targetMessage = root;
			// Prices rise by 100 per row: the first item costs 500 points and the twelfth 1600.
			item.priceInPoints = 500 + 100 * i;
			item.priceText = Text("price", button.gameObject, null, 200, 0);
			Sprite("check", button.gameObject, -300, 0);
			c.itemButtons[i] = button.gameObject;
		}
		// These four buttons are OtherItems, not tk2dButtons, so Program.Press reaches them
		// through its second search, by methodName; all four share the spot MidX,150.
		foreach (string method in new[] { "OnRestore", "OnMoreGames", "OnCuteKill", "OnBack" })
		{
			OtherItem other = Sprite("btn" + method.Substring(2), root, MidX, 150, "button").gameObject.AddComponent<OtherItem>();
			other.methodName = method;
			other.targetMessage = root;
		}
		Notification(root, c.objNotification, c.btnOKNotification, c.btnCancelNotification, c.txtNotification);
		// The Tapjoy button sits in the notification with the OK and Cancel buttons and sends
		// OnTapjoy to the shop root.
		Under(c.objNotification, c.btnTapjoy);
		Tap(c.btnTapjoy, root, "OnTapjoy");
	}

	static void Settings()
	{
		MainCamera();
		OptionsController c = Script<OptionsController>();
		GameObject root = c.gameObject;
		Text("lblTitle", root, "SettingsTitle", MidX, 950, true);
		Text("TextMesh", c.btnSound.gameObject, null, 0, 0);
		Text("TextMesh", c.btnMusic.gameObject, null, 0, 0);
		c.btnSound.transform.localPosition = new Vector3(MidX, 760, 0);
		c.btnMusic.transform.localPosition = new Vector3(MidX, 640, 0);
		c.btnResetProfile.transform.localPosition = new Vector3(MidX, 520, 0);
		Tap(c.btnSound.gameObject, root, "OnSoundPressed");
		Tap(c.btnMusic.gameObject, root, "OnMusicPressed");
		Tap(c.btnResetProfile.gameObject, root, "OnResetProfile");
		Text("lblReset", c.btnResetProfile.gameObject, "SettingsReset", 0, 0, true);
		Button("OnRestorePressed", root, root, null, MidX, 400);
		Button("OnMainMenu", root, root, null, 60, 60);
		// This screen's dialog uses btnOK and btnCancel and the messages OnOK and OnCancel instead
		// of the defaults.
		Notification(root, c.objNotification, c.btnOK, c.btnCancel, c.txtNotification, "OnOK", "OnCancel");
		// The script never hides its dialog at start: it starts hidden.
		c.objNotification.SetActiveRecursively(false);
	}

	static void Credits()
	{
		// The main camera is kept so the credits viewport can take it as its source.
		Camera main = MainCamera();
		CreditsController c = Script<CreditsController>();
		Text("lblCredits", c.gameObject, "CreditsText", MidX, 700, true);
		Button("OnMainMenu", c.gameObject, c.gameObject, null, 60, 60);
		// A second camera shows the scrolling credits in a window of the screen.
		Viewport viewport = Obj("CreditsCamera", null, MidX, MidY).AddComponent<Viewport>();
		viewport.sourceCamera = main;
		// The window's corners are children of the credits root at 0,0, so they span 100 to 668
		// across and 300 to 900 up: 568 by 600.
		viewport.topLeft = Obj("topLeft", c.gameObject, 100, 900).transform;
		viewport.bottomRight = Obj("bottomRight", c.gameObject, 668, 300).transform;
	}

	static void Garage()
	{
		MainCamera();
		GarageController c = Script<GarageController>();
		GameObject root = c.gameObject;
		c.locoButtons = new tk2dSprite[12];
		for (int i = 0; i < 12; i++)
		{
			// Twelve locomotives in four columns from x 134 to 632 and three rows at y 500, 350
			// and 200; the tap parameter counts from 1.
			c.locoButtons[i] = Sprite("loco" + (i + 1), root, 134 + (i % 4) * 166, 500 - (i / 4) * 150, "loco-" + (i + 1));
			Tap(c.locoButtons[i].gameObject, root, "OnLocoSelect", (i + 1).ToString());
		}
		c.imgLoco.transform.localPosition = new Vector3(MidX, 800, 0);
		c.txtNotification.transform.localPosition = new Vector3(MidX, 660, 0);
		Button("OnBack", root, root, null, 60, 60);
	}

	static void WebServiceDemo()
	{
		MainCamera();
		Test2 demo = Obj("Test2", null, 0, 0).AddComponent<Test2>();
		// The demo's textures are empty objects that carry only names, and the busy animation has
		// two frames.
		demo.MeltatorTexture = new Texture { name = "MeltatorTexture" };
		demo.WWWTexture = new Texture { name = "WWWTexture" };
		demo.BusyTexture = new Texture[] { new Texture { name = "busy-1" }, new Texture { name = "busy-2" } };
	}

	static void PostScoreScreen()
	{
		MainCamera();
		// The score-posting screen is only its script on an object at 0,0, plus the camera.
		Obj("PostScore", null, 0, 0).AddComponent<PostScore>();
	}
}
