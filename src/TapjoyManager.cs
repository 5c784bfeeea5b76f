/*
 * Wraps the Tapjoy plugin: it connects at start, opens the offer wall, and reads or spends the
 * point balance, passing results to EventsManager and failures to InAppManager.IAPFailed.
 * isLoggedIn, set by the connect callbacks, gates every public request. isConnecting marks one
 * pending balance or spend request: ProcessingTransaction sets it and waits, the plugin's reply
 * callbacks clear it, and a second request made while it is set is refused instead of sent.
 */
using UnityEngine;
using System.Collections;

public class TapjoyManager : SingletonMonoBehaviour<TapjoyManager>
{
	/// <summary>
	/// True while ProcessingTransaction waits for a points reply; the get and spend callbacks clear
	/// it, which ends the wait.
	/// </summary>
	private bool isConnecting;
	/// <summary>
	/// Set only by the connect callbacks; until a connect succeeds, each public method reports a
	/// connection problem instead of calling the plugin.
	/// </summary>
	private bool isLoggedIn;
	#region register/unregister listeners
	private void OnEnable()
	{
		TapjoyPlugin.connectCallSucceeded += OnConnectSucceeded;
		TapjoyPlugin.connectCallFailed += OnConnectFailed;
		 
		TapjoyPlugin.getTapPointsSucceeded += OnGetTapPointsSucceeded;
		TapjoyPlugin.getTapPointsFailed += OnGetTapPointsFailed;
		 
		TapjoyPlugin.spendTapPointsSucceeded += OnSpendTapPointsSucceded;
		TapjoyPlugin.spendTapPointsFailed += OnSpendTapPointsFailed;
		 
		TapjoyPlugin.tapPointsEarned += OnPointsEarned;
		TapjoyPlugin.viewClosed += OnViewClosed;
		// Subscribed here so the more-games trigger opens the offer wall only while this component
		// is enabled.
		EventsManager.onMoreGames += ShowOfferWall;
	}
	 
	 
	private void OnDisable()
	{
		TapjoyPlugin.connectCallSucceeded -= OnConnectSucceeded;
		TapjoyPlugin.connectCallFailed -= OnConnectFailed;
		 
		TapjoyPlugin.getTapPointsSucceeded -= OnGetTapPointsSucceeded;
		TapjoyPlugin.getTapPointsFailed -= OnGetTapPointsFailed;
		 
		TapjoyPlugin.spendTapPointsSucceeded -= OnSpendTapPointsSucceded;
		TapjoyPlugin.spendTapPointsFailed -= OnSpendTapPointsFailed;
		 
		TapjoyPlugin.tapPointsEarned -= OnPointsEarned;
		TapjoyPlugin.viewClosed -= OnViewClosed;
		EventsManager.onMoreGames -= ShowOfferWall;
	}
	#endregion
	
	
	// Use this for initialization
	void Start ()
	{
		if(Application.platform == RuntimePlatform.Android) 
        {
            // On Android the calling thread is attached to the Java VM before the plugin's native
            // calls below.
            AndroidJNI.AttachCurrentThread();
        }


		isConnecting = false;
		isLoggedIn = false;
		// Tells the plugin which GameObject, by name, receives its callbacks.
		TapjoyPlugin.SetCallbackHandler(this.gameObject.name);
		
		Debug.Log ("Request to connect to Tapjoy");
		TapjoyPlugin.RequestTapjoyConnect("TAPJOY_APP_ID", "TAPJOY_SECRET_KEY");
	}
	
	void OnConnectSucceeded()
	{
		Debug.Log ("Connected to Tapjoy");
		isLoggedIn = true;
	}
	
	void OnConnectFailed()
	{
		Debug.LogError ("Cannot connect to Tapjoy");
		isLoggedIn = false;
	}
	
	#region didChance.../didFail...
	private void OnGetTapPointsSucceeded(int obj)
	{
        Debug.Log("You have " + obj + " Tapjoy points");
		// Clearing the flag lets ProcessingTransaction leave at its next poll without reporting a
		// timeout.
		isConnecting = false;

		EventsManager.TapjoyCheckPoints(obj);
	}
		
