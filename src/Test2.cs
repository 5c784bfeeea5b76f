using UnityEngine;
using System;
using System.Collections;

public class Test2 : MonoBehaviour {
	
	public Texture MeltatorTexture;
	public Texture WWWTexture;
	
	private GUIStyle _boldFont = new GUIStyle();
	private GUIStyle _boldFontSmall = new GUIStyle();
	private EnumOps _opsWindow;
	private Vector2 _scrollPosition = Vector2.zero;
	private Vector2 _scrollPositionAbout = Vector2.zero;
	private string _consoleOutput = string.Empty;
	private string _inputText = "admin";
	private string _initials = "AAA";
	private int _highScore = 10000;
	private string _aboutTextBold = "RESTfulWWW is and implementation of HTTP GET and POST actions.  The asset includes server and client source code, giving you an end-to-end solution, ready to run in minutes.";
	private string _aboutText = "The included sample server is developed using Microsoft WCF technology and exposed as a HTTP endpoint.  The implementation includes custom message inspector behavior giving you access to incoming and outgoing HTTP headers.  For more information on WCF and REST please visit the pages listed below.";
	private float smallWindowWidth;
	private Rect windowLogoRect;
	private Rect window200rect;
	private Rect window300rect;
	private Rect window400rect;
	private int _advancedTimeout = 10;
	private DateTime _chatRetrievalTimestamp;
	private string _chatNick = "guest";
	private bool _chatDisabled = false;
	private string _chatMessage = string.Empty;
	private string _chatMessagePosted = string.Empty;
	private string _chatWindow = string.Empty;
	private Vector2 _chatScrollPosition = Vector2.zero;
	private float _chatReceiveTimeout = 7.0f;
	private bool _isChatBusy = false;
	private bool _isChatInitialized = false;
	private bool _processChatMessageSent = false;
	private System.Diagnostics.Stopwatch _chatRecieveTimer = new System.Diagnostics.Stopwatch();
	
	public Texture [] BusyTexture;
	private int _currentFrame = 0;
	private int _maxFrame;
	private float _advanceFrameDelay= 0.05f;
	private float _advanceFrameDelayed = 0.0f;
	private bool _isBusy = false;
	private string url = @"http://webservice.example:8000/Service.svc/";
	private string _cost = "$35";
	private bool _costSuggested = false;
	private bool _showThanks = false;
	
	private Texture getCurrentFrame() {
		return BusyTexture[_currentFrame];
	}
	
	/// <summary>
	/// The busy animation advances one frame each time more than 0.05 s has built up, then wraps to
	/// frame 0 after the last texture.
	/// </summary>
	private void advanceFrame()
	{
		_advanceFrameDelayed+=Time.deltaTime;
		if (_advanceFrameDelayed > _advanceFrameDelay){
			_currentFrame++;
			if (_currentFrame > _maxFrame){
				_currentFrame = 0;
			}
			_advanceFrameDelayed = 0.0f;
		}
	}

	private void setBusy(bool state)
	{
		_isBusy = state;
	}
	
	private void setChatBusy(bool state)
	{
		_isChatBusy = state;
	}

	/// <summary>
	/// Each request adds a new proxy component to this object. The handlers dispose of it via the
	/// sender once they have finished with it.
	/// </summary>
	private WebServiceProxy CreateProxy()
	{
		return this.gameObject.AddComponent<WebServiceProxy>();
	}

	/// <summary>
	/// No handler runs for a request that did not start, so its proxy is disposed and busy cleared here.
	/// </summary>
	private void releaseUnstarted(WebServiceProxy proxy)
	{
		if(proxy.State != EnumWebServiceProxyState.STARTED) {
			proxy.Dispose();
			setBusy(false);
		}
	}

	private void writeWelcomeMessage()
	{
		writeConsole("Welcome to the Web Services Connectivity Kit.", false);
		writeConsole("Select a service operation to perform.", false);
		writeConsole(string.Empty, false);
	}
	
