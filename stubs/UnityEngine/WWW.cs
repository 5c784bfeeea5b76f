// Stand-in for the engine's WWW web request: real HTTP through a shared HttpClient (which follows the machine's http_proxy setting, or HttpClient.DefaultProxy when a test sets it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		// Made again when HttpClient.DefaultProxy changes (a client keeps the proxy of its first request).
		static HttpClient client;
		static System.Net.IWebProxy clientProxy;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] data;
		string err;
		Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			HttpRequestMessage req;
			try
			{
				req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					bool typed = false;
					if (headers != null)
						foreach (DictionaryEntry h in headers)
						{
							string k = h.Key.ToString(), v = h.Value?.ToString() ?? "";
							if (k.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
							if (k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) typed = true;
							if (!req.Headers.TryAddWithoutValidation(k, v)) req.Content.Headers.TryAddWithoutValidation(k, v);
						}
					if (!typed) req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				else if (headers != null)
					foreach (DictionaryEntry h in headers) req.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value?.ToString() ?? "");
			}
			catch (Exception e)
			{
				err = e.Message;
				done = true;
				return;
			}
			if (client == null || clientProxy != HttpClient.DefaultProxy)
			{
				clientProxy = HttpClient.DefaultProxy;
				client = new HttpClient();
			}
			HttpClient c = client;
			Task.Run(() => Send(c, req));
		}

		async Task Send(HttpClient client, HttpRequestMessage req)
		{
			try
			{
				using (var resp = await client.SendAsync(req, cancel.Token))
				{
					var body = await resp.Content.ReadAsByteArrayAsync();
					var h = new Dictionary<string, string>();
					foreach (var kv in resp.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
					foreach (var kv in resp.Content.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
					h["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					headers = h;
					data = body;
					if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				while (e.InnerException != null && e is not HttpRequestException) e = e.InnerException;
				err = e.Message;
			}
			finally
			{
				req.Dispose();
				done = true;
			}
		}

		public bool isDone => done;
		public string error => done ? err : null;
		public string text
		{
			get
			{
				if (!done || data == null) return "";
				string s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		/// <summary>
		/// This stays 0 until the whole response is in and then becomes 1, unlike Unity, whose
		/// progress rises as data arrives; uploadProgress below behaves the same way.
		/// </summary>
		public float progress => done ? 1f : 0f;
		public float uploadProgress => done ? 1f : 0f;
		public Dictionary<string, string> responseHeaders => done ? headers : new Dictionary<string, string>();

		public void Dispose()
		{
			if (!done) cancel.Cancel();
		}
	}
}
