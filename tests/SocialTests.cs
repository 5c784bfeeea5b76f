// Bonus chapters (offers, unlocking, stars), social posts and the rewards' country rule, through the host's screens.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SocialTests
{
	static SaveGameController Save => TestHost.Manager<SaveGameController>();

	static string Text(string key) => Localization.instance.Get(key).Replace("\\n", "\n");

	static void OpenBonusChapters()
	{
		TestHost.Boot();
		TestHost.PastSplash();
		TestHost.Do("press OnSecretStages");
	}

	static bool StarShown(int stage, int star) => TestHost.Find("stage" + stage).transform.FindChild("star" + star).gameObject.active;

	[Fact]
	public void BonusChapterSharedOpensWithItsStarsAndPlays()
	{
		OpenBonusChapters();
		Assert.Contains("TAPJOY OFFERS", TestHost.Do("press OnFreeGames"));
		TestHost.Do("press OnLevelSelect 4");
		Assert.Equal(Text("SecretShare2"), TestHost.TextOf("txtNotification"));
		Assert.Contains("| FACEBOOK POST ", TestHost.Do("press OnOKNotification"));
		Assert.Equal(Text("SocialFacebookSuccess"), TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnOKNotification");

		Save.secretStarsCollected[60] = 3;
		Save.secretStarsCollected[61] = 1;
		Save.secretStarsCollected[79] = 2;
		TestHost.Do("press OnLevelSelect 4");
		Assert.Equal(Text("SecretStars").Replace("[xxx]", "6/60"), TestHost.TextOf("lblStarsCollected"));
		Assert.True(StarShown(1, 1) && StarShown(1, 2) && StarShown(1, 3));
		Assert.True(StarShown(2, 1) && !StarShown(2, 2));
		Assert.False(StarShown(3, 1));
		Assert.True(StarShown(20, 2) && !StarShown(20, 3));

		Assert.Contains("== Game ==", TestHost.Do("press OnStageSelect 2"));
		GameController game = TestHost.Manager<GameController>();
		Assert.Equal((int)GAMEMODE.SECRET, game.gameMode);
		Assert.Equal(4, game.level);
		Assert.Equal(2, game.stage);
	}

	[Fact]
	public void SocialChaptersUnlockWhenTheirOfferOpensOtherGamesOnlyOnOk()
	{
		OpenBonusChapters();
		for (int chapter = 1; chapter <= 7; chapter++)
		{
			TestHost.Do("press OnLevelSelect " + chapter);
			Assert.Equal(chapter != 1 && chapter != 6, Save.unlockedSecretLevels[chapter - 1]);
			TestHost.Do("press OnCancelNotification");
			Assert.Equal(chapter != 1 && chapter != 6, Save.unlockedSecretLevels[chapter - 1]);
		}
		foreach (int chapter in new[] { 1, 6 })
		{
			TestHost.Do("press OnLevelSelect " + chapter);
			Assert.Contains("| OPEN URL market://details?id=", TestHost.Do("press OnOKNotification"));
			Assert.True(Save.unlockedSecretLevels[chapter - 1]);
		}
		Assert.Equal("stage-select-secret", TestHost.Find("bonus1").GetComponent<tk2dSprite>().spriteName);
	}

	[Theory]
	[InlineData(4, false, "FACEBOOK POST ", "SocialFacebookSuccess")]
	[InlineData(4, true, "FACEBOOK POST ", "SocialFacebookFail")]
	[InlineData(5, false, "TWITTER POST ", "SocialTwitterSuccess")]
	[InlineData(5, true, "TWITTER POST ", "SocialTwitterFail")]
	public void ShareAndTweetComeBackAsPostNotificationsWithTheirText(int chapter, bool fail, string posted, string key)
	{
		OpenBonusChapters();
		Prime31.FacebookCombo.FailNextPost = fail;
		Prime31.TwitterCombo.FailNextPost = fail;
		List<(int, bool)> notes = new List<(int, bool)>();
		EventsManager.PostNotificationHandler note = (type, result) => notes.Add((type, result));
		EventsManager.onPostNotification += note;
		try
		{
			TestHost.Do("press OnLevelSelect " + chapter);
			Assert.Contains("| " + posted, TestHost.Do("press OnOKNotification"));
			Assert.Equal(Text(key), TestHost.TextOf("txtNotification"));
			int expected = chapter == 4 ? EventsManager.Event.SOCIALPOST : EventsManager.Event.TWITTERPOST;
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
	[InlineData("C.UTF-8", false)]
	public void RewardsGoToGimmieInFourCountriesElseKiip(string lang, bool gimmie)
	{
		string was = Environment.GetEnvironmentVariable("LANG");
		Environment.SetEnvironmentVariable("LANG", lang);
		try
		{
			TestHost.Boot();
			Engine.Printed.Clear();
			EventsManager.RewardsEndLevel();
			EventsManager.GetLoco(0);
			Assert.Equal(gimmie
				? new List<string> { "GIMMIE EVENT did_finish_level", "GIMMIE EVENT did_get_loco" }
				: new List<string> { "KIIP MOMENT unlock-level", "KIIP MOMENT unlock-locomotive" }, Engine.Printed);
		}
		finally { Environment.SetEnvironmentVariable("LANG", was); }
	}
}
