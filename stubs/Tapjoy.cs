// Stand-in for the Tapjoy offer-wall plug-in (TapjoyPlugin, TapjoyViewType): connects, holds a balance of 0 unless a test sets it; callbacks on a later frame.
#pragma warning disable 0067
using System;
using UnityEngine;

public enum TapjoyViewType { OFFERWALL_AD }

/// <summary>
/// Connect always succeeds; GetTapPoints reports the balance; spending more than the balance fails;
/// ShowOffers prints "TAPJOY OFFERS" and its view closes at once (viewClosed).
/// </summary>
public static class TapjoyPlugin
{
	static int points;

	public static event Action connectCallSucceeded;
	public static event Action connectCallFailed;
	public static event Action<int> getTapPointsSucceeded;
	public static event Action getTapPointsFailed;
	public static event Action<int> spendTapPointsSucceeded;
	public static event Action spendTapPointsFailed;
	public static event Action<int> tapPointsEarned;
	public static event Action<TapjoyViewType> viewClosed;

	/// <summary>For tests only: sets the balance. Nothing else may call it.</summary>
	public static void TestSetPoints(int balance) { points = balance; }

	public static int Points { get { return points; } }

	public static void SetCallbackHandler(string handlerName) { }

	public static void RequestTapjoyConnect(string appId, string secretKey)
	{
		PluginCallbacks.Post(() => { if (connectCallSucceeded != null) connectCallSucceeded(); });
	}

	public static void GetTapPoints()
	{
		int balance = points;
		PluginCallbacks.Post(() => { if (getTapPointsSucceeded != null) getTapPointsSucceeded(balance); });
	}

	public static void SpendTapPoints(int amount)
	{
		if (amount < 0 || amount > points)
		{
			Engine.Print("TAPJOY SPEND " + amount + " FAILED: balance " + points);
			PluginCallbacks.Post(() => { if (spendTapPointsFailed != null) spendTapPointsFailed(); });
			return;
		}
		points -= amount;
		int balance = points;
		Engine.Print("TAPJOY SPEND " + amount + ": balance " + balance);
		PluginCallbacks.Post(() => { if (spendTapPointsSucceeded != null) spendTapPointsSucceeded(balance); });
	}

	public static void ShowOffers()
	{
		Engine.Print("TAPJOY OFFERS");
		PluginCallbacks.Post(() => { if (viewClosed != null) viewClosed(TapjoyViewType.OFFERWALL_AD); });
	}
}