	private void OnGetTapPointsFailed()
	{
		Debug.LogError("Tapjoy failed to get points");
		isConnecting = false;
		
		// Failures go through the purchase failure path, and every failure in this class uses the
		// same -666 code.
		InAppManager.IAPFailed.Invoke ( -666, "InAppFailed" );
	}
	
	private void OnSpendTapPointsSucceded(int obj)
	{
		Debug.Log("Tapjoy spend points succeeded");
		isConnecting = false;

		EventsManager.TapjoySpentPoints();
	}
	
	private void OnSpendTapPointsFailed()
	{
		Debug.LogError("Tapjoy failed to spend points");
		isConnecting = false;
		
		InAppManager.IAPFailed.Invoke ( -666, "InAppFailed" );
	}
	
	private void OnPointsEarned(int obj)
	{
		Debug.Log(obj + " Tapjoy points earned!");
		
		// Earned points are forwarded without touching isConnecting, so a pending transaction
		// keeps waiting.
		EventsManager.TapjoyEarnPoints(obj);
	}
	
	private void OnViewClosed(TapjoyViewType viewType)
	{
		Debug.LogError("Tapjoy is closing view: " + viewType.ToString());
		// Closing the offer wall refreshes the balance so points earned there are reported through
		// TapjoyCheckPoints, unless a transaction waits, whose reply the refresh would end.
		if (!isConnecting) TapjoyPlugin.GetTapPoints();
	}
	#endregion
	
	public void ShowOfferWall ()
	{
		if (isLoggedIn)
		{
			TapjoyPlugin.ShowOffers();
		}
		else
		{
			Debug.LogError("Please login into Tapjoy first");
			InAppManager.IAPFailed.Invoke ( -666, "Tapjoy connection problem" );
		}
	}
	
	public void CheckPoints ()
	{
		if (isLoggedIn)
		{
			// Sent only when no transaction waits; the busy case is rejected by ProcessingTransaction.
			if (!isConnecting) TapjoyPlugin.GetTapPoints();
			// Started even when a request is pending. In that case the coroutine finds
			// isConnecting set and fails with the busy message instead of waiting.
			StartCoroutine("ProcessingTransaction", 30f);
		}
		else
		{
			Debug.LogError("Please login into Tapjoy first");
			InAppManager.IAPFailed.Invoke ( -666, "Tapjoy connection problem" );
		}
	}
	
	public void SpendPoints (int pointsToSpend)
	{
		if (isLoggedIn)
		{
			// Same guard as CheckPoints: when busy the spend is not sent, and the coroutine
			// reports the conflict.
			if (!isConnecting) TapjoyPlugin.SpendTapPoints(pointsToSpend);
			StartCoroutine("ProcessingTransaction", 30f);
		}
		else
		{
			Debug.LogError("Please login into Tapjoy first");
			InAppManager.IAPFailed.Invoke ( -666, "Tapjoy connection problem" );
		}
	}
	
	/// <summary>
	/// Unity runs the part before the first yield as soon as the coroutine starts, so isConnecting
	/// is set before the caller returns. It then polls every 0.33 seconds until a callback clears
	/// the flag or timeout seconds pass; with the 30 that callers pass, that is about 91 polls.
	/// </summary>
	IEnumerator ProcessingTransaction (float timeout)
	{
		if (!isConnecting)
		{
			isConnecting = true;
			
			float startTime = Time.time;
			while (isConnecting && (Time.time - startTime) < timeout ) 
			{
				yield return new WaitForSeconds (0.33f);
			}
		}
		else
		{
			InAppManager.IAPFailed(-666, "Tapjoy is being used by another process");
			yield break;
		}
		
		// A flag still set after the loop means no reply came in time. Clearing it reports the
		// timeout and lets later requests run.
		if (isConnecting)
		{
			InAppManager.IAPFailed.Invoke ( -666, "Timeout occured" );
			isConnecting = false;
		}
	}
}
