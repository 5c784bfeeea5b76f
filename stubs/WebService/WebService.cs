// Stand-in for the web-service kit's sample web service: a plain HTTP server on 127.0.0.1, state kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

public static class WebService
{
	// Items a test marks free; nothing else is. No request or command-line option changes it.
	public static readonly HashSet<int> FreeItems = new HashSet<int>();
	public static readonly List<(string Initials, int Score)> Scores = new List<(string, int)>();
	public static readonly List<string> Prices = new List<string>();
	public static string LastData;

	static readonly List<(DateTime Time, string Nick, string Msg)> chat = new List<(DateTime, string, string)>();
	static readonly object gate = new object();
	static DateTime clock;
	static TcpListener listener;

	public static int Main(string[] args)
	{
		int port = 8000;
		if (args.Length > 0 && !int.TryParse(args[0], out port))
		{
			Console.Error.WriteLine("usage: WebService [port]");
			return 2;
		}
		port = Start(port);
		Console.WriteLine("Web service stand-in listening on http://127.0.0.1:" + port + "/Service.svc/");
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	// Starts listening on 127.0.0.1 (port 0 picks a free one) and returns the port.
	public static int Start(int port)
	{
		lock (gate)
		{
			if (listener != null) throw new InvalidOperationException("already running");
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			var l = listener;
			new Thread(() => AcceptLoop(l)) { IsBackground = true }.Start();
			return ((IPEndPoint)l.LocalEndpoint).Port;
		}
	}

	// Stops listening and forgets everything, free items included.
	public static void Stop()
	{
		lock (gate)
		{
			listener?.Stop();
			listener = null;
			FreeItems.Clear(); Scores.Clear(); Prices.Clear(); chat.Clear();
			LastData = null;
		}
	}

	static void AcceptLoop(TcpListener l)
	{
		try
		{
			while (true)
			{
				var client = l.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(_ => Serve(client));
			}
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	static void Serve(TcpClient client)
	{
		using (client)
		using (var stream = client.GetStream())
		{
			try
			{
				client.ReceiveTimeout = 5000;
				var head = new StringBuilder();
				int b;
				while (!head.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0) head.Append((char)b);
				string[] lines = head.ToString().Split("\r\n");
				Console.WriteLine(lines[0]);
				string[] parts = lines[0].Split(' ');
				if (parts.Length != 3) { Reply(stream, 400, null, "", null); return; }
				var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (string line in lines.Skip(1))
				{
					int colon = line.IndexOf(':');
					if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
				}
				headers.TryGetValue("Content-Length", out string lengthText);
				byte[] body = new byte[lengthText == null ? 0 : int.Parse(lengthText)];
				for (int got = 0, n; got < body.Length; got += n)
				{
					n = stream.Read(body, got, body.Length - got);
					if (n <= 0) throw new System.IO.IOException("body cut short");
				}
				Handle(stream, parts[0], parts[1], headers, Encoding.UTF8.GetString(body));
			}
			catch (Exception ex)
			{
				Console.WriteLine("  failed: " + ex.Message);
			}
		}
	}

	// Routes on the path after /Service.svc/; absolute (proxy) and relative request targets alike, whatever the host.
	static void Handle(NetworkStream stream, string method, string target, Dictionary<string, string> headers, string body)
	{
		if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) target = new Uri(target).PathAndQuery;
		int q = target.IndexOf('?');
		string path = q < 0 ? target : target.Substring(0, q);
		string query = q < 0 ? "" : target.Substring(q + 1);
		const string prefix = "/Service.svc/";
		if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) { Reply(stream, 404, null, "", null); return; }
		string op = path.Substring(prefix.Length);
		string[] gets = { "GetData", "Get10Scores", "GetServerTime", "IsItemFree" };
		string[] posts = { "PostData", "PostDataAndReturn", "Login", "PostScore", "GetChatMessages", "PostChatMessage", "SuggestPrice" };
		string want = gets.Contains(op) ? "GET" : posts.Contains(op) ? "POST" : null;
		if (want == null) { Reply(stream, 404, null, "", null); return; }
		if (method != want) { Reply(stream, 405, null, "", null); return; }

		lock (gate)
		{
			switch (op)
			{
				case "GetData":
					Json(stream, LastData ?? "No data posted yet.");
					return;
				case "PostData":
					LastData = body;
					Reply(stream, 200, null, "", null);
					return;
				case "PostDataAndReturn":
					LastData = body;
					Json(stream, body);
					return;
				case "Login":
					headers.TryGetValue("X-AUTH-USER", out string user);
					if (string.IsNullOrEmpty(user)) Reply(stream, 401, null, "", "No user given.");
					else Reply(stream, 200, null, "", "Hello, " + user + ". You are logged in.");
					return;
				case "PostScore":
				{
					JsonElement score = default, initials = default;
					int value = 0;
					bool ok = TryObject(body, out JsonElement o) && o.TryGetProperty("initials", out initials) && initials.ValueKind == JsonValueKind.String
						&& o.TryGetProperty("score", out score) && score.ValueKind == JsonValueKind.Number && score.TryGetInt32(out value);
					if (!ok) { Reply(stream, 400, null, "", null); return; }
					Scores.Add((initials.GetString(), value));
					Reply(stream, 200, null, "", null);
					return;
				}
				case "Get10Scores":
					// The last ten, oldest first: Test2 prepends each line to its console, so the newest ends on top.
					Json(stream, new { Score = Scores.Skip(Math.Max(0, Scores.Count - 10)).Select(s => new { Initials = s.Initials, Score1 = s.Score }) });
					return;
				case "GetServerTime":
					Json(stream, Stamp(Now()));
					return;
				case "GetChatMessages":
					Json(stream, ChatSince(ParseClientTime(body.Trim())));
					return;
				case "PostChatMessage":
				{
					if (!TryObject(body, out JsonElement o) || !o.TryGetProperty("nick", out JsonElement nick) || !o.TryGetProperty("message", out JsonElement msg)
						|| string.IsNullOrEmpty(nick.GetString()) || string.IsNullOrEmpty(msg.GetString()))
					{
						Reply(stream, 400, null, "", null);
						return;
					}
					DateTime since = o.TryGetProperty("lastcheck", out JsonElement last) ? ParseClientTime(last.GetString()) : DateTime.MinValue;
					clock = Now() > clock ? Now() : clock.AddMilliseconds(1);
					chat.Add((clock, nick.GetString(), msg.GetString()));
					Json(stream, ChatSince(since));
					return;
				}
				case "SuggestPrice":
					Prices.Add(body);
					Json(stream, "Thank you for suggesting " + body + ".");
					return;
				case "IsItemFree":
				{
					string n = query.Split('&').Where(p => p.StartsWith("productEnum=")).Select(p => p.Substring(12)).FirstOrDefault();
					if (!int.TryParse(n, out int item)) { Reply(stream, 400, null, "", null); return; }
					Json(stream, new { productEnum = item, isFree = FreeItems.Contains(item) });
					return;
				}
			}
		}
	}

	// Messages newer than `since`, oldest first (Test2 prepends each, so the newest shows on top), with the time to ask from next.
	static object ChatSince(DateTime since)
	{
		if (Now() > clock) clock = Now();
		return new { Message = chat.Where(m => m.Time > since).Select(m => new { Nick = m.Nick, Msg = m.Msg }), ServerTime = Stamp(clock) };
	}

	// Server time to the millisecond (the precision the client sends back).
	static DateTime Now()
	{
		DateTime t = DateTime.Now;
		return t.AddTicks(-(t.Ticks % TimeSpan.TicksPerMillisecond));
	}

	// ISO 8601, which DateTime.Parse reads in any culture.
	static string Stamp(DateTime t) => t.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);

