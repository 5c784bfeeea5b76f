/*
 * Connects the game to Facebook and Twitter through the Prime31 plugins and reports outcomes to
 * the rest of the game as EventsManager notifications. On start it initialises both services. With
 * a valid Facebook session it fetches the "me" graph object to read the user id and log into
 * GimmieBinding; otherwise it starts a Facebook login, and a successful login runs the same lookup
 * from sessionOpenedEvent. Post texts are kept in pendingPost and pendingTweet so a
 * reauthorization or a Twitter login that finishes later can send them. OnEnable attaches the
 * plugin event handlers and OnDisable removes exactly the same set, so a disabled controller
 * receives no plugin callbacks.
 */
using System;
using UnityEngine;
using Prime31;
using System.Collections.Generic;

public class SocialController : SingletonMonoBehaviour<SocialController> {


	/// <summary>
	/// Filled from the "id" entry of a "me" graph reply, and the same value is passed to
	/// GimmieBinding.GimmieLogin.
	/// </summary>
	public string fbUserId;

	/// <summary>
	/// Last message given to PostToFacebook, kept so reauthorizationSucceededEvent can publish it
	/// again.
	/// </summary>
	private string pendingPost;
	/// <summary>
	/// Last text given to PostToTwitter; OnTwitterLoginSucceeded posts it once the login dialog
	/// opened for a logged-out user succeeds.
	/// </summary>
	private string pendingTweet;
	
	//--Twitter
	private string twitterConsumerKey 		= "TWITTER_CONSUMER_KEY";
	private string twitterConsumerSecret 	= "TWITTER_CONSUMER_SECRET";
	
	// Use this for initialization
	void Start () 
	{
		//--FACEBOOK
        FacebookCombo.init();

		
		//--TWITTER
		TwitterCombo.init( twitterConsumerKey, twitterConsumerSecret );


		//--If there is still a valid Facebook session do a graph request to get the current user's ID
		if (FacebookCombo.isSessionValid())
		{			
			// The reply arrives later in this callback. On an error or a null result it returns
			// without a word, leaving fbUserId and the Gimmie login untouched.
			Facebook.instance.graphRequest( "me", HTTPVerb.GET, ( error, obj ) => {
				
				if( error != null )
					return;
				
				if( obj == null )
					return;
				
				// The reply is read as a string-keyed dictionary, and its "id" entry becomes the
				// id used for the Gimmie login.
				var dict = obj as Dictionary<string,object>;
				fbUserId = dict["id"].ToString();
				
				Debug.Log( "me Graph Request finished: " );
				Utils.logObject( obj );
				Debug.Log("Facebook user id " + fbUserId);
				
				GimmieBinding.GimmieLogin(fbUserId);
			});
		}
		else
		{
			// Without a valid session a login is started. Success raises sessionOpenedEvent, which
			// repeats the lookup above, and failure raises loginFailedEvent.
			FacebookCombo.login();
		}

	}
	
	public void OpenGimmie()
	{
	    GimmieBinding.GimmieRewards();
	}
	
	/// <summary>
	/// Passes the event name unchanged to GimmieBinding.
	/// </summary>
	public void EventGimmie( string ev)
	{
		GimmieBinding.GimmieTriggerEvent(ev);
	}


	#region Publish content
	/// <summary>
	/// The text is stored before posting so reauthorizationSucceededEvent can send it again; the
	/// result comes back in facebookPostCompletionHandler.
	/// </summary>
	public void PostToFacebook(string thePost)
	{
		pendingPost = thePost;
		Facebook.instance.postMessageWithLinkAndLinkToImage(pendingPost, "http://play.google.com/store/apps/details?id=com.example.trainlegend", "Train Legend", "http://images.example/trainlegend/icon.png", "Train Legend", new Action<string,object>(facebookPostCompletionHandler) );
	}

	/// <summary>
	/// Turns the post result into a SOCIALPOST notification: false, with the error logged, when
	/// error is non-null, and true otherwise, whatever result holds.
	/// </summary>
	private void facebookPostCompletionHandler( string error, object result )
	{
		if( error != null )
		{
			Debug.LogError( error );
			EventsManager.PostNotification(EventsManager.Event.SOCIALPOST, false);
		}
		else
		{
			EventsManager.PostNotification(EventsManager.Event.SOCIALPOST, true);
		}
	}
	