	/// <summary>
	/// New lines are prepended, so the console shows the newest entry first. Pass false for blank
	/// separator lines or fixed text.
	/// </summary>
	private void writeConsole(string t, bool timestamp = true)
	{
		DateTime _now = DateTime.Now;
		if(timestamp)
		{
			t = _now.ToString() + ": " + t;
		}
		// The console text grows without bound until Clear is pressed.
		_consoleOutput = t + "\r\n" + _consoleOutput;
	}

	private void Start()
	{
		_boldFont.fontStyle = FontStyle.Bold;
		_boldFontSmall.fontStyle = FontStyle.Bold;
		_boldFontSmall.fontSize = 10;
		// This assumes at least one busy texture is assigned. With an empty array _maxFrame is -1,
		// and indexing in getCurrentFrame would fail.
		_maxFrame = BusyTexture.Length - 1;
		
		// Layout rects are computed once from the screen size at start and are not recomputed if
		// the screen is resized.
		smallWindowWidth = Screen.width/2 - 20;
		windowLogoRect = new Rect(10, 10, smallWindowWidth, 120);
		window200rect = new Rect(10, 120, smallWindowWidth, 250);
		window300rect = new Rect(Screen.width/2 + 10, 10, smallWindowWidth, 360);
		window400rect = new Rect(10, 380, Screen.width - 20, 180);
		
		writeWelcomeMessage();
	}
	
	private void Update()
	{
		advanceFrame();
	}
	
	private void OnGUI() {
		
		GUILayout.BeginArea(windowLogoRect);
		GUILayout.BeginHorizontal();
		GUILayout.Label(MeltatorTexture, GUILayout.Width(smallWindowWidth/2), GUILayout.Height(120));
		GUILayout.Label(WWWTexture, GUILayout.Width(smallWindowWidth/2), GUILayout.Height(120));
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		GUILayout.BeginArea(window200rect);
        // Each window is drawn inside an area with the same rect, and WindowFunc chooses its
        // contents by window id.
        GUILayout.Window(200, window200rect, WindowFunc,
            "Service Operations"
        );
		GUILayout.EndArea();
		
		GUILayout.BeginArea(window300rect);
        GUILayout.Window(300, window300rect, WindowFunc,
            "Web Service Connectivity Kit"
        );
		GUILayout.EndArea();
		
		GUILayout.BeginArea(window400rect);
        GUILayout.Window(400, window400rect, WindowFunc,
            "Console"
        );
		GUILayout.EndArea();
	}

    /// <summary>
    /// Ids 200, 300 and 400 must match the ids passed to GUILayout.Window in OnGUI. Any other id
    /// draws nothing.
    /// </summary>
    private void WindowFunc(int windowId) {
		switch(windowId) {
			case 200:
				showOps();
				break;
			case 300:
				showAbout();
				break;
			case 400:
				showConsole();
				break;
		}
    }
	
	public void hideThanks() {
		_showThanks = false;
	}
	
	public void suggsetPrice() {
		setBusy(true);
		WebServiceProxy proxy = CreateProxy();
		// The handler is attached before POST is called, so even an immediate completion reaches
		// it.
		proxy.OnCompleted += HandleProxyPriceOnCompleted;
	
		// Make sure to add the OnCompleted event listener before making another request
		writeConsole(string.Empty, false);
		writeConsole("Sending price suggestion.");
		// An empty price field is sent as "$0" rather than an empty body.
		if(string.IsNullOrEmpty(_cost)) 
		{
			_cost = "$0";
		}
		
		// Make sure to add the OnCompleted event listener before making another request
		EnumWebServiceProxyState proxyResponseState = proxy.POST(url + "SuggestPrice", _cost);
		// When the request fails to start, no completion handler runs, so the thanks message
		// never appears.
		if(proxyResponseState != EnumWebServiceProxyState.STARTED)
			writeConsole("Unable to suggest price.  " + proxyResponseState.ToString());
		releaseUnstarted(proxy);
	}
	
