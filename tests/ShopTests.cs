// The shop, the stores (Google Play and Samsung stand-ins), Tapjoy, restore and more games, through the host's screens.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestHost;

/// <summary>
/// xUnit makes a new instance for each test, so the constructor restarts the web service empty with
/// the proxy aimed at it, and Dispose stops it after the test.
/// </summary>
public class ShopTests : IDisposable
{
	public ShopTests() { Service.Up(); }

	public void Dispose() { WebService.Stop(); }

	static SaveGameController Save => TestHost.Manager<SaveGameController>();

	static bool Shown(string name) => TestHost.Find(name) != null;

	static bool Checked(int product) => TestHost.Find("item" + product).transform.FindChild("check").gameObject.active;

	static string Price(int product) => TestHost.Find("item" + product).transform.FindChild("price").GetComponent<tk2dTextMesh>().committedText;

	/// <summary>The store's product id, read from the game's own catalogue.</summary>
	static string Id(int product) => TestHost.Manager<InAppManager>().FindByProductEnum(product).productId;

	/// <summary>Clicks a shop item and waits for the service's free-item answer (or its failure).</summary>
	static void ClickItem(int product)
	{
		// Program.Command is called directly instead of through Do, so no fixed second of frames
		// runs before the wait.
		Assert.Null(Program.Command("click item" + product));
		// Frames paced to the wall clock run for up to eight seconds until the notification shows
		// something other than the processing text, whether a description or a failure; if neither
		// comes, the test fails here.
		Assert.True(Service.Until(() => TestHost.Find("txtNotification") != null && TestHost.TextOf("txtNotification") != Text("InAppProcessing")));
	}

	[Fact]
	public void ShopFromTheCampaignOfferShowsPricesFailsUnpaidAndGoesBack()
	{
		TestHost.Boot("CampaignSelector");
		TestHost.Do("press OnLevelSelect 7");
		Assert.Contains("== Shop ==", TestHost.Do("press OnOKNotification"));
		Assert.Equal("$4.99", Price(0));
		Assert.Equal("$0.99", Price(3));

		ClickItem(3);
		Assert.Equal(Text("InAppDescUSA"), TestHost.TextOf("txtNotification"));
		Assert.True(Shown("btnOKNotification") && Shown("btnCancelNotification") && Shown("btnTapjoy"));
		string screen = TestHost.Do("press OnOKNotification");
		Assert.Contains("STORE PURCHASE " + Id(3) + " FAILED: not paid", screen);
		Assert.Equal(Text("InAppFailed"), TestHost.TextOf("txtNotification"));
		Assert.False(Save.usaLevelsUnlocked);
		Assert.False(Checked(3));

		TestHost.Do("press OnOKNotification");
		Assert.Contains("== CampaignSelector ==", TestHost.Do("press OnBack"));
	}

