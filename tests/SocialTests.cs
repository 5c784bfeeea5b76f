// Bonus chapters (offers, unlocking, stars), social posts and the rewards' country rule, through the host's screens.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;

public class SocialTests
{
	static SaveGameController Save => TestHost.Manager<SaveGameController>();

	[Fact]
	public void BonusChapterSharedOpensWithItsStarsAndPlays()
	{
		TestHost.Boot("SecretSelector");
		Assert.Contains("TAPJOY OFFERS", TestHost.Do("press OnFreeGames"));
		TestHost.Do("press OnLevelSelect 4");
		Assert.Equal(Text("SecretShare2"), TestHost.TextOf("txtNotification"));
		Assert.Contains("| FACEBOOK POST ", TestHost.Do("press OnOKNotification"));
		Assert.Equal(Text("SocialFacebookSuccess"), TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnOKNotification");

		// Indexes 60 to 79 hold chapter 4's twenty stages: 60 is stage1, 61 is stage2 and 79 is
		// stage20, so the label reads 3 + 1 + 2 = 6 of 20 × 3 = 60.
		Save.secretStarsCollected[60] = 3;
		Save.secretStarsCollected[61] = 1;
		Save.secretStarsCollected[79] = 2;
		TestHost.Do("press OnLevelSelect 4");
		Assert.Equal(Text("SecretStars", "6/60"), TestHost.TextOf("lblStarsCollected"));
		Assert.Equal(new[] { 3, 1, 0, 2 }, new[] { Stars("stage1"), Stars("stage2"), Stars("stage3"), Stars("stage20") });
		Assert.Equal("20", Find("stage20").transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>().committedText);

		// Starting stage 2 sets the game to secret mode at chapter 4, stage 2, and leaves every
		// story stage unplayed.
		Assert.Contains("== Game ==", TestHost.Do("press OnStageSelect 2"));
		GameController game = TestHost.Manager<GameController>();
		Assert.Equal((int)GAMEMODE.SECRET, game.gameMode);
		Assert.Equal(4, game.level);
		Assert.Equal(2, game.stage);
		Assert.DoesNotContain(true, Save.playedStoryStages);

		// Back from the stage, the carousel is on that chapter.
		TestHost.Do("press OnPausePressed");
		string picker = TestHost.Do("press OnMainMenuPressed");
		Assert.Contains("chapter4: ", picker);
		Assert.DoesNotContain("chapter5: ", picker);
	}

	[Fact]
	public void SocialChaptersUnlockWhenTheirOfferOpensOtherGamesOnlyOnOk()
	{
		TestHost.Boot("SecretSelector");
		// Opening an offer unlocks chapters 2, 3, 4, 5 and 7 at once, and Cancel does not take
		// that back; chapters 1 and 6 stay locked.
		for (int chapter = 1; chapter <= 7; chapter++)
		{
			TestHost.Do("press OnLevelSelect " + chapter);
			Assert.Equal(chapter != 1 && chapter != 6, Save.unlockedSecretLevels[chapter - 1]);
			TestHost.Do("press OnCancelNotification");
			Assert.Equal(chapter != 1 && chapter != 6, Save.unlockedSecretLevels[chapter - 1]);
		}
		// Chapters 1 and 6 unlock only through OK, which opens a market link to another game.
		foreach (int chapter in new[] { 1, 6 })
		{
			TestHost.Do("press OnLevelSelect " + chapter);
			Assert.Contains("| OPEN URL market://details?id=", TestHost.Do("press OnOKNotification"));
			Assert.True(Save.unlockedSecretLevels[chapter - 1]);
		}
		// Once unlocked, chapter 1 shows the stage-select-secret sprite.
		Assert.Equal("stage-select-secret", SpriteOf("chapter1"));
	}

	[Theory]
	[InlineData(4, false, "FACEBOOK POST ", "SocialFacebookSuccess")]
	[InlineData(4, true, "FACEBOOK POST ", "SocialFacebookFail")]
	[InlineData(5, false, "TWITTER POST ", "SocialTwitterSuccess")]
	[InlineData(5, true, "TWITTER POST ", "SocialTwitterFail")]
	public void ShareAndTweetComeBackAsPostNotificationsWithTheirText(int chapter, bool fail, string posted, string key)
	{
		TestHost.Boot("SecretSelector");
		// Both flags are set after Boot, which calls Reset on both objects; only the flag for the
		// chapter's network matters in each row.
		Prime31.FacebookCombo.FailNextPost = fail;
		Prime31.TwitterCombo.FailNextPost = fail;
		List<(int, bool)> notes = new List<(int, bool)>();
		EventsManager.PostNotificationHandler note = (type, result) => notes.Add((type, result));
		// The handler is on a static event, so finally removes it to keep it from collecting notes
		// in later tests.
		EventsManager.onPostNotification += note;
		try
		{
			TestHost.Do("press OnLevelSelect " + chapter);
			Assert.Contains("| " + posted, TestHost.Do("press OnOKNotification"));
			Assert.Equal(Text(key), TestHost.TextOf("txtNotification"));
			int expected = chapter == 4 ? EventsManager.Event.SOCIALPOST : EventsManager.Event.TWITTERPOST;
			// Exactly one notification must arrive, of the chapter's post type, with its result
			// the opposite of the fail flag.
			Assert.Equal(new List<(int, bool)> { (expected, !fail) }, notes);
		}
		finally { EventsManager.onPostNotification -= note; }
	}

	[Theory]
	[InlineData("id_ID.UTF-8", true)]
	[InlineData("fil_PH", true)]
	[InlineData("ms_MY.UTF-8", true)]
	[InlineData("en_SG.UTF-8", true)]
	[InlineData("en_US.UTF-8", false)]
	public void RewardsGoToGimmieInFourCountriesElseKiip(string lang, bool gimmie)
	{
		string was = Environment.GetEnvironmentVariable("LANG");
		// LANG is process-wide, so its old value is put back in finally; Boot runs after it is
		// set, and fil_PH shows the rule holds without an encoding suffix.
		Environment.SetEnvironmentVariable("LANG", lang);
		try
		{
			TestHost.Boot();
			// Printed is cleared after Boot so only the two reward lines remain, in call order.
			Engine.Printed.Clear();
			EventsManager.RewardsEndLevel();
			EventsManager.GetLoco(0);
			Assert.Equal(gimmie
				? new List<string> { "GIMMIE EVENT did_finish_level", "GIMMIE EVENT did_get_loco" }
				: new List<string> { "KIIP MOMENT unlock-level", "KIIP MOMENT unlock-locomotive" }, Engine.Printed);

			// The main menu's duel (rewards) button only there; elsewhere the shop button takes its place.
			TestHost.PastSplash();
			// btnDuel exists in every case, so it is taken from Engine.AllObjects, while
			// TestHost.Find returns null for it outside the four countries.
			GameObject duelButton = Engine.AllObjects.First(o => o.name == "btnDuel");
			Assert.Equal(gimmie, TestHost.Find("btnDuel") != null);
			if (gimmie) Assert.Contains("| GIMMIE REWARDS", TestHost.Do("press OnDuel"));
			else Assert.Equal(duelButton.transform.position, TestHost.Find("btnShop").transform.position);
		}
		finally { Environment.SetEnvironmentVariable("LANG", was); }
	}
}