	private void showAbout()
	{
		
		GUILayout.Space(15);
		GUILayout.BeginHorizontal();
		if(_isBusy) {
			GUILayout.Label(getCurrentFrame(), GUILayout.Height(50) );
		}
		GUILayout.FlexibleSpace();
		GUILayout.Label("Version 1.0", GUILayout.Height(50) );
		if(GUILayout.Button("Visit Asset Store", GUILayout.Width(130))) 
		{
			Application.OpenURL("http://unity3d.com/unity/asset-store/");
		}
		GUILayout.EndHorizontal();
		
		if(!_costSuggested)
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("What is a fair cost of this asset?");
			_cost = GUILayout.TextField(_cost, GUILayout.Width (60));
			if(GUILayout.Button("Suggest Cost"))
			{
				suggsetPrice();
			}
			GUILayout.EndHorizontal();
		}
		else if(_showThanks)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("Thank you for your suggestion.");
			GUILayout.EndHorizontal();
		}
		else {
			GUILayout.BeginHorizontal();
			GUILayout.Label("  ");
			GUILayout.EndHorizontal();
		}
		
		GUILayout.Space(15);
		GUILayout.BeginVertical();
		_scrollPositionAbout = GUILayout.BeginScrollView(_scrollPositionAbout, false, false);
		GUILayout.Label(_aboutTextBold + "\r\n\r\n" + _aboutText);
		GUILayout.EndScrollView();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("REST", GUILayout.Width(100))) 
		{
			Application.OpenURL("http://blog.example/rest/rest-in-wcf-part-i-rest-overview/");
		}
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("WCF", GUILayout.Width(100))) 
		{
			Application.OpenURL("http://blogs.example/archive/2011/03/14/wcf-extensibility.aspx");
		}
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("Support", GUILayout.Width(100)))
		{
			Application.OpenURL("http://forum.unity3d.com/threads/146916-RESTfulWWW-Web-Service-Kit-(in-game-chat-highscore-leaderboard-and-more!)");
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}
	
	private void writeChat( string nick, string msg )
	{
		_chatWindow = nick + ": " + msg + "\r\n" + _chatWindow;
	}
	
	public void sendChatMessage()
	{
		// Cancelling pending polls before sending keeps a receive from starting while the post is
		// running. The send handler restarts polling after 11 seconds.
		CancelInvoke("receiveChatMessages");
		
		setChatBusy(true);
		WebServiceProxy proxy = CreateProxy();
		proxy.OnCompleted += HandleProxyChatSendOnCompleted;
	
		// Make sure to add the OnCompleted event listener before making another request
		writeConsole(string.Empty, false);
		writeConsole("Sending chat message.");
		
		// marshall our message into our required object format
		Hashtable cm = new Hashtable();
		cm.Add("nick", _chatNick);
		// Single quotes are replaced with '^' before encoding. Anything that reads these messages
		// back sees '^' in place of each apostrophe.
		cm.Add("message", _chatMessage.Replace("'","^"));
		// The last-check stamp uses a fixed 12-hour format with AM/PM, matching the format of the
		// GetChatMessages body and the server-time log line.
		cm.Add("lastcheck", _chatRetrievalTimestamp.ToString("MM/dd/yyyy hh:mm:ss.fff tt"));
		string _hashJson = JSON.JsonEncode(cm);
		
		// Make sure to add the OnCompleted event listener before making another request
		EnumWebServiceProxyState proxyResponseState = proxy.POST(url + "PostChatMessage", _hashJson);
		// No send handler runs when the POST did not start, so the proxy is disposed, busy
		// cleared and polling restarted here, and the typed text is kept.
		if(proxyResponseState != EnumWebServiceProxyState.STARTED) {
			writeConsole("Chat message NOT posted.  " + proxyResponseState.ToString());
			proxy.Dispose();
			setChatBusy(false);
			Invoke("receiveChatMessages", _chatReceiveTimeout);
			return;
		}
		
		// The message box is cleared once the POST has started.
		_chatMessagePosted = _chatMessage;
		_chatMessage = string.Empty;
	}
	
	public void receiveChatServerTimeStamp()
	{
		setChatBusy(true);
		WebServiceProxy proxy = CreateProxy();
		proxy.OnCompleted += HandleProxyChatReceiveTsOnCompleted;
	
		// Make sure to add the OnCompleted event listener before making another request
		writeConsole(string.Empty, false);
		writeConsole("Receiving server time, since your clock is not my clock.");
		
		// Make sure to add the OnCompleted event listener before making another request
		writeConsole("Request Status: " + proxy.GET(url + "GetServerTime", _chatReceiveTimeout));
		// No handler runs when the GET did not start, so chat is disabled here as on a failed
		// reply.
		if(proxy.State != EnumWebServiceProxyState.STARTED) {
			proxy.Dispose();
			_chatDisabled = true;
			writeConsole("Failed to get server time. Chat is disabled!");
			setChatBusy(false);
		}
	}
	
	public void receiveChatMessages()
	{
		// While a send or time request is running, this tick is pushed back by the current timeout
		// instead of starting a second chat request.
		if(_isChatBusy) {
			Invoke("receiveChatMessages", _chatReceiveTimeout);
			return;
		}
		
		setChatBusy(true);
		WebServiceProxy proxy = CreateProxy();
		proxy.OnCompleted += HandleProxyChatReceiveOnCompleted;
	
		_chatRecieveTimer.Reset();
		_chatRecieveTimer.Start();
		
		// Make sure to add the OnCompleted event listener before making another request
		// When the POST did not start no handler reschedules the poll, so it is done here.
		if(proxy.POST(url + "GetChatMessages", _chatRetrievalTimestamp.ToString("MM/dd/yyyy hh:mm:ss.fff tt"), null, _chatReceiveTimeout) != EnumWebServiceProxyState.STARTED) {
			proxy.Dispose();
			setChatBusy(false);
			Invoke("receiveChatMessages", _chatReceiveTimeout);
		}
	}
	
	private void parseChatMessageHistory(string text)
	{
		if(string.IsNullOrEmpty(text)) {
			return;
		}
		
		try {
			// The reply must be a JSON object with a "Message" array and a "ServerTime" string.
			// Any cast, parse or null failure is logged and the rest of the reply is dropped.
			Hashtable result = (Hashtable)JSON.JsonDecode(text);
			ArrayList msgs = result["Message"] as ArrayList;
			string _serverTime = (string)result["ServerTime"];
			// The server's time replaces the local stamp, so the next request asks only for
			// messages newer than this reply.
			_chatRetrievalTimestamp = DateTime.Parse(_serverTime);
			
			// Each message is prepended in array order, so the last item in the array ends up at
			// the top of the chat window.
			foreach( Hashtable message in msgs ) {
				writeChat( (string)message["Nick"], (string)message["Msg"] );
			}
		}
		catch(Exception ex) { 
			Debug.Log(ex.Message);
		}
	}
	
	private void HandleProxyChatReceiveTsOnCompleted(object sender, WebServiceProxyResponseArgs e)
	{
		try {
			writeConsole("Response: [" + e.State.ToString() + "]");
			if(e.State == EnumWebServiceProxyState.COMPLETED) {
				// Backslashes are stripped and double quotes become spaces, so a JSON string such
				// as "\"...\"" reduces to text DateTime.Parse can read. The leftover spaces are
				// tolerated by Parse.
				string _serverTime = e.Response.text.Replace("\\", string.Empty).Replace('"',' ');
				_chatRetrievalTimestamp = DateTime.Parse(_serverTime);
				writeConsole("Server time is: " + _chatRetrievalTimestamp.ToString("MM/dd/yyyy hh:mm:ss.fff tt") + " A1");
				// The first message poll is queued only after a server time is known. On failure
				// chat stays disabled and no polling starts.
				Invoke("receiveChatMessages", 1.0f);
			} else {
				_chatDisabled = true;
				writeConsole("Failed to get server time. Chat is disabled!");
			}
		} catch(Exception ex) {
			_chatDisabled = true;
			writeConsole(ex.Message);
			writeConsole("Failed to get server time. Chat is disabled!");
		}
		// Remove the HandleProxyOnCompleted from the event listener after done w/ using proxy. This is not necessary if you destroy it at this point.
		((WebServiceProxy)sender).Dispose();
		setChatBusy(false);
	}
	
	private void HandleProxyChatReceiveOnCompleted(object sender, WebServiceProxyResponseArgs e)
	{
		// calculate our timeout for next send message request to avoid thread deadlock for the next message to get through.
		_chatRecieveTimer.Stop();
		// ElapsedMilliseconds / 1000 is integer division, so the Ceiling is a no-op and the result
		// is whole seconds truncated plus one. For example, 2300 ms gives 2 + 1 = 3 seconds, and
		// 800 ms gives 0 + 1 = 1 second.
		_chatReceiveTimeout = (float)System.Math.Ceiling((decimal)(_chatRecieveTimer.ElapsedMilliseconds / 1000)) + 1.0f;
		
		if(e.State != EnumWebServiceProxyState.COMPLETED) {
			writeConsole("Chat Receive Response: [" + e.State.ToString() + "]");
			// A failed receive waits one extra second before the next poll, so a 2300 ms failure
			// schedules the next poll after 4 seconds.
			_chatReceiveTimeout += 1.0f;
		} else {
			parseChatMessageHistory(e.Response.text);
		}
		
		// Remove the HandleProxyOnCompleted from the event listener after done w/ using proxy. This is not necessary if you destroy it at this point.
		((WebServiceProxy)sender).Dispose();
		setChatBusy(false);
		// Polling reschedules itself only from this handler, after chat busy is cleared. The next
		// call therefore does not hit the busy branch and requeue itself.
		Invoke("receiveChatMessages", _chatReceiveTimeout);
	}
	
	private void HandleProxyChatSendOnCompleted(object sender, WebServiceProxyResponseArgs e)
	{
		// The send reply is parsed before its state is checked. A failed send with empty text
		// returns early inside the parser, and a timed-out or cancelled send has no reply.
		if(e.Response != null)
			parseChatMessageHistory(e.Response.text);
		
		if(e.State != EnumWebServiceProxyState.COMPLETED) {
			writeConsole("Chat Send Response: [" + e.State.ToString() + "]");
		}
		
		// Remove the HandleProxyOnCompleted from the event listener after done w/ using proxy. This is not necessary if you destroy it at this point.
		((WebServiceProxy)sender).Dispose();
		setChatBusy(false);
		// Polling resumes 11 seconds after a send, whatever the outcome of the send.
		Invoke("receiveChatMessages", 11.0f);
	}
	
	private void showConsole()
	{
		
		GUILayout.BeginVertical();
		_scrollPosition = GUILayout.BeginScrollView(_scrollPosition, false, true);
		GUILayout.Label(_consoleOutput);
		GUILayout.EndScrollView();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("Clear", GUILayout.Width(100))) 
		{
			_consoleOutput = string.Empty;
			writeWelcomeMessage();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
	}
	
	private void showOps()
	{
		
		if(_opsWindow == EnumOps.SCORE) {
			
			GUILayout.Space(25);
			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal();
			GUILayout.Label("Initials:", GUILayout.Width (60));
			_initials = GUILayout.TextField(_initials, GUILayout.Width (smallWindowWidth/2 - 80));
			GUILayout.FlexibleSpace();
			GUILayout.Label("Score:", GUILayout.Width (60));
			string scoreText = _highScore.ToString();
			scoreText = GUILayout.TextField(scoreText, GUILayout.Width (smallWindowWidth/2 - 80));
			// TryParse overwrites result even on failure, so _highScore is assigned only when
			// parsing succeeds. Non-numeric input keeps the previous score.
			int result = _highScore;
			if(int.TryParse(scoreText, out result)) {
				_highScore = result;
			}
			GUILayout.EndHorizontal();
			
			if(GUILayout.Button("Post your high score.")) {
			
				setBusy(true);
				
				// Empty initials are posted as "BBB".
				if(string.IsNullOrEmpty(_initials)) _initials = "BBB";
				
				// marshall our message into our required object format
				Hashtable data = new Hashtable();
				data.Add("initials", _initials);
				data.Add("score", _highScore);
				string _hashJson = JSON.JsonEncode(data);
				
				WebServiceProxy proxy = CreateProxy();
				proxy.OnCompleted += HandleProxyPostScoreOnCompleted;
		
				// Make sure to add the OnCompleted event listener before making another request
				writeConsole(string.Empty, false);
				writeConsole("Invoking 'Post your high score'.");
				
				// Make sure to add the OnCompleted event listener before making another request
				writeConsole("Request Status: " + proxy.POST(url + "PostScore", _hashJson, null, _advancedTimeout));
				releaseUnstarted(proxy);
			}
			if(GUILayout.Button("Get the last 10 posted scores.")) {
				
				setBusy(true);
				
				WebServiceProxy proxy = CreateProxy();
				proxy.OnCompleted += HandleProxyGetScoreOnCompleted;
		
				// Make sure to add the OnCompleted event listener before making another request
				writeConsole(string.Empty, false);
				writeConsole("Invoking 'Get last 10 scores'.");
				
				// Make sure to add the OnCompleted event listener before making another request
				writeConsole("Request Status: " + proxy.GET(url + "Get10Scores", _advancedTimeout));
				releaseUnstarted(proxy);
			}
			
			GUILayout.EndVertical();
			GUILayout.Space(15);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("Advanced ...", GUILayout.Width(130))) 
			{
				_opsWindow = EnumOps.ADVANCED;
			}
			if(GUILayout.Button("Chat ...", GUILayout.Width(130))) 
			{
				_opsWindow = EnumOps.CHAT;
			}
			GUILayout.EndHorizontal();
		} else if(_opsWindow == EnumOps.ADVANCED) {
			GUILayout.BeginHorizontal();
			GUILayout.Label("Input:");
			_inputText = GUILayout.TextField(_inputText);
			GUILayout.EndHorizontal();
			GUILayout.BeginVertical();
			if(GUILayout.Button("Get data from service.")) {
				setBusy(true);
				WebServiceProxy proxy = CreateProxy();
				proxy.OnCompleted += HandleProxyGetDataOnCompleted;
		
				// Make sure to add the OnCompleted event listener before making another request
				writeConsole(string.Empty, false);
				writeConsole("Invoking 'Get data from service'.");
				
				// Make sure to add the OnCompleted event listener before making another request
				writeConsole("Request Status: " + proxy.GET(url + "GetData", _advancedTimeout));
				releaseUnstarted(proxy);
			}
			if(GUILayout.Button("Post data to service.")) {
				setBusy(true);
				WebServiceProxy proxy = CreateProxy();
				proxy.OnCompleted += HandleProxyPostDataOnCompleted;
		
				// Make sure to add the OnCompleted event listener before making another request
				writeConsole(string.Empty, false);
				writeConsole("Invoking 'Post data to service'.");
				
				// Make sure to add the OnCompleted event listener before making another request
				writeConsole("Request Status: " + proxy.POST(url + "PostData", _inputText, null, _advancedTimeout));
				releaseUnstarted(proxy);
			}
			if(GUILayout.Button("Post data to service and return it.")) {
				setBusy(true);
				WebServiceProxy proxy = CreateProxy();
				proxy.OnCompleted += HandleProxyPostDataAndReturnOnCompleted;
		
				// Make sure to add the OnCompleted event listener before making another request
				writeConsole(string.Empty, false);
				writeConsole("Invoking 'Post data to service and return it'.");
				
				// Make sure to add the OnCompleted event listener before making another request
				writeConsole("Request Status: " + proxy.POST(url + "PostDataAndReturn", _inputText, null, _advancedTimeout));
				releaseUnstarted(proxy);
			}	
			if(GUILayout.Button("Post data to service using custom headers only.")) {
				setBusy(true);
				
				// Create custom headers
				Hashtable headers = new Hashtable();
				// The user name is sent only as a header, trimmed of surrounding spaces. The body
				// is the literal text "null".
				headers.Add("X-AUTH-USER", _inputText.Trim());
				
				WebServiceProxy proxy = CreateProxy();
				proxy.OnCompleted += HandleProxyLoginOnCompleted;
		
				// Make sure to add the OnCompleted event listener before making another request
				writeConsole(string.Empty, false);
				writeConsole("Invoking 'Post data to service using custom headers only'.");
				
				// Make sure to add the OnCompleted event listener before making another request
				writeConsole("Request Status: " + proxy.POST(url + "Login", "null", headers, _advancedTimeout));
				releaseUnstarted(proxy);
			}		
			
			GUILayout.EndVertical();
			GUILayout.Space(15);
			GUILayout.BeginHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("Timeout (s):");
			string timeoutText = _advancedTimeout.ToString();
			timeoutText = GUILayout.TextField(timeoutText, GUILayout.Width (50));
			int result = _advancedTimeout;
			// Only positive whole seconds are accepted. Zero, negative or non-numeric input keeps
			// the previous timeout.
			if(int.TryParse(timeoutText, out result) && result > 0) {
				_advancedTimeout = result;
			}
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("High Scores ...", GUILayout.Width(130))) 
			{
				_opsWindow = EnumOps.SCORE;
			}
			if(GUILayout.Button("Chat ...", GUILayout.Width(130))) 
			{
				_opsWindow = EnumOps.CHAT;
			}
			GUILayout.EndHorizontal();
		} else if(_opsWindow == EnumOps.CHAT) {
			
			// This branch runs inside OnGUI, which can fire several times per frame. The flag
			// limits the server-time request to the first time the chat view is drawn.
			if(!_isChatInitialized) {
				writeConsole("Initializing Chat...");
				receiveChatServerTimeStamp();
				_isChatInitialized = true;
			}
			GUILayout.BeginHorizontal();
			GUILayout.Label("Nick:", GUILayout.Width (60));
			_chatNick= GUILayout.TextField(_chatNick, GUILayout.Width (smallWindowWidth/2 - 80));
			GUILayout.FlexibleSpace();
			if(_isChatBusy) {
				GUILayout.Label(getCurrentFrame(), GUILayout.Height(20) );
			}
			// This shows the current poll interval, which the receive handler adjusts after each
			// poll.
			GUILayout.Label(_chatReceiveTimeout.ToString() + "s");
			GUILayout.EndHorizontal();
			
			GUILayout.BeginVertical();
			_chatScrollPosition = GUILayout.BeginScrollView(_chatScrollPosition, false, true);
			GUILayout.Label(_chatWindow);
			GUILayout.EndScrollView();
			GUILayout.BeginHorizontal();
			GUILayout.Label("Message:", GUILayout.Width (60));
			_chatMessage = GUILayout.TextField(_chatMessage, GUILayout.Width (smallWindowWidth - 150));
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("Send", GUILayout.Width (50))) 
			{
				if(!_isChatBusy && !_chatDisabled) {
					if(!string.IsNullOrEmpty(_chatMessage) && !string.IsNullOrEmpty(_chatNick)) {
						sendChatMessage();
					} else {
						writeConsole(string.Empty, true);
						writeConsole("Chat message NOT posted.  Either nick or message is empty.");
					}
				}
			}
			GUILayout.EndHorizontal();
			
			GUILayout.EndVertical();
			GUILayout.Space(15);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("Advanced ...", GUILayout.Width(130))) 
			{
				_opsWindow = EnumOps.ADVANCED;
			}
			if(GUILayout.Button("High Scores ...", GUILayout.Width(130))) 
			{
				_opsWindow = EnumOps.SCORE;
			}
			GUILayout.EndHorizontal();
			
		}
	}
	
	private void HandleProxyPriceOnCompleted(object sender, WebServiceProxyResponseArgs e)
	{
		writeConsole("Response: [" + e.State.ToString() + "]");
		// Remove the HandleProxyOnCompleted from the event listener after done w/ using proxy. This is not necessary if you destroy it at this point.
		((WebServiceProxy)sender).Dispose();
		setBusy(false);
		// Once a suggestion is received, the price input is hidden for good. The thanks text
		// clears 3 seconds later. A failed suggestion keeps the input for another try.
		if(e.State == EnumWebServiceProxyState.COMPLETED) {
			_costSuggested = true;
			_showThanks = true;
			Invoke("hideThanks", 3.0f);
		}
	}
	
	private void HandleProxyPostScoreOnCompleted(object sender, WebServiceProxyResponseArgs e)
	{
		writeConsole("Response: [" + e.State.ToString() + "]");
		// Remove the HandleProxyOnCompleted from the event listener after done w/ using proxy. This is not necessary if you destroy it at this point.
		((WebServiceProxy)sender).Dispose();
		setBusy(false);
	}
	
	private void HandleProxyGetScoreOnCompleted(object sender, WebServiceProxyResponseArgs e)
	{
		writeConsole("Response: [" + e.State.ToString() + "]");
		
		// The reply must be an object with a "Score" array of entries holding "Initials" and
		// "Score1". Any malformed reply is silently ignored.
		try {
			Hashtable result = (Hashtable)JSON.JsonDecode(e.Response.text);
			ArrayList scores = result["Score"] as ArrayList;
			foreach( Hashtable score in scores ) {
				writeConsole(score["Initials"] + " scored " + score["Score1"]);
			}
		}
		catch { }
		
		// Remove the HandleProxyOnCompleted from the event listener after done w/ using proxy. This is not necessary if you destroy it at this point.
		((WebServiceProxy)sender).Dispose();
		setBusy(false);
	}
		
	private void HandleProxyLoginOnCompleted(object sender, WebServiceProxyResponseArgs e)
	{
		writeConsole("[" + e.State.ToString() + "]");
		if(e.State == EnumWebServiceProxyState.COMPLETED) {
			// On success the answer is read from the X-AUTH-RESPONSE response header rather than
			// the body.
			writeConsole("Response: " + e.Response.responseHeaders["X-AUTH-RESPONSE"]);
		}
		else if(e.State == EnumWebServiceProxyState.ERROR) {
			writeConsole("Error: " + e.Response.error);
		}
		// Remove the HandleProxyOnCompleted from the event listener after done w/ using proxy. This is not necessary if you destroy it at this point.
		((WebServiceProxy)sender).Dispose();
		setBusy(false);
	}
		
	private void HandleProxyPostDataAndReturnOnCompleted(object sender, WebServiceProxyResponseArgs e)
	{
		writeConsole("[" + e.State.ToString() + "]");
		if(e.State == EnumWebServiceProxyState.COMPLETED) {
			writeConsole("Response: " + e.Response.text);
		}
		// Remove the HandleProxyOnCompleted from the event listener after done w/ using proxy. This is not necessary if you destroy it at this point.
		((WebServiceProxy)sender).Dispose();
		setBusy(false);
	}
		
	private void HandleProxyPostDataOnCompleted(object sender, WebServiceProxyResponseArgs e)
	{
		writeConsole("Response: [" + e.State.ToString() + "]");
		// Remove the HandleProxyOnCompleted from the event listener after done w/ using proxy. This is not necessary if you destroy it at this point.
		((WebServiceProxy)sender).Dispose();
		setBusy(false);
	}
		
	private void HandleProxyGetDataOnCompleted(object sender, WebServiceProxyResponseArgs e)
	{
		writeConsole("[" + e.State.ToString() + "]");
		if(e.State == EnumWebServiceProxyState.COMPLETED) {
			writeConsole("Response: " + e.Response.text);
		} 
		else if(e.State == EnumWebServiceProxyState.ERROR) {
			writeConsole("Response: " + e.Response.error);
		}
		// Remove the HandleProxyOnCompleted from the event listener after done w/ using proxy. This is not necessary if you destroy it at this point.
		((WebServiceProxy)sender).Dispose();
		setBusy(false);
	}
	
	private void showTitle()
	{	
		GUILayout.BeginHorizontal();
		GUILayout.Space(5);
		if(GUILayout.Button("Meltator Games", GUILayout.Width(130))) 
		{
			Application.OpenURL("http://www.google.com");
		}
		GUILayout.FlexibleSpace();
		
		if(!_isBusy)
			GUILayout.Label("Version 1.0", _boldFont, GUILayout.Height(20));
		else
			GUILayout.Label(getCurrentFrame(), GUILayout.Height(20) );
		 
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("Visit Asset Store", GUILayout.Width(130))) 
		{
			Application.OpenURL("http://www.google.com");
		}
		GUILayout.EndHorizontal();
	}
}