	/// <summary>
	/// With a logged-in account the tweet goes out at once. Otherwise only the login dialog opens,
	/// and the saved tweet is sent from OnTwitterLoginSucceeded.
	/// </summary>
	public void PostToTwitter(string tweet)
	{
		pendingTweet = tweet;
	    if( TwitterCombo.isLoggedIn() )
	        TwitterCombo.postStatusUpdate( tweet );
	    else
	        TwitterCombo.showLoginDialog();
	}
	
	//Called when Twitter login attempt succeeds (that is, when user presses 'Log In')
	public void OnTwitterLoginSucceeded(string message)
	{
		TwitterCombo.postStatusUpdate( pendingTweet );
	}
	
	//Called when Twitter login attempt fails (e.g. wrong username/pass, or user presses Cancel)
	public void OnTwitterLoginFailed(string message)
	{
		// A failed login means the saved tweet is never sent, so the post itself is reported as
		// failed.
		EventsManager.PostNotification(EventsManager.Event.TWITTERPOST, false);
	}

		
	#endregion


	#region FacebookEvents
	
	/// <summary>
	/// Each handler added here has a matching removal in OnDisable. Adding one without the other
	/// would leave the static plugin event holding this component after it is disabled.
	/// </summary>
	void OnEnable()
	{
		FacebookManager.sessionOpenedEvent += sessionOpenedEvent;
		FacebookManager.loginFailedEvent += loginFailedEvent;
		FacebookManager.dialogCompletedWithUrlEvent += dialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent += dialogFailedEvent;
		FacebookManager.graphRequestCompletedEvent += graphRequestCompletedEvent;
		FacebookManager.graphRequestFailedEvent += facebookCustomRequestFailed;
		FacebookManager.facebookComposerCompletedEvent += facebookComposerCompletedEvent;
		FacebookManager.reauthorizationFailedEvent += reauthorizationFailedEvent;
		FacebookManager.reauthorizationSucceededEvent += reauthorizationSucceededEvent;
		FacebookManager.shareDialogFailedEvent += shareDialogFailedEvent;
		FacebookManager.shareDialogSucceededEvent += shareDialogSucceededEvent;

        // Results of Twitter requests become TWITTERPOST notifications, and requestDidFinishEvent
        // counts as a successful post.
        TwitterManager.requestDidFinishEvent += OnTwitterPostSucceeded;
        TwitterManager.requestDidFailEvent += OnTwitterPostFailed;

		TwitterManager.loginSucceededEvent += OnTwitterLoginSucceeded;
		TwitterManager.loginFailedEvent += OnTwitterLoginFailed;
	}
	
	
	void OnDisable()
	{
		FacebookManager.sessionOpenedEvent -= sessionOpenedEvent;
		FacebookManager.loginFailedEvent -= loginFailedEvent;
		FacebookManager.dialogCompletedWithUrlEvent -= dialogCompletedWithUrlEvent;
		FacebookManager.dialogFailedEvent -= dialogFailedEvent;
		FacebookManager.graphRequestCompletedEvent -= graphRequestCompletedEvent;
		FacebookManager.graphRequestFailedEvent -= facebookCustomRequestFailed;
		FacebookManager.facebookComposerCompletedEvent -= facebookComposerCompletedEvent;
		FacebookManager.reauthorizationFailedEvent -= reauthorizationFailedEvent;
		FacebookManager.reauthorizationSucceededEvent -= reauthorizationSucceededEvent;
		FacebookManager.shareDialogFailedEvent -= shareDialogFailedEvent;
		FacebookManager.shareDialogSucceededEvent -= shareDialogSucceededEvent;

        TwitterManager.requestDidFinishEvent -= OnTwitterPostSucceeded;
        TwitterManager.requestDidFailEvent -= OnTwitterPostFailed;
		TwitterManager.loginSucceededEvent -= OnTwitterLoginSucceeded;
		TwitterManager.loginFailedEvent -= OnTwitterLoginFailed;
	}	
	
	
	