	// The client sends "MM/dd/yyyy hh:mm:ss.fff tt" in its own culture (its separators and AM/PM may differ).
	// Without a readable AM/PM, the later of the two hours not past the server clock is taken (stamps come from this clock).
	static DateTime ParseClientTime(string text)
	{
		if (DateTime.TryParseExact(text, "MM/dd/yyyy hh:mm:ss.fff tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime t)) return t;
		Match m = Regex.Match(text ?? "", @"^(\d+)\D+(\d+)\D+(\d+)\D+(\d+)\D+(\d+)\D+(\d+)\D+(\d+)");
		if (!m.Success) return DateTime.MinValue;
		int[] v = Enumerable.Range(1, 7).Select(i => int.Parse(m.Groups[i].Value)).ToArray();
		try
		{
			DateTime am = new DateTime(v[2], v[0], v[1], v[3] % 12, v[4], v[5], v[6]);
			DateTime pm = am.AddHours(12);
			return pm <= (clock > Now() ? clock : Now()) ? pm : am;
		}
		catch (ArgumentOutOfRangeException) { return DateTime.MinValue; }
	}

	static bool TryObject(string body, out JsonElement o)
	{
		o = default;
		try { o = JsonDocument.Parse(body).RootElement; }
		catch (JsonException) { return false; }
		return o.ValueKind == JsonValueKind.Object;
	}

	static void Json(NetworkStream stream, object value) => Reply(stream, 200, "application/json; charset=utf-8", JsonSerializer.Serialize(value), null);

	static void Reply(NetworkStream stream, int status, string type, string body, string authResponse)
	{
		string reason = status switch { 200 => "OK", 400 => "Bad Request", 401 => "Unauthorized", 404 => "Not Found", _ => "Method Not Allowed" };
		byte[] content = Encoding.UTF8.GetBytes(body);
		var head = new StringBuilder("HTTP/1.1 " + status + " " + reason + "\r\n");
		if (type != null) head.Append("Content-Type: " + type + "\r\n");
		if (authResponse != null) head.Append("X-AUTH-RESPONSE: " + authResponse + "\r\n");
		head.Append("Content-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
		byte[] bytes = Encoding.UTF8.GetBytes(head.ToString());
		stream.Write(bytes, 0, bytes.Length);
		stream.Write(content, 0, content.Length);
	}
}
