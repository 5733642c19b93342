// Stand-in for the engine's HTTP layer: sends requests for real with HttpClient. A request for a host
// that is not loopback goes to the server named by the setting GAME_SERVER_URL, keeping path and query.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public static class HttpTransport
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		/// <summary>The URL a request really goes to.</summary>
		public static string Resolve(string url)
		{
			Uri uri;
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsLoopback)
				return url;
			return server.TrimEnd('/') + uri.PathAndQuery;
		}

		public class Result
		{
			public int StatusCode;
			public byte[] Data;
			public string Error;
			public Dictionary<string, string> Headers = new Dictionary<string, string>();
		}

		/// <summary>Sends the request on a worker thread; the engine's frames wait until its task has completed (EngineLoop I/O).</summary>
		public static Task<Result> Send(string method, string url, byte[] body, IDictionary<string, string> headers)
		{
			EngineLoop.BeginIO();
			Task<Result> task = Task.Run(async () =>
			{
				var result = new Result();
				try
				{
					var request = new HttpRequestMessage(new HttpMethod(method), Resolve(url));
					// One connection a request: no idle connection the server may have closed is reused.
					request.Headers.ConnectionClose = true;
					if (body != null)
						request.Content = new ByteArrayContent(body);
					if (headers != null)
						foreach (KeyValuePair<string, string> header in headers)
							if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
								request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					using (HttpResponseMessage response = await client.SendAsync(request))
					{
						result.StatusCode = (int)response.StatusCode;
						result.Data = await response.Content.ReadAsByteArrayAsync();
						foreach (var header in response.Headers)
							result.Headers[header.Key.ToUpperInvariant()] = string.Join(",", header.Value);
						if (!response.IsSuccessStatusCode)
							result.Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					result.Error = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
				}
				return result;
			});
			task.ContinueWith(_ => EngineLoop.EndIO(), TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}
	}
}
