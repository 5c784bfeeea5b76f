// The web-service demo (Test2), the score post and WebServiceProxy, against the service stand-in started in-process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>The service stand-in on a fresh loopback port, reached through HttpClient's default proxy as http_proxy would.</summary>
public static class Service
{
	public const string Url = "http://webservice.example:8000/Service.svc/";

	/// <summary>Starts the service anew (empty) and points the proxy at it.</summary>
	public static void Up()
	{
		WebService.Stop();
		ProxyTo(WebService.Start(0));
	}

	public static void ProxyTo(int port)
	{
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
	}

	/// <summary>A port where nothing listens: the service is down.</summary>
	public static int DeadPort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>A listener that takes connections and never answers (the caller stops it).</summary>
	public static TcpListener Silent()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		ProxyTo(((IPEndPoint)l.LocalEndpoint).Port);
		return l;
	}

	/// <summary>Runs frames paced to the wall clock (game time = real time) until done, or the limit passes.</summary>
	public static bool Until(Func<bool> done, float seconds = 8f)
	{
		Engine.Paced = true;
		try
		{
			for (float t = 0; t < seconds && !done(); t += 0.1f) Engine.Run(0.1f);
		}
		finally { Engine.Paced = false; }
		return done();
	}
}

public class WebServiceTests : IDisposable
{
	public WebServiceTests() { Service.Up(); }

	public void Dispose() { WebService.Stop(); }

	static string ConsoleText()
	{
		return Engine.GuiDrawn.FirstOrDefault(g => g.Contains("Welcome to the Web Services")) ?? "";
	}

	static int Count(string text, string part)
	{
		return text.Split(part).Length - 1;
	}

	static bool Drawn(string entry)
	{
		return Engine.GuiDrawn.Contains(entry);
	}

	/// <summary>A GUI button, then frames paced to the clock (the request's timeout is game time) until the console holds `times` copies of `reply`.</summary>
	static void Button(string label, string reply, int times = 1)
	{
		Assert.Null(Program.Command("button " + label));
		Assert.True(Service.Until(() => Count(ConsoleText(), reply) >= times), label + ": " + ConsoleText());
	}

	[Fact]
	public void HighScoresArePostedAndTheLastTenComeBack()
	{
		TestHost.Boot("Test2");
		TestHost.Do("type 0 XYZ");
		TestHost.Do("type 1 4242");
		Button("Post your high score.", "Response: [COMPLETED]");
		Assert.Contains(("XYZ", 4242), WebService.Scores);
		Button("Get the last 10 posted scores.", "XYZ scored 4242");
	}

	[Fact]
	public void AdvancedCallsShowTheServiceAnswersAndFailWithoutHanging()
	{
		// A click on a button that the view does not draw is dropped, not kept for a later view.
		TestHost.Boot("Test2");
		TestHost.Do("button High Scores ...");
		TestHost.Do("button Advanced ...");
		Assert.True(Drawn("Button: Get data from service."));
		TestHost.Do("type 0 bob");
		Button("Post data to service.", "Response: [COMPLETED]");
		Button("Get data from service.", "Response: \"bob\"");
		Button("Post data to service and return it.", "Response: \"bob\"", 2);
		Button("Post data to service using custom headers only.", "Response: Hello, bob. You are logged in.");

		Service.ProxyTo(Service.DeadPort());
		Button("Get data from service.", "Response: Connection refused");

		// A service that never answers times out after the typed timeout, counted in game time.
		TestHost.Do("type 1 1");
		TcpListener silent = Service.Silent();
		try
		{
			Assert.Null(Program.Command("button Get data from service."));
			TestHost.Frames(60);
			Assert.Contains("[TIMEOUT]", ConsoleText());
		}
		finally { silent.Stop(); }
	}

	[Fact]
	public void ChatFetchesServerTimePollsAndShowsNewestFirst()
	{
		TestHost.Boot("Test2");
		Test2 demo = TestHost.Find("Test2").GetComponent<Test2>();
		Assert.Null(Program.Command("button Chat ..."));
		Assert.True(Service.Until(() => ConsoleText().Contains("Server time is: ")));

		// Another player's message arrives through polling.
		using (HttpClient other = new HttpClient())
			other.Send(new HttpRequestMessage(HttpMethod.Post, ((WebProxy)HttpClient.DefaultProxy).Address + "Service.svc/PostChatMessage")
			{ Content = new StringContent("{\"nick\":\"bob\",\"message\":\"hi\",\"lastcheck\":\"\"}") }).EnsureSuccessStatusCode();
		Assert.True(Service.Until(() => Drawn("Label: bob: hi\r\n")));

		TestHost.Do("type 0 ann");
		TestHost.Do("type 1 first");
		Send(demo, "Sending chat message.", 1);
		TestHost.Do("type 1 second");
		Send(demo, "Sending chat message.", 2);
		Assert.True(Service.Until(() => Drawn("Label: ann: second\r\nann: first\r\nbob: hi\r\n")));

		// An empty message, then an empty nick, are refused.
		Send(demo, "Either nick or message is empty.", 1);
		TestHost.Do("type 0 ");
		TestHost.Do("type 1 third");
		Send(demo, "Either nick or message is empty.", 2);
		Assert.Equal(2, Count(ConsoleText(), "Sending chat message."));
	}