	//Called when Facebook session opened successfully
	void sessionOpenedEvent()
	{
		Debug.Log( "Successfully logged in to Facebook" );
		
		// Same lookup as in Start, run once a new session opens, so fbUserId and the Gimmie login
		// are set whichever way the user logged in.
		Facebook.instance.graphRequest( "me", HTTPVerb.GET, ( error, obj ) => {
			
			if( error != null )
				return;
			
			if( obj == null )
				return;
			
			var dict = obj as Dictionary<string,object>;
			fbUserId = dict["id"].ToString();

			Debug.Log( "me Graph Request finished: " );
			Utils.logObject( obj );
			Debug.Log("Facebook user id " + fbUserId);

			GimmieBinding.GimmieLogin(fbUserId);
		});
	}
	
	
	void loginFailedEvent( P31Error error )
	{
		Debug.Log( "Facebook login failed: " + error );
		
		// Listeners see a failed login as a failed SOCIALPOST, the same notification a failed post
		// sends.
		EventsManager.PostNotification(EventsManager.Event.SOCIALPOST, false);
	}
       
    //Called when Twitter post succeeds
    void OnTwitterPostSucceeded(object obj = null)
    {
		EventsManager.PostNotification(EventsManager.Event.TWITTERPOST, true);
        Debug.Log("Twitter post success");
    }

    //Called when Twitter post fails
    void OnTwitterPostFailed(string message)
    {
		EventsManager.PostNotification(EventsManager.Event.TWITTERPOST, false);
        Debug.Log("Twitter post failed: " + message);
    }
	
	//Called when a dialog completes and returns a URL to the app
	void dialogCompletedWithUrlEvent( string url )
	{
		Debug.Log( "dialogCompletedWithUrlEvent: " + url );
	}
	
	
	void dialogFailedEvent( P31Error error )
	{
		Debug.Log( "dialogFailedEvent: " + error );
		
		// Dialog failures also end as a failed SOCIALPOST.
		EventsManager.PostNotification(EventsManager.Event.SOCIALPOST, false);
	}
	
	
	void facebokDialogCompleted()
	{
		Debug.Log( "facebokDialogCompleted" );
	}
	
	
	// Called when a graph request finishes without an error
	void graphRequestCompletedEvent( object obj )
	{
		// Only logs; the user id is read in the per-request callbacks of the "me" lookups, not
		// here.
		Debug.Log( "graphRequestCompletedEvent" );
		Utils.logObject( obj );
	}
	
	
	void facebookCustomRequestFailed( P31Error error )
	{
		Debug.Log( "facebookCustomRequestFailed failed: " + error );
	}
	
	
	// this is called when the user cancels the dialog or when the post were successfully sent
	void facebookComposerCompletedEvent( bool didSucceed )
	{
		Debug.Log( "facebookComposerCompletedEvent did succeed: " + didSucceed );
	}
	
	
	void reauthorizationSucceededEvent()
	{
		// Resends pendingPost with the same link, title and image as PostToFacebook, and reports
		// through the same completion handler.
		Debug.Log( "reauthorizationSucceededEvent" );
		Facebook.instance.postMessageWithLinkAndLinkToImage(pendingPost, "http://play.google.com/store/apps/details?id=com.example.trainlegend", "Train Legend", "http://images.example/trainlegend/icon.png", "Train Legend", new Action<string,object>(facebookPostCompletionHandler) );
	}
	
	
	void reauthorizationFailedEvent( P31Error error )
	{
		Debug.Log( "reauthorizationFailedEvent: " + error );
		
		// A refused reauthorization means pendingPost is not resent, so it is reported as a failed
		// SOCIALPOST.
		EventsManager.PostNotification(EventsManager.Event.SOCIALPOST, false);
	}	
	
	void shareDialogFailedEvent( P31Error error )
	{
		// Share dialog results are only logged and send no notification.
		Debug.Log( "shareDialogFailedEvent: " + error );
	}
	
	
	void shareDialogSucceededEvent( Dictionary<string,object> dict )
	{
		Debug.Log( "shareDialogSucceededEvent" );
		Utils.logObject( dict );
	}	
	#endregion
	
}