	[Fact]
	public void RecordedPurchasesUnlockWhatTheyBuyAndCheckTheirItems()
	{
		TestHost.Boot("Shop");
		// Recording the purchase first makes the store report product 3 as paid, so the OK below
		// unlocks the USA levels and checks only item 3.
		GoogleIAB.TestRecordPurchase(Id(3));
		ClickItem(3);
		TestHost.Do("press OnOKNotification");
		Assert.True(Save.usaLevelsUnlocked);
		Assert.False(Save.chinaLevelsUnlocked);
		Assert.True(Checked(3));
		Assert.False(Checked(0));

		// Restore brings back every recorded purchase; the extras unlock grants four items, and with the ten owned "all" is checked.
		TestHost.Do("press OnOKNotification");
		// Products 0 and 7 to 10 are never recorded, yet every item from 0 to 10 must end up
		// checked, so those checks come from what the restore grants.
		foreach (int product in new[] { -1, 1, 2, 4, 5, 6 }) GoogleIAB.TestRecordPurchase(Id(product));
		// Restore first asks; its OK runs the restore and ends on the done text.
		TestHost.Do("press OnRestore");
		Assert.Equal(Text("InAppRestore"), TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnOKNotification");
		Assert.Equal(Text("InAppRestoreDone"), TestHost.TextOf("txtNotification"));
		Assert.True(Save.indiaChapterUnlocked && Save.brazilChapterUnlocked && Save.generatorUnlocked && Save.adsRemoved);
		Assert.True(Save.chinaLevelsUnlocked && Save.indoLevelsUnlocked);
		for (int product = 0; product <= 10; product++) Assert.True(Checked(product), "item" + product);
	}

	[Fact]
	public void FreeItemIsGrantedOnlyWhenTheServiceMarksIt()
	{
		TestHost.Boot("Shop");
		ClickItem(9);
		// Without the service marking item 9, its answer must not carry the free note.
		Assert.DoesNotContain(Text("InAppFree"), TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnCancelNotification");

		// Adding 9 to the service's free set is the only change, so the free text, the hidden
		// Tapjoy button and the grant after OK all follow from it; no store purchase is recorded.
		WebService.FreeItems.Add(9);
		ClickItem(9);
		Assert.Equal(Text("InAppDescGenerator") + "\n" + Text("InAppFree"), TestHost.TextOf("txtNotification"));
		Assert.False(Shown("btnTapjoy"));
		TestHost.Do("press OnOKNotification");
		Assert.Equal(Text("InAppSuccess"), TestHost.TextOf("txtNotification"));
		Assert.True(Save.generatorUnlocked);
		Assert.True(Checked(9));
	}

	[Fact]
	public void TapjoyShowsTooFewPointsAndSpendsEnough()
	{
		TestHost.Boot("Shop");
		ClickItem(3);
		TestHost.Do("press OnTapjoy");
		// The price in points is read from the item's InAppItem, and Boot set the points to zero,
		// so the notice fills price and 0 into its two placeholders.
		int price = TestHost.Find("item3").GetComponent<InAppItem>().priceInPoints;
		Assert.Equal(Text("TapjoyNoMoney", price.ToString(), "0"), TestHost.TextOf("txtNotification"));
		Assert.Contains("TAPJOY OFFERS", TestHost.Do("press OnOKNotification"));
		Assert.False(Save.usaLevelsUnlocked);

		// With price + 1 points the spend goes through and leaves exactly 1 point.
		TapjoyPlugin.TestSetPoints(price + 1);
		ClickItem(3);
		TestHost.Do("press OnTapjoy");
		Assert.Equal(Text("TapjoyBuy", price.ToString(), (price + 1).ToString()), TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnOKNotification");
		Assert.Equal(Text("InAppSuccess"), TestHost.TextOf("txtNotification"));
		Assert.True(Save.usaLevelsUnlocked);
		Assert.Equal(1, TapjoyPlugin.Points);

		// A second spend while the first waits is rejected and spends nothing.
		TapjoyPlugin.TestSetPoints(2 * price);
		TestHost.Manager<TapjoyManager>().SpendPoints(price);
		TestHost.Manager<TapjoyManager>().SpendPoints(price);
		// The frames let the accepted spend complete; 2 × price minus one price leaves price
		// points.
		TestHost.Frames();
		Assert.Equal(price, TapjoyPlugin.Points);
	}

	[Fact]
	public void ServiceNotAnsweringFailsThePrompt()
	{
		TestHost.Boot("Shop");
		// DeadPort frees the port it found, so the request meets a refused connection and the
		// prompt ends on the failure text.
		Service.ProxyTo(Service.DeadPort());
		ClickItem(3);
		Assert.Equal(Text("InAppFailed"), TestHost.TextOf("txtNotification"));
		Assert.False(Shown("btnOKNotification"));
		Assert.True(Shown("btnCancelNotification") && Shown("btnTapjoy"));
	}

	[Fact]
	public void SettingsRestoreReportsAndGrantsRecordedPurchases()
	{
		TestHost.Boot();
		TestHost.PastSplash();
		TestHost.Do("press OnOptions");
		GoogleIAB.TestRecordPurchase(Id(2));
		TestHost.Do("press OnRestorePressed");
		Assert.Equal(Text("InAppRestore"), TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnOK");
		Assert.Equal(Text("InAppRestoreDone"), TestHost.TextOf("txtNotification"));
		Assert.True(Save.japanLevelsUnlocked);
	}

	/// <summary>Puts the Samsung store in Google Play's place on the kept managers.</summary>
	static InAppManager UseSamsung()
	{
		InAppManager manager = TestHost.Manager<InAppManager>();
		UnityEngine.Object.Destroy(manager.GetComponent<GooglePlayIAP>());
		SamsungIAP samsung = manager.gameObject.AddComponent<SamsungIAP>();
		// currentIAP is private, so it is set by reflection to the new component.
		typeof(InAppManager).GetField("currentIAP", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, samsung);
		return manager;
	}

	[Fact]
	public void SamsungRestoreFromSettingsWithNothingOwnedShowsItsEnd()
	{
		TestHost.Boot();
		// The swap happens before the splash, so the settings and shop screens opened later work
		// with the Samsung store.
		UseSamsung();
		TestHost.PastSplash();
		TestHost.Do("press OnOptions");
		TestHost.Do("press OnRestorePressed");
		// Boot calls IAPSamsung.TestReset and nothing is recorded afterwards, so this restore
		// finds nothing owned and must still reach the done text.
		TestHost.Do("press OnOK");
		Assert.Equal(Text("InAppRestoreDone"), TestHost.TextOf("txtNotification"));
	}

	[Fact]
	public void SamsungStoreQueriesFailsUnpaidAndRestores()
	{
		TestHost.Boot();
		InAppManager manager = UseSamsung();
		TestHost.PastSplash();
		TestHost.Do("press OnShop");
		Assert.True(manager.GetQueryStatus());
		Assert.Equal("$0.99", Price(3));

		ClickItem(3);
		Assert.Contains("STORE PURCHASE " + Id(3) + " FAILED: not paid", TestHost.Do("press OnOKNotification"));
		Assert.Equal(Text("InAppFailed"), TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnOKNotification");

		// A restore while a purchase waits fails; a restore afterwards grants the recorded purchase.
		Assert.True(manager.TryPurchase(4));
		manager.RestorePurchase();
		Assert.Equal(Text("InAppRestoreFailed"), TestHost.TextOf("txtNotification"));
		// The frames let the waiting purchase finish; product 4 is not recorded yet, so it ends on
		// the failure text.
		TestHost.Frames();
		Assert.Equal(Text("InAppFailed"), TestHost.TextOf("txtNotification"));
		TestHost.Do("press OnOKNotification");
		IAPSamsung.TestRecordPurchase(Id(4));
		TestHost.Do("press OnRestore");
		TestHost.Do("press OnOKNotification");
		Assert.True(Save.ukLevelsUnlocked);
		Assert.True(Checked(4));
	}

	[Fact]
	public void MoreGamesOpensTheOfferWallFromScoreAndShopScreens()
	{
		// The score panel shows more games or rate at random; seed 1 gives more games.
		TestHost.Boot();
		Engine.Seed(1);
		// Solving a free-play level brings up the score panel, where the seeded choice shows the
		// more-games button.
		Rails.FreePlayFile(Rails.Crossing);
		Rails.Play((int)GAMEMODE.FREEPLAY, 1, 1);
		Rails.SolveAll(null);
		Assert.Contains("TAPJOY OFFERS", TestHost.Do("press OnBtnMoreGames"));
		TestHost.Do("load Shop");
		Assert.Contains("TAPJOY OFFERS", TestHost.Do("press OnMoreGames"));
	}
}
