// Stand-in for Prime31's social plug-ins (FacebookCombo, Facebook, FacebookManager, TwitterCombo, TwitterManager, HTTPVerb, P31Error, Utils): a local account signs in, posts print and succeed; tests can make them fail. Callbacks on a later frame.
#pragma warning disable 0067
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb { GET }

	public class P31Error
	{
		public string message;
		public P31Error(string message) { this.message = message; }
		public override string ToString() { return message; }
	}

	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(JSON.JsonEncode(obj));
		}
	}

	/// <summary>
	/// The local Facebook account: login signs in the machine's user (sessionOpenedEvent) unless FailNextLogin;
	/// the "me" graph request answers a Dictionary with that account's "id" and "name" (both the user name); a post prints
	/// "FACEBOOK POST text" and completes without error unless FailNextPost or no session is open.
	/// </summary>
	public static class FacebookCombo
	{
		/// <summary>For tests: the next login fails (loginFailedEvent).</summary>
		public static bool FailNextLogin;
		/// <summary>For tests: the next post completes with an error.</summary>
		public static bool FailNextPost;

		/// <summary>The signed-in account's name (null when signed out).</summary>
		internal static string account;

		public static void init() { }

		public static bool isSessionValid() { return account != null; }

		public static void login()
		{
			bool fail = FailNextLogin;
			FailNextLogin = false;
			account = fail ? null : Environment.UserName;
			if (fail) PluginCallbacks.Post(() => FacebookManager.RaiseLoginFailed(new P31Error("Login failed")));
			else PluginCallbacks.Post(FacebookManager.RaiseSessionOpened);
		}

		/// <summary>For tests: closes the session and clears the fail flags.</summary>
		public static void Reset() { account = null; FailNextLogin = false; FailNextPost = false; }
	}

	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();

		public void graphRequest(string graphPath, HTTPVerb httpMethod, Action<string, object> completionHandler)
		{
			string account = FacebookCombo.account;
			if (account == null)
			{
				PluginCallbacks.Post(() => completionHandler("No open session", null));
				return;
			}
			object result = new Dictionary<string, object> { { "id", account }, { "name", account } };
			PluginCallbacks.Post(() => completionHandler(null, result));
		}

		public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
		{
			Engine.Print("FACEBOOK POST " + message);
			bool fail = FacebookCombo.FailNextPost;
			FacebookCombo.FailNextPost = false;
			string account = FacebookCombo.account;
			string error = account == null ? "No open session" : fail ? "Post failed" : null;
			object result = error == null ? new Dictionary<string, object> { { "id", account + "_post" } } : null;
			PluginCallbacks.Post(() => { if (completionHandler != null) completionHandler(error, result); });
		}
	}

	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<string> dialogCompletedWithUrlEvent;
		public static event Action<P31Error> dialogFailedEvent;
		public static event Action<object> graphRequestCompletedEvent;
		public static event Action<P31Error> graphRequestFailedEvent;
		public static event Action<bool> facebookComposerCompletedEvent;
		public static event Action<P31Error> reauthorizationFailedEvent;
		public static event Action reauthorizationSucceededEvent;
		public static event Action<P31Error> shareDialogFailedEvent;
		public static event Action<Dictionary<string, object>> shareDialogSucceededEvent;

		internal static void RaiseSessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
		internal static void RaiseLoginFailed(P31Error e) { if (loginFailedEvent != null) loginFailedEvent(e); }
	}

	/// <summary>
	/// The local Twitter account: not logged in at first; showLoginDialog logs in the machine's user (loginSucceededEvent)
	/// unless FailNextLogin; a status update prints "TWITTER POST text" and raises requestDidFinishEvent,
	/// or requestDidFailEvent when FailNextPost is set or nobody is logged in.
	/// </summary>
	public static class TwitterCombo
	{
		/// <summary>For tests: the next login fails (loginFailedEvent).</summary>
		public static bool FailNextLogin;
		/// <summary>For tests: the next status update fails (requestDidFailEvent).</summary>
		public static bool FailNextPost;

		/// <summary>The logged-in account's name (null when logged out).</summary>
		static string account;

		public static void init(string consumerKey, string consumerSecret) { }

		public static bool isLoggedIn() { return account != null; }

		public static void showLoginDialog()
		{
			Engine.Print("TWITTER LOGIN");
			bool fail = FailNextLogin;
			FailNextLogin = false;
			account = fail ? null : Environment.UserName;
			string name = account;
			if (fail) PluginCallbacks.Post(() => TwitterManager.RaiseLoginFailed("Login cancelled"));
			else PluginCallbacks.Post(() => TwitterManager.RaiseLoginSucceeded(name));
		}

		public static void postStatusUpdate(string status)
		{
			Engine.Print("TWITTER POST " + status);
			bool fail = FailNextPost || account == null || string.IsNullOrEmpty(status);
			FailNextPost = false;
			if (fail) PluginCallbacks.Post(() => TwitterManager.RaiseRequestFailed("Status update failed"));
			else PluginCallbacks.Post(() => TwitterManager.RaiseRequestFinished(new Dictionary<string, object> { { "text", status } }));
		}

		/// <summary>For tests: logs out and clears the fail flags.</summary>
		public static void Reset() { account = null; FailNextLogin = false; FailNextPost = false; }
	}

	public static class TwitterManager
	{
		public static event Action<string> loginSucceededEvent;
		public static event Action<string> loginFailedEvent;
		public static event Action<object> requestDidFinishEvent;
		public static event Action<string> requestDidFailEvent;

		internal static void RaiseLoginSucceeded(string user) { if (loginSucceededEvent != null) loginSucceededEvent(user); }
		internal static void RaiseLoginFailed(string error) { if (loginFailedEvent != null) loginFailedEvent(error); }
		internal static void RaiseRequestFinished(object result) { if (requestDidFinishEvent != null) requestDidFinishEvent(result); }
		internal static void RaiseRequestFailed(string error) { if (requestDidFailEvent != null) requestDidFailEvent(error); }
	}
}