	/// <summary>Presses Send once the chat is not busy (a poll in flight makes it ignore the press), until the console shows it.</summary>
	static void Send(Test2 demo, string reply, int times)
	{
		for (int i = 0; i < 20 && Count(ConsoleText(), reply) < times; i++)
		{
			Service.Until(() => !Program.Field<bool>(demo, "_isChatBusy"));
			Assert.Null(Program.Command("button Send"));
			Engine.Frame();
		}
		Assert.Equal(times, Count(ConsoleText(), reply));
		Assert.True(Service.Until(() => !Program.Field<bool>(demo, "_isChatBusy")));
	}

	[Fact]
	public void PriceSuggestionThanksThenTheFieldIsGone()
	{
		TestHost.Boot("Test2");
		TestHost.Do("type 2 $12");
		Assert.Null(Program.Command("button Suggest Cost"));
		Assert.True(Service.Until(() => Drawn("Label: Thank you for your suggestion.")));
		Assert.Contains("Response: [COMPLETED]", ConsoleText());
		Assert.Contains("$12", WebService.Prices);
		Assert.DoesNotContain("Button: Suggest Cost", Engine.GuiDrawn);
		TestHost.Frames(100);
		Assert.DoesNotContain("Label: Thank you for your suggestion.", Engine.GuiDrawn);
		Assert.DoesNotContain("Button: Suggest Cost", Engine.GuiDrawn);
	}

	[Fact]
	public void PostScoreScreenPostsARandomScoreTheServiceHolds()
	{
		TestHost.Boot("PostScore");
		Assert.True(Service.Until(() => WebService.Scores.Count == 1));
		Assert.Equal("ABC", WebService.Scores[0].Initials);
		Assert.InRange(WebService.Scores[0].Score, 1000, 9998);
	}

	// ---------- WebServiceProxy ----------

	readonly List<EnumWebServiceProxyState> states = new List<EnumWebServiceProxyState>();
	readonly List<string> errors = new List<string>();

	/// <summary>A proxy on a new object whose replies are recorded (the reply is disposed after the handler).</summary>
	WebServiceProxy Client()
	{
		WebServiceProxy proxy = new GameObject("client").AddComponent<WebServiceProxy>();
		proxy.OnCompleted += (sender, e) => { states.Add(e.State); errors.Add(e.Response == null ? null : e.Response.error); };
		return proxy;
	}

	[Fact]
	public void ProxyRunsOneRequestAtATimeUntilReset()
	{
		TestHost.Boot();
		WebServiceProxy proxy = Client();
		Assert.Equal(EnumWebServiceProxyState.STARTED, proxy.GET(Service.Url + "GetData"));
		Assert.Equal(EnumWebServiceProxyState.STARTED, proxy.POST(Service.Url + "PostData", "refused"));
		Assert.True(Service.Until(() => states.Count == 1));
		Assert.Equal(EnumWebServiceProxyState.COMPLETED, states[0]);
		Assert.Null(WebService.LastData);

		// A finished proxy keeps its state and refuses work until Reset.
		Assert.Equal(EnumWebServiceProxyState.COMPLETED, proxy.POST(Service.Url + "PostData", "refused"));
		proxy.Reset();
		Assert.Equal(EnumWebServiceProxyState.STARTED, proxy.POST(Service.Url + "PostData", "taken"));
		Assert.True(Service.Until(() => states.Count == 2));
		Assert.Equal("taken", WebService.LastData);
	}

	[Fact]
	public void ResetWhilePollingLeavesTheNextRequestToRun()
	{
		TestHost.Boot();
		WebServiceProxy proxy = Client();
		TcpListener silent = Service.Silent();
		try
		{
			proxy.GET(Service.Url + "GetData", 5f);
			TestHost.Frames(3);
			proxy.Reset();
		}
		finally { silent.Stop(); }
		Service.Up();
		Assert.Equal(EnumWebServiceProxyState.STARTED, proxy.POST(Service.Url + "PostData", "taken"));
		Assert.True(Service.Until(() => states.Count == 1));
		Assert.Equal(EnumWebServiceProxyState.COMPLETED, states[0]);
		Assert.Equal("taken", WebService.LastData);
	}

	[Fact]
	public void ProxyReportsAnErrorReplyAndTimesOutInGameTime()
	{
		TestHost.Boot();
		Client().GET(Service.Url + "NoSuchCall");
		Assert.True(Service.Until(() => states.Count == 1));
		Assert.Equal(EnumWebServiceProxyState.ERROR, states[0]);
		Assert.Equal("404 Not Found", errors[0]);

		TcpListener silent = Service.Silent();
		try
		{
			Client().GET(Service.Url + "GetData", 0.5f);
			TestHost.Frames(14);
			Assert.Single(states);
			TestHost.Frames(6);
			Assert.Equal(EnumWebServiceProxyState.TIMEOUT, states[1]);
			Assert.Null(errors[1]);
		}
		finally { silent.Stop(); }
	}

	[Fact]
	public void DisposeCancelsTheRequestAndRemovesTheProxy()
	{
		TestHost.Boot();
		TcpListener silent = Service.Silent();
		try
		{
			WebServiceProxy proxy = Client();
			GameObject client = proxy.gameObject;
			proxy.GET(Service.Url + "GetData", 0.5f);
			TestHost.Frames(3);
			Assert.Equal(EnumWebServiceProxyState.BUSY, proxy.State);
			proxy.Dispose();
			Assert.Equal(EnumWebServiceProxyState.NONE, proxy.State);
			TestHost.Frames(60);
			Assert.Empty(states);
			Assert.Null(client.GetComponent<WebServiceProxy>());
		}
		finally { silent.Stop(); }
	}
}
