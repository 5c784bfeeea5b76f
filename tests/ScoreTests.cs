// The score screen and the rules of a finished stage: stars, train parts, a chapter's two locomotives,
// the next chapter's unlock and the step after stage 20.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;

public class ScoreTests
{
	static int StarsShown()
	{
		return new[] { "imgStar1", "imgStar2", "imgStar3" }.Count(s => TestHost.Find(s) != null);
	}

	/// <summary>Touches two colours' endpoints first (two moves more than needed), then solves.</summary>
	static void SolveWithExtraMoves(bool? full)
	{
		var paths = Rails.Solve(full);
		Rails.Draw(paths[1].Take(1));
		Rails.Draw(paths[0].Take(1));
		foreach (var path in paths) Rails.Draw(path);
		TestHost.Frames(90);
	}

	[Fact]
	public void ScorePanelShowsTheRunLeadsOnAndProgressOutlivesARestart()
	{
		string save = TestHost.NewFolder();
		TestHost.Boot("CampaignSelector", save);
		TestHost.Manager<SaveGameController>().playedStoryStages[0] = true;
		TestHost.Do("press OnLevelSelect 1");
		TestHost.Do("press OnStageSelect 1");
		Rails.SolveAll();
		ScoreScreenController score = TestHost.Find("ScoreScreen").GetComponent<ScoreScreenController>();
		Assert.Equal("3 / 3", TestHost.TextOf("txtMoves"));
		Assert.Equal("100 %", score.txtFill.committedText);
		Assert.Equal(3, StarsShown());
		Assert.Equal("reward-bell-1", SpriteOf("imgTrainPart"));
		Assert.Equal(Text("ScoreWhistle"), TestHost.TextOf("lblRewardName"));

		TestHost.Do("press OnBtnReplay");
		Assert.Equal("0/3", TestHost.TextOf("txtMove"));
		TestHost.Frames(10);
		Assert.Equal(1024f, score.transform.position.y);
		Rails.SolveAll();
		Assert.Null(TestHost.Find("imgTrainPart"));
		Assert.StartsWith("== Shop ==", TestHost.Do("press OnShop"));
		TestHost.Do("press OnBack");
		Assert.Equal("1", TestHost.TextOf("txtStage"));
		Rails.SolveAll();
		TestHost.Do("press OnBtnNext");
		Assert.Equal("2", TestHost.TextOf("txtStage"));
		Rails.SolveAll();
		Assert.StartsWith("== CampaignSelector ==", TestHost.Do("press OnBtnMainMenu"));

		TestHost.Boot("CampaignSelector", save);
		TestHost.Do("press OnLevelSelect 1");
		Assert.Equal(Text("StoryTrainParts", "2/20"), TestHost.TextOf("lblTrainParts"));
		Assert.Equal(3, Stars("stage2"));
	}

	[Fact]
	public void ThreeStarsNeedAFullBoardAndNoMoreMovesThanPairsTwoNeedOneOfThem()
	{
		TestHost.Boot();
		Rails.FreePlayFile(Rails.Crossing, File.ReadLines(Path.Combine(TestHost.Resources, "SM-1.txt")).First());
		Rails.Play((int)GAMEMODE.FREEPLAY, 1, 1);
		Rails.SolveAll(false);
		Assert.Equal(2, TestHost.Manager<GameController>().lastStars);
		TestHost.Do("press OnBtnReplay");
		SolveWithExtraMoves(false);
		Assert.Equal(1, TestHost.Manager<GameController>().lastStars);
		Assert.Equal(1, StarsShown());

		TestHost.Do("press OnBtnNext");
		Rails.SolveAll();
		Assert.Equal(3, TestHost.Manager<GameController>().lastStars);
		TestHost.Do("press OnBtnReplay");
		SolveWithExtraMoves(true);
		Assert.Equal(2, TestHost.Manager<GameController>().lastStars);
		Assert.Equal(2, StarsShown());
	}

	[Fact]
	public void TenthAndTwentiethPartsFixTheChaptersTwoLocomotivesAndTheTenthOpensTheNextChapter()
	{
		TestHost.Boot();
		SaveGameController save = TestHost.Manager<SaveGameController>();
		save.trainParts[0] = 9;
		Rails.Play((int)GAMEMODE.CAMPAIGN, 1, 1);
		Rails.SolveAll();
		Assert.Equal(10, save.trainParts[0]);
		Assert.Equal((int)LOCOSTATE.FIXED, save.locomotives[0]);
		Assert.True(save.unlockedLevels[1]);
		Assert.Equal("reward-flag-1", SpriteOf("imgTrainPart"));
		Assert.Equal("loco-complete-1", SpriteOf("imgLocomotive"));
		Assert.NotNull(TestHost.Find("lblUnlockChapter"));
		Assert.Contains("btnCloseLoco: button", Program.Show());
		TestHost.Do("press OnCloseLoco");
		Assert.Null(TestHost.Find("imgLocomotive"));

		save.trainParts[0] = 19;
		TestHost.Do("press OnBtnNext");
		Rails.SolveAll();
		Assert.Equal(20, save.trainParts[0]);
		Assert.Equal((int)LOCOSTATE.FIXED, save.locomotives[1]);
		Assert.Equal("loco-complete-2", SpriteOf("imgLocomotive"));
		Assert.Null(TestHost.Find("lblUnlockChapter"));

		// A part comes only with a stage's first three-star finish.
		TestHost.Do("press OnBtnReplay");
		Rails.SolveAll();
		Assert.Equal(20, save.trainParts[0]);
		Assert.Null(TestHost.Find("imgTrainPart"));
	}

	[Fact]
	public void AfterStageTwentyTheNextChapterNeedsMoreThanTenParts()
	{
		TestHost.Boot();
		TestHost.Manager<SaveGameController>().trainParts[0] = 10;
		Rails.Play((int)GAMEMODE.CAMPAIGN, 1, 20);
		SolveWithExtraMoves(true);
		Assert.StartsWith("== CampaignSelector ==", TestHost.Do("press OnBtnNext"));
		Assert.Equal(1, TestHost.Manager<GameController>().level);

		Rails.Play((int)GAMEMODE.CAMPAIGN, 1, 20);
		Rails.SolveAll();
		Assert.Equal(11, TestHost.Manager<SaveGameController>().trainParts[0]);
		Assert.StartsWith("== Cutscenes ==", TestHost.Do("press OnBtnNext"));
		Assert.Equal(2, TestHost.Manager<GameController>().level);
		Assert.Equal(1, TestHost.Manager<GameController>().stage);
	}
}
