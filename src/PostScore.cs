/*
 * Sends a random test high score with fixed initials to a score service as a JSON POST when the
 * scene starts, then logs the final request state.
 */
using UnityEngine;
using System.Collections;
using System;

public class PostScore : MonoBehaviour
{
	
	bool _isBusy = false;
	int _advancedTimeout = 10;
	
	// test data
	string _initials = "ABC";
	int _highScore = 1337;
	
	string url = "http://scores.example:8000/Service.svc/";
	
	WebServiceProxy CreateProxy() {
		return this.gameObject.AddComponent<WebServiceProxy>();
	}
	
	void Start ()
	{
		// Overwrites the fixed test score with a random value from 1000 to 9998, because the int
		// overload of Range excludes its upper bound.
		_highScore = UnityEngine.Random.Range( 1000, 9999 );
		
		Hashtable scoreRecord = new Hashtable();
	   	scoreRecord.Add( "initials", _initials );
	   	scoreRecord.Add( "score", _highScore );
		string data = JSON.JsonEncode( scoreRecord );
		
		var svc = CreateProxy();
		svc.OnCompleted += HandleProxyPostScoreOnCompleted;
		Debug.Log( "Invoking 'Post your high score'." );
		svc.POST( url + "PostScore", data: data, requestTimeOut: _advancedTimeout );
	}
	
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Logs the final state and disposes the proxy, which removes the component that CreateProxy
	/// added.
	/// </summary>
	void HandleProxyPostScoreOnCompleted (object sender, WebServiceProxyResponseArgs e)
	{
		Debug.Log( "Response: [" + e.State + "]" );
		( (WebServiceProxy) sender ).Dispose();
		setBusy( false );
	}

	void setBusy( bool state ) {
		_isBusy = state;
	}
}
