// Stand-in for the analytics-session (DSP) server that AppManager starts and ends a session with: an HTTP server on 127.0.0.1
// that checks each request's MAC Authorization header against the client id and secret of Resources/Data/DSP.json,
// makes a session on POST to the API route (201, Location ending in the new id) and ends it on DELETE to route/<id> (204, 404 if unknown),
// printing each session it makes and ends.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public sealed class DspServer : IDisposable
{
	private readonly HttpListener _listener = new HttpListener();
	private readonly object _lock = new object();
	private readonly string _route;
	private readonly string _clientId;
	private readonly string _secret;
	private readonly List<string> _made = new List<string>();
	private readonly List<string> _ended = new List<string>();
	private readonly HashSet<string> _open = new HashSet<string>();
	private bool? _lastVerified;

	/// <summary>route is the API route relative to the server root, e.g. "api/v1/sessions".</summary>
	public DspServer(int port, string route, string clientId, string secret)
	{
		Port = port;
		BaseUrl = "http://127.0.0.1:" + port + "/";
		_route = "/" + route.Trim('/');
		_clientId = clientId;
		_secret = secret;
		_listener.Prefixes.Add(BaseUrl);
	}

	/// <summary>Makes the server from the text of Data/DSP.json: the port of its url, its apiRoute, clientId and clientSecret.</summary>
	public static DspServer FromSettings(string dspJson)
	{
		using (JsonDocument document = JsonDocument.Parse(dspJson))
		{
			JsonElement root = document.RootElement;
			Uri url = new Uri(root.GetProperty("url").GetString());
			return new DspServer(url.Port, root.GetProperty("apiRoute").GetString(),
				root.GetProperty("clientId").GetString(), root.GetProperty("clientSecret").GetString());
		}
	}

	public int Port { get; }

	/// <summary>"http://127.0.0.1:PORT/"</summary>
	public string BaseUrl { get; }

	/// <summary>Ids of the sessions made, in order.</summary>
	public string[] SessionsMade { get { lock (_lock) { return _made.ToArray(); } } }

	/// <summary>Ids of the sessions ended, in order.</summary>
	public string[] SessionsEnded { get { lock (_lock) { return _ended.ToArray(); } } }

	/// <summary>Whether the MAC header of the last request received verified; null before any request.</summary>
	public bool? LastVerified { get { lock (_lock) { return _lastVerified; } } }

	public void Start()
	{
		_listener.Start();
		Task.Run(Serve);
	}

	public void Dispose()
	{
		_listener.Close();
	}

	private async Task Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = await _listener.GetContextAsync();
			}
			catch (Exception) when (!_listener.IsListening)
			{
				return;
			}
			Handle(context);
		}
	}

	private void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		HttpListenerResponse response = context.Response;
		// A client that can only send GET and POST names the real verb in X-HTTP-Method-Override;
		// the signature covers the verb that was actually sent.
		string method = request.Headers["X-HTTP-Method-Override"] ?? request.HttpMethod;
		string pathAndQuery = request.RawUrl;
		int queryStart = pathAndQuery.IndexOf('?');
		string path = queryStart < 0 ? pathAndQuery : pathAndQuery.Substring(0, queryStart);

		bool verified = Verify(request.Headers["Authorization"], request.HttpMethod, pathAndQuery, request.Url.Host, request.Url.Port);
		lock (_lock)
		{
			_lastVerified = verified;
			if (!verified)
			{
				response.StatusCode = 401;
			}
			else if (path == _route && method == "POST")
			{
				string id = Guid.NewGuid().ToString("N");
				_made.Add(id);
				_open.Add(id);
				Console.WriteLine("[DSP] session " + id + " made");
				response.StatusCode = 201;
				response.Headers["Location"] = BaseUrl + _route.Substring(1) + "/" + id;
				response.ContentType = "application/json";
				byte[] body = Encoding.UTF8.GetBytes("{\"id\":\"" + id + "\"}");
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
			}
			else if (path.StartsWith(_route + "/") && method == "DELETE")
			{
				string id = path.Substring(_route.Length + 1);
				if (_open.Remove(id))
				{
					_ended.Add(id);
					Console.WriteLine("[DSP] session " + id + " ended");
					response.StatusCode = 204;
				}
				else
				{
					response.StatusCode = 404;
				}
			}
			else
			{
				response.StatusCode = 404;
			}
		}
		response.Close();
	}

	/// <summary>
	/// The header is: MAC id="CLIENT ID",ts="UNIX SECONDS",nonce="RANDOM",mac="BASE64". mac is the HMAC-SHA1, keyed with the
	/// secret's UTF-8 bytes, of these lines, each ended by a newline: id, ts, nonce, the upper-case verb sent, the path and query
	/// as sent, the lower-case host and the port.
	/// </summary>
	private bool Verify(string header, string sentMethod, string pathAndQuery, string host, int port)
	{
		if (header == null || !header.StartsWith("MAC "))
		{
			return false;
		}
		Dictionary<string, string> parts = new Dictionary<string, string>();
		foreach (string part in header.Substring(4).Split(','))
		{
			int equals = part.IndexOf('=');
			if (equals < 0)
			{
				return false;
			}
			parts[part.Substring(0, equals).Trim()] = part.Substring(equals + 1).Trim().Trim('"');
		}
		string id, ts, nonce, mac;
		if (!parts.TryGetValue("id", out id) || !parts.TryGetValue("ts", out ts)
			|| !parts.TryGetValue("nonce", out nonce) || !parts.TryGetValue("mac", out mac) || id != _clientId)
		{
			return false;
		}
		// The client ends each line with its platform's newline, and it runs on this machine.
		string nl = Environment.NewLine;
		string normalized = id + nl + ts + nl + nonce + nl + sentMethod.ToUpperInvariant() + nl + pathAndQuery + nl
			+ host.ToLowerInvariant() + nl + port + nl;
		using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(_secret)))
		{
			return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(normalized))) == mac;
		}
	}
}
