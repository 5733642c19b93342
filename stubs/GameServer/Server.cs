// Stand-in for the game server: the HTTP host on 127.0.0.1, its routes (and the Photon rooms at
// /photon, see PhotonRooms), request log and test hooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
	public class Server : IDisposable
	{
		const int StartAttempts = 20;
		static readonly Regex BundlePathRoute = new Regex(@"^([A-Za-z0-9_]+)\.(\d+\.\d+\.\d+)\.txt$");
		static readonly Regex MasterRoute = new Regex(@"^master/(\d+)\.json$");
		static readonly Regex InitRoute = new Regex(@"^([A-Za-z0-9_]+)\.init\.json$");
		static readonly Regex AdvRoute = new Regex(@"^text/adv/ADV_(\d+)\.json$");
		static readonly Regex BannerRoute = new Regex(@"^image/banner/[A-Za-z0-9_.-]+\.png$");
		/// <summary>A blank banner picture: a transparent 1 x 1 PNG.</summary>
		static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		static readonly Regex AssetRoute = new Regex(@"^asset/([A-Za-z0-9_]+)/\d+\.\d+\.\d+/([^/]+)$");

		readonly object gate = new object();
		readonly HttpListener listener;
		readonly MasterData master;
		readonly Bundles bundles;
		readonly Api api;
		readonly PhotonRooms photon = new PhotonRooms();
		readonly List<string> requestLog = new List<string>();
		readonly Dictionary<string, int> failNext = new Dictionary<string, int>();
		readonly Dictionary<string, List<string>> withoutNext = new Dictionary<string, List<string>>();
		readonly Dictionary<string, int> resultNext = new Dictionary<string, int>();
		readonly Thread thread;

		Server(HttpListener listener, int port, MasterData master)
		{
			this.listener = listener;
			this.master = master;
			BaseUrl = "http://127.0.0.1:" + port + "/";
			MasterVersion = master.Version;
			bundles = Bundles.Load(master);
			api = new Api(master);
			thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		/// <summary>Starts a server on a free port of 127.0.0.1.</summary>
		public static Server Start()
		{
			MasterData master = MasterData.Load();
			for (int attempt = 1; ; attempt++)
			{
				int port = FreePort();
				var listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Prefixes.Add("http://localhost:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException) when (attempt < StartAttempts)
				{
					listener.Close();
					continue;
				}
				return new Server(listener, port, master);
			}
		}

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>"http://127.0.0.1:&lt;port&gt;/".</summary>
		public string BaseUrl { get; private set; }

		/// <summary>The asset bundles served under the init JSON's "asset" ("a/b"; files "a+b.u3dcrypt").</summary>
		public IReadOnlyList<string> BundleNames
		{
			get { return bundles.Names; }
		}

		/// <summary>Makes the init JSON report maintenance.</summary>
		public bool Maintenance { get; set; }

		/// <summary>The master version: "ver" of each reply and the one master file served.</summary>
		public int MasterVersion { get; set; }

		/// <summary>One line per request served, as printed.</summary>
		public IReadOnlyList<string> RequestLog
		{
			get
			{
				lock (gate)
				{
					return requestLog.ToArray();
				}
			}
		}

		#region Test hooks
		/// <summary>The next request to path ("user/login", "api/user/login" or "/android.init.json") answers that HTTP status.</summary>
		public void FailNext(string path, int httpStatus)
		{
			lock (gate)
			{
				failNext[Normalize(path)] = httpStatus;
			}
		}

		/// <summary>The next reply of that API path lacks key ("ts" or "ver").</summary>
		public void ReplyNextWithout(string path, string key)
		{
			lock (gate)
			{
				List<string> keys;
				if (!withoutNext.TryGetValue(Normalize(path), out keys))
				{
					keys = new List<string>();
					withoutNext[Normalize(path)] = keys;
				}
				keys.Add(key);
			}
		}

		/// <summary>The next reply of that API path carries res; a code other than success skips the request's work.</summary>
		public void ResultNext(string path, int res)
		{
			lock (gate)
			{
				resultNext[Normalize(path)] = res;
			}
		}

		/// <summary>Changes the state (the login reply's keys) of the user of that view id, as a test needs it.</summary>
		public void EditUser(string viewId, Action<JsonObject> edit)
		{
			lock (gate)
			{
				api.EditUser(viewId, edit);
			}
		}

		/// <summary>The path without its leading '/' and its escapes ("%2B" is "+").</summary>
		static string Normalize(string path)
		{
			return Uri.UnescapeDataString(path ?? string.Empty).TrimStart('/');
		}

		/// <summary>Takes the hook set for a request path, under its full path or, for the API, its path after "api/".</summary>
		static bool TakeHook<T>(Dictionary<string, T> hooks, string key, out T value)
		{
			if (hooks.Remove(key, out value))
			{
				return true;
			}
			return key.StartsWith("api/", StringComparison.Ordinal) && hooks.Remove(key.Substring(4), out value);
		}
		#endregion

		public void Stop()
		{
			lock (gate)
			{
				if (!listener.IsListening)
				{
					return;
				}
				listener.Stop();
			}
			listener.Close();
		}

		public void Dispose()
		{
			Stop();
		}

		void Listen()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		class Reply
		{
			public int Status = 200;
			public string ContentType = "application/json";
			public string Body = string.Empty;
			/// <summary>A binary body, sent instead of Body when set.</summary>
			public byte[] Data;
			public string Res;
		}

		void Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			if (request.IsWebSocketRequest && path == "/photon")
			{
				photon.Serve(context);
				return;
			}
			Reply reply;
			try
			{
				byte[] body;
				using (var buffer = new MemoryStream())
				{
					request.InputStream.CopyTo(buffer);
					body = buffer.ToArray();
				}
				lock (gate)
				{
					reply = Route(request.HttpMethod, Normalize(path), body, request.Headers["SessionID"]);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("[server] " + e);
				reply = new Reply { Status = 500 };
			}

			string line = "[server] " + request.HttpMethod + " " + path + " -> " + reply.Status + (reply.Res != null ? " res=" + reply.Res : string.Empty);
			lock (gate)
			{
				requestLog.Add(line);
			}
			Console.WriteLine(line);

			try
			{
				byte[] data = reply.Data ?? Encoding.UTF8.GetBytes(reply.Body);
				context.Response.StatusCode = reply.Status;
				context.Response.ContentType = reply.ContentType;
				context.Response.ContentLength64 = data.Length;
				context.Response.OutputStream.Write(data, 0, data.Length);
				context.Response.Close();
			}
			catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
			{
				// The client went away or the server stopped.
			}
		}

		Reply Route(string method, string key, byte[] body, string session)
		{
			int status;
			if (TakeHook(failNext, key, out status))
			{
				return new Reply { Status = status };
			}

			if (method == "GET")
			{
				Match match;
				if ((match = InitRoute.Match(key)).Success)
				{
					return new Reply { Body = InitJson().ToJsonString() };
				}
				if ((match = BundlePathRoute.Match(key)).Success)
				{
					return new Reply { ContentType = "text/plain", Body = match.Groups[1].Value + "/" + match.Groups[2].Value + "/" };
				}
				if ((match = MasterRoute.Match(key)).Success && match.Groups[1].Value == MasterVersion.ToString())
				{
					return new Reply { Body = master.ToJson(MasterVersion) };
				}
				if ((match = AdvRoute.Match(key)).Success && api.AdvScript(int.Parse(match.Groups[1].Value)) is string script)
				{
					return new Reply { Body = script };
				}
				if (BannerRoute.IsMatch(key))
				{
					return new Reply { ContentType = "image/png", Data = BlankPng };
				}
				if ((match = AssetRoute.Match(key)).Success)
				{
					string file = bundles.Serve(match.Groups[1].Value, match.Groups[2].Value);
					if (file != null)
					{
						return new Reply { ContentType = "application/octet-stream", Body = file };
					}
				}
			}
			else if (method == "POST" && key.StartsWith("api/", StringComparison.Ordinal) && api.Has(key.Substring(4)))
			{
				return ApiReply(key, body, session);
			}
			return new Reply { Status = 404 };
		}

		JsonObject InitJson()
		{
			var entry = new JsonObject
			{
				["end_point"] = BaseUrl + "api/",
				["master"] = BaseUrl + "master/",
				["text"] = BaseUrl + "text/",
				["asset"] = BaseUrl + "asset/",
				["image"] = BaseUrl + "image/",
				["gacha"] = BaseUrl + "gacha/",
				["photon"] = "ws://127.0.0.1:" + new Uri(BaseUrl).Port + "/photon",
				["maintenance"] = Maintenance
			};
			return new JsonObject { ["1.0.X"] = entry };
		}

		/// <summary>The envelope (res, ts, ver) and the data keys the API path computes.</summary>
		Reply ApiReply(string key, byte[] body, string session)
		{
			var data = new JsonObject();
			int res;
			int forced;
			bool isForced = TakeHook(resultNext, key, out forced);
			if (isForced && forced != ResultCodes.Success)
			{
				res = forced;
			}
			else
			{
				res = api.Handle(key.Substring(4), Json.ParseObject(body), session, data);
			}
			if (isForced)
			{
				res = forced;
			}

			var reply = new JsonObject
			{
				["res"] = res,
				["ts"] = Json.Now(),
				["ver"] = MasterVersion
			};
			foreach (KeyValuePair<string, JsonNode> pair in data)
			{
				reply[pair.Key] = Json.Clone(pair.Value);
			}
			List<string> drop;
			if (TakeHook(withoutNext, key, out drop))
			{
				foreach (string name in drop)
				{
					reply.Remove(name);
				}
			}
			return new Reply { Body = reply.ToJsonString(), Res = res.ToString() };
		}
	}
}
