// The menus through the host's own screens: main menu, naming, cutscenes, the pickers, garage, credits, texts, sound and effects.
using UnityEngine;
using Xunit;
using static TestHost;

public class MenuTests
{
	static SaveGameController Save => TestHost.Manager<SaveGameController>();
	static GameController Game => TestHost.Manager<GameController>();
	static string Screen => Application.loadedLevelName;

	static void Press(string message, int times)
	{
		for (int i = 0; i < times; i++) TestHost.Do("press " + message);
	}

	[Fact]
	public void MainMenuWakesAfterSplashAndEachButtonOpensItsScreen()
	{
		TestHost.Boot();
		TestHost.Do("press OnCampaign");
		Assert.Equal("MainMenu", Screen);
		string[] buttons = { "OnCampaign", "OnFreePlay", "OnSecretStages", "OnShop", "OnOptions", "OnCredits", "OnGarage" };
		string[] screens = { "Naming", "FreePlaySelector", "SecretSelector", "Shop", "Settings", "Credits", "Garage" };
		for (int i = 0; i < buttons.Length; i++)
		{
			TestHost.PastSplash();
			TestHost.Do("press " + buttons[i]);
			Assert.Equal(screens[i], Screen);
			TestHost.Do("load MainMenu");
		}
		TestHost.PastSplash();
		Assert.Contains("| OPEN URL https://play.google.com/store/apps/developer?id=", TestHost.Do("press OnMoreGames"));
		TestHost.Do("press OnRandom");
		Assert.Equal(Text("InAppCustom"), TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnOKNotification");
		Assert.Equal("Shop", Screen);
		TestHost.Do("load MainMenu");
		TestHost.PastSplash();
		Assert.Contains("| FINISH SCREEN", TestHost.Do("key escape"));
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void NamingRefusesAnEmptyNameAndSavesTheNameWhenTheCutscenesEnd()
	{
		TestHost.Boot();
		TestHost.PastSplash();
		TestHost.Do("press OnCampaign");
		TestHost.Do("press OnEnterName");
		Assert.Equal("Naming", Screen);
		Assert.Equal(0.5f, TestHost.Find("btnEnterName").GetComponent<tk2dSprite>().color.a);
		TestHost.Do("type 0 Ann");
		Assert.Equal(1f, TestHost.Find("btnEnterName").GetComponent<tk2dSprite>().color.a);
		TestHost.Do("press OnEnterName");
		Assert.Equal("Cutscenes", Screen);
		Assert.False(ES2.Exists("playerName"));
		TestHost.Do("press OnSkip");
		TestHost.Do("wait 1");
		Assert.Equal("Game", Screen);
		Assert.Equal("Ann", ES2.Load<string>("playerName"));
		Assert.False(ES2.Load<bool>("firstTimer"));
	}

	/// <summary>The chapter's scene with the player's name, then on past it to the next screen.</summary>
	static void SceneThen(int chapter, string next)
	{
		Assert.Equal("cutscene-" + chapter, SpriteOf("imgCutscene"));
		Assert.Equal(Text("Cutscene-" + chapter, "Ann"), TestHost.TextOf("lblCutscene"));
		TestHost.Do("press OnNextSequence");
		TestHost.Do("wait 1");
		Assert.Equal(next, Screen);
	}

	[Fact]
	public void CutscenesShowTheIntroWithTheNameEachChaptersSceneAndTheOutro()
	{
		TestHost.Boot();
		Save.playerName = "Ann";
		TestHost.Do("load Cutscenes");
		TestHost.Do("key escape");
		Assert.Equal("MainMenu", Screen);
		TestHost.Do("load Cutscenes");
		Assert.Equal(Text("Intro1-1"), TestHost.TextOf("lblIntro1"));
		Assert.Null(TestHost.Find("lblIntro2"));
		TestHost.Do("press OnNextSequence");
		Assert.Equal(Text("Intro4-1", "Ann"), TestHost.TextOf("lblIntro2"));
		TestHost.Do("press OnNextSequence");
		SceneThen(1, "Game");

		// A chapter played before: its scene from the picker's story button, then back to the picker.
		Save.unlockedLevels[2] = true;
		Save.playedStoryStages[40] = true;
		TestHost.Do("load CampaignSelector");
		TestHost.Do("press OnLevelSelect 3");
		TestHost.Do("press OnStory");
		SceneThen(3, "CampaignSelector");

		// Chapter 6 finished: the outro.
		Save.unlockedLevels[5] = true;
		Save.playedStoryStages[100] = true;
		Save.trainParts[5] = 20;
		TestHost.Do("press OnLevelSelect 6");
		TestHost.Do("press OnStory");
		Assert.Null(TestHost.Find("lblCutscene"));
		Assert.Equal(Text("Outro"), TestHost.TextOf("lblOutro"));
	}

	static void ToCampaignPicker()
	{
		TestHost.Boot("CampaignSelector");
		Save.playedStoryStages[0] = true;
	}

	[Fact]
	public void CampaignPickerShowsAChaptersStagesStarsPartsAndItsExtraStagesOnlyWhenBought()
	{
		ToCampaignPicker();
		Save.storyStarsCollected[0] = 3;
		Save.storyStarsCollected[1] = 1;
		Save.trainParts[0] = 7;
		// Chapter 7 has no parts count; chapter 1 shows its count again after it.
		Save.unlockedLevels[6] = true;
		TestHost.Do("press OnLevelSelect 7");
		Assert.Null(TestHost.Find("lblTrainParts"));
		TestHost.Do("press OnBackToChapter");
		TestHost.Do("press OnLevelSelect 1");
		Assert.Equal(Text("StoryTrainParts", "7/20"), TestHost.TextOf("lblTrainParts"));
		Assert.Equal(new[] { 3, 1, 0 }, new[] { Stars("stage1"), Stars("stage2"), Stars("stage3") });
		Assert.Equal("20", TestHost.Find("stage20").transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>().committedText);
		TestHost.Do("press OnNextStage");
		Assert.Equal(Text("InAppLevels"), TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnCancelNotification");
		Save.chinaLevelsUnlocked = true;
		TestHost.Do("press OnNextStage");
		Assert.Equal("21", TestHost.Find("stage1").transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>().committedText);
		TestHost.Do("press OnStageSelect 21");
		Assert.Equal("Game", Screen);
		Assert.Equal(21, Game.stage);
	}

	[Fact]
	public void CampaignChaptersWrapBothWays()
	{
		ToCampaignPicker();
		TestHost.Do("press OnPrevLevel");
		Assert.Equal(8, Game.level);
		Assert.NotNull(TestHost.Find("flag8"));
		TestHost.Do("press OnNextLevel");
		Assert.Equal(1, Game.level);
		Assert.NotNull(TestHost.Find("flag1"));
	}

	[Theory]
	[InlineData(4, "StoryUnlock", false, "CampaignSelector")]
	[InlineData(7, "InAppChapter", true, "Shop")]
	public void LockedChaptersGiveANoticeOrTheShopOffer(int chapter, string key, bool cancel, string afterOk)
	{
		ToCampaignPicker();
		TestHost.Do("press OnLevelSelect " + chapter);
		Assert.Equal(Text(key), TestHost.TextOf("txtNotification"));
		Assert.NotNull(TestHost.Find("btnOKNotification"));
		Assert.Equal(cancel, TestHost.Find("btnCancelNotification") != null);
		TestHost.Do("press OnOKNotification");
		Assert.Equal(afterOk, Screen);
		Assert.Null(TestHost.Find("objNotification"));
	}

	[Fact]
	public void FreePlayLevelRisesOnlyToOpenChaptersAndStagesWrapBothWays()
	{
		TestHost.Boot();
		TestHost.PastSplash();
		TestHost.Do("press OnFreePlay");
		TestHost.Do("press OnLevelNext");
		Assert.Equal("1", TestHost.TextOf("txtLevel"));
		Assert.Equal(Text("QuickPlease", "1"), TestHost.TextOf("lblNotification"));
		Save.unlockedLevels[1] = true;
		TestHost.Do("press OnLevelNext");
		Assert.Equal("2", TestHost.TextOf("txtLevel"));
		Assert.Equal("", TestHost.TextOf("lblNotification"));
		TestHost.Do("press OnStageBack");
		Assert.Equal("99", TestHost.TextOf("txtStage"));
		TestHost.Do("press OnStageNext");
		Assert.Equal("1", TestHost.TextOf("txtStage"));
		TestHost.Do("press OnGo");
		Assert.Equal("Game", Screen);
		Assert.Equal(2, Game.level);
	}

	[Fact]
	public void GeneratorPickerKeepsSizesAndPairsInRange()
	{
		TestHost.Boot("RandomSelector");
		Press("OnHorizontalNext", 6);
		Press("OnVerticalBack", 1);
		Press("OnPairBack", 3);
		Assert.Equal(new[] { "10", "5", "3" }, new[] { TestHost.TextOf("txtHorizontal"), TestHost.TextOf("txtVertical"), TestHost.TextOf("txtPairs") });
		Press("OnVerticalNext", 6);
		Press("OnPairNext", 8);
		Assert.Equal(new[] { "10", "10" }, new[] { TestHost.TextOf("txtVertical"), TestHost.TextOf("txtPairs") });
	}

	[Fact]
	public void PairsAboveHalfTheSidesHideGenerateAndShowTheNotice()
	{
		TestHost.Boot("RandomSelector");
		Press("OnVerticalNext", 1);
		Assert.NotNull(TestHost.Find("btnGenerate"));
		Assert.Null(TestHost.Find("lblNotice"));
		TestHost.Do("press OnPairNext");
		Assert.Null(TestHost.Find("btnGenerate"));
		Assert.Equal(Text("RandomTooManyPairs"), TestHost.TextOf("lblNotice"));
	}

	[Fact]
	public void GarageShowsEachLocomotiveAndHowToUnlockTheLockedOnes()
	{
		TestHost.Boot();
		Save.locomotives[0] = (int)LOCOSTATE.FIXED;
		Save.locomotives[2] = (int)LOCOSTATE.CONSTRUCTED;
		TestHost.PastSplash();
		TestHost.Do("press OnGarage");
		Assert.Equal(new[] { "loco-1", "loco-unfinished", "loco-silhouette-4" }, new[] { SpriteOf("loco1"), SpriteOf("loco3"), SpriteOf("loco4") });
		TestHost.Do("press OnLocoSelect 1");
		Assert.Equal("reward-complete-1", SpriteOf("imgLoco"));
		Assert.Equal("", TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnLocoSelect 3");
		Assert.Equal("reward-unfinished", SpriteOf("imgLoco"));
		Assert.Equal(Text("GarageUnlock", "10", "2"), TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnLocoSelect 4");
		Assert.Equal(Text("GarageUnlock", "20", "2"), TestHost.TextOf("txtNotification"));
	}

	[Theory]
	[InlineData("press OnMainMenu")]
	[InlineData("key escape")]
	public void CreditsGoBackToTheMenu(string back)
	{
		TestHost.Boot();
		TestHost.PastSplash();
		TestHost.Do("press OnCredits");
		Assert.Equal("Credits", Screen);
		TestHost.Do(back);
		Assert.Equal("MainMenu", Screen);
	}

	/// <summary>The back key is read on every frame, also on one too short for a fixed step; in play it pauses.</summary>
	[Theory]
	[InlineData("Naming", "MainMenu")]
	[InlineData("Cutscenes", "MainMenu")]
	[InlineData("CampaignSelector", "MainMenu")]
	[InlineData("FreePlaySelector", "MainMenu")]
	[InlineData("RandomSelector", "MainMenu")]
	[InlineData("SecretSelector", "MainMenu")]
	[InlineData("DuelSelector", "MainMenu")]
	[InlineData("Shop", "MainMenu")]
	[InlineData("Settings", "MainMenu")]
	[InlineData("Credits", "MainMenu")]
	[InlineData("Garage", "MainMenu")]
	[InlineData("Game", "Game")]
	public void BackKeyActsOnAFrameWithoutAFixedStep(string screen, string back)
	{
		TestHost.Boot(screen);
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame(0.001f);
		Assert.Equal(back, Screen);
		if (screen == "Game") Assert.NotEqual((int)GAMESTATE.PLAYING, Game.gameState);
	}

	[Fact]
	public void EveryScreensTextsComeFromTheLanguageFileWithPlaceholdersFilled()
	{
		TestHost.Boot();
		foreach (string screen in new[] { "MainMenu", "Naming", "Cutscenes", "CampaignSelector", "FreePlaySelector", "RandomSelector", "SecretSelector", "DuelSelector", "Game", "Shop", "Settings", "Credits", "Garage" })
		{
			TestHost.Do("load " + screen);
			foreach (tk2dTextMesh text in Program.Components<tk2dTextMesh>())
				Assert.DoesNotMatch(@"\[xxx\]|\[yyy\]|\\n", text.committedText);
			foreach (LanguageLoader loader in Program.Components<LanguageLoader>())
			{
				Assert.NotEqual(loader.key, Localization.instance.Get(loader.key));
				Assert.Equal(Localization.instance.Get(loader.key), loader.GetComponent<tk2dTextMesh>().committedText);
			}
			foreach (LanguageCustomizer customizer in Program.Components<LanguageCustomizer>())
			{
				Assert.NotEqual(customizer.key, Localization.instance.Get(customizer.key));
				Assert.Equal(Text(customizer.key), customizer.GetComponent<tk2dTextMesh>().committedText);
			}
		}
	}

	[Fact]
	public void MenusPlayMenuMusicPlayPlaysTheChaptersAndEachToggleSilencesItsOwn()
	{
		TestHost.Boot();
		Assert.Contains("| MUSIC Menu", TestHost.Do("press OnSplashTap"));
		string picker = TestHost.Do("press OnFreePlay");
		Assert.Contains("| SOUND Button Press", picker);
		Assert.DoesNotContain("MUSIC", picker);
		Assert.Contains("| MUSIC China", TestHost.Do("press OnGo"));
		TestHost.Do("load Settings");
		Assert.Contains("| SOUND Button Press", TestHost.Do("press OnMusicPressed"));
		Assert.DoesNotContain("SOUND", TestHost.Do("press OnSoundPressed"));
		string menu = TestHost.Do("press OnMainMenu");
		Assert.DoesNotContain("MUSIC", menu);
		Assert.DoesNotContain("SOUND", menu);
		Assert.Equal("Menu", AudioController.CurrentMusic);
	}

	[Theory]
	[InlineData("MainMenu", "lblTapToStart", null)] // FadeLoop
	[InlineData("MainMenu", "gear", null)] // RotateGear
	[InlineData("MainMenu", "lblTitle", null)] // ZoomLoop
	[InlineData("MainMenu", "arrow", null)] // Boing
	[InlineData("MainMenu", "smoke", null)] // SpriteSheet
	[InlineData("Cutscenes", "lblIntro1", null)] // FadeIn
	[InlineData("Cutscenes", "lblIntro2", "press OnNextSequence")] // MoveText
	[InlineData("Credits", "CreditsCamera", null)] // Viewport
	public void EachEffectChangesWhatItDrivesBetweenTwoLooks(string screen, string name, string command)
	{
		TestHost.Boot();
		Engine.Seed(3);
		Assert.Null(Program.Command("load " + screen));
		Engine.Frame();
		if (command != null)
		{
			Engine.Frame();
			Assert.Null(Program.Command(command));
		}
		string first = Program.Look(name);
		TestHost.Frames(10);
		Assert.NotEqual(first, Program.Look(name));
	}

	[Fact]
	public void BoingMovesByItsDistanceUnderAMovedParent()
	{
		TestHost.Boot();
		GameObject parent = new GameObject("parent");
		parent.transform.position = new Vector3(100, 50, 0);
		GameObject arrow = new GameObject("arrow");
		arrow.transform.parent = parent.transform;
		arrow.transform.localPosition = new Vector3(5, 0, 0);
		Boing boing = arrow.AddComponent<Boing>();
		float farthest = 5;
		for (int i = 0; i < 30; i++)
		{
			Engine.Frame();
			farthest = System.Math.Max(farthest, arrow.transform.localPosition.x);
		}
		Assert.Equal(5 + boing.distance, farthest, 1);
	}
}
