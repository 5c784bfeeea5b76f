// Settings and saving through the host's own screens: the toggles, the profile reset, and a second start on the same save.
using UnityEngine;
using Xunit;
using static TestHost;

public class SettingsTests
{
	/// <summary>
	/// Evaluated on each access, so after a second Boot the tests read whatever instance the
	/// singleton holds then, not one captured earlier.
	/// </summary>
	static SaveGameController Save => TestHost.Manager<SaveGameController>();

	static string Label(string button) => TestHost.Find(button).GetComponentInChildren<tk2dTextMesh>().committedText;

	[Fact]
	public void EachToggleChangesOnlyItsOwnSoundAndLabelAndIsSaved()
	{
		TestHost.Boot();
		TestHost.PastSplash();
		TestHost.Do("press OnOptions");
		// One press turns only sound off, so the sprite, the label text and the SoundFX volume
		// must change together while music stays on at volume 1.
		TestHost.Do("press OnSoundPressed");
		Assert.Equal(new[] { "button-soundoff", "button-musicon" }, new[] { SpriteOf("btnSound"), SpriteOf("btnMusic") });
		Assert.Equal(new[] { Text("SettingsSoundOff"), Text("SettingsMusicOn") }, new[] { Label("btnSound"), Label("btnMusic") });
		Assert.Equal(new[] { 0f, 1f }, new[] { AudioController.GetCategoryVolume("SoundFX"), AudioController.GetCategoryVolume("Music") });
		TestHost.Do("press OnSoundPressed");
		TestHost.Do("press OnMusicPressed");
		Assert.Equal(new[] { "button-soundon", "button-musicoff" }, new[] { SpriteOf("btnSound"), SpriteOf("btnMusic") });
		Assert.Equal(new[] { Text("SettingsSoundOn"), Text("SettingsMusicOff") }, new[] { Label("btnSound"), Label("btnMusic") });
		Assert.Equal(new[] { 1f, 0f }, new[] { AudioController.GetCategoryVolume("SoundFX"), AudioController.GetCategoryVolume("Music") });
		// The save is read only after leaving through the main-menu button, so the two loads check
		// what the toggles and that exit left stored.
		TestHost.Do("press OnMainMenu");
		Assert.True(ES2.Load<bool>("sound"));
		Assert.False(ES2.Load<bool>("music"));
	}

	[Fact]
	public void ResetAsksThenClearsProgressButKeepsOptionsAndPurchases()
	{
		// The folder is kept for the second Boot, which must reopen this same save instead of a
		// fresh one.
		string folder = TestHost.NewFolder();
		TestHost.Boot(null, folder);
		Save.firstTimer = false;
		Save.playerName = "Ann";
		Save.SaveFirstPlay();
		Save.storyStarsCollected[0] = 3;
		Save.trainParts[0] = 5;
		Save.unlockedLevels[1] = true;
		Save.SaveProgress();
		Save.generatorUnlocked = true;
		Save.SaveStore();
		TestHost.PastSplash();
		TestHost.Do("press OnOptions");
		// Music is switched off before the reset so the reboot can show that options survive:
		// Music stays false and the untouched Sound stays true.
		TestHost.Do("press OnMusicPressed");
		TestHost.Do("press OnResetProfile");
		Assert.Equal(Text("SettingsResetNotice"), TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnCancel");
		Assert.Equal(3, Save.storyStarsCollected[0]);
		TestHost.Do("press OnResetProfile");
		TestHost.Do("press OnOK");
		TestHost.Do("press OnMainMenu");

		TestHost.Boot(null, folder);
		Assert.True(Save.firstTimer);
		Assert.Equal(0, Save.storyStarsCollected[0]);
		Assert.Equal(0, Save.trainParts[0]);
		Assert.False(Save.unlockedLevels[1]);
		Assert.False(Save.Music);
		Assert.True(Save.Sound);
		Assert.True(Save.generatorUnlocked);
	}

	[Fact]
	public void ASecondStartFindsNameOptionsProgressAndUnlocks()
	{
		string folder = TestHost.NewFolder();
		TestHost.Boot(null, folder);
		TestHost.PastSplash();
		TestHost.Do("press OnCampaign");
		TestHost.Do("type 0 Ann");
		TestHost.Do("press OnEnterName");
		TestHost.Do("press OnSkip");
		TestHost.Do("wait 1");
		TestHost.Do("load Settings");
		TestHost.Do("press OnSoundPressed");
		TestHost.Do("press OnMainMenu");
		Save.storyStarsCollected[0] = 3;
		Save.SaveProgress();
		Save.japanLevelsUnlocked = true;
		Save.SaveStore();

		// Only the folder links the two boots, so every value checked here has to come back from
		// the save; SoundFX at 0 shows the stored option reaches the audio.
		TestHost.Boot(null, folder);
		Assert.Equal("Ann", Save.playerName);
		Assert.False(Save.Sound);
		Assert.Equal(0f, AudioController.GetCategoryVolume("SoundFX"));
		Assert.Equal(3, Save.storyStarsCollected[0]);
		Assert.True(Save.japanLevelsUnlocked);
		TestHost.PastSplash();
		// The first start needed a typed name after OnCampaign; with the name stored, it must land
		// straight on CampaignSelector.
		TestHost.Do("press OnCampaign");
		Assert.Equal("CampaignSelector", Application.loadedLevelName);
	}
}
