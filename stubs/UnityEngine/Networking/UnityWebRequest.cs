// Stand-in for the Unity engine: UnityWebRequest and its download handlers, sent for real (see HttpTransport).
// GetAssetBundle with a valid hash goes through the cache, as Unity's does: a bundle downloaded once
// for that file name and hash is kept under persistentDataPath/UnityCache and answered from there.
using System;
using System.IO;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] received;

		public byte[] data
		{
			get { return received; }
		}

		public string text
		{
			get { return received == null ? null : System.Text.Encoding.UTF8.GetString(received); }
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Unlike Unity's, whose data and text throw NotSupportedException, this handler still gives
	/// out the raw bytes.
	/// </summary>
	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		AssetBundle bundle;

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && received != null)
					bundle = AssetBundle.LoadFromMemory(received);
				return bundle;
			}
		}
	}

	public class UnityWebRequest : IDisposable
	{
		Task<HttpTransport.Result> task;
		bool aborted;
		string cacheFile;

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandler() };
		}

		/// <summary>
		/// crc is ignored here; Unity checks a non-zero crc against the bundle.
		/// </summary>
		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
		{
			var request = new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
			if (hash.isValid)
				request.cacheFile = CacheFile(uri, hash);
			return request;
		}

		/// <summary>persistentDataPath/UnityCache/&lt;the URL's file name&gt;/&lt;hash&gt;.</summary>
		static string CacheFile(string uri, Hash128 hash)
		{
			Uri parsed;
			string file = Uri.TryCreate(uri, UriKind.Absolute, out parsed) ? Uri.UnescapeDataString(parsed.AbsolutePath) : uri;
			file = file.Substring(file.LastIndexOf('/') + 1);
			foreach (char c in Path.GetInvalidFileNameChars())
				file = file.Replace(c, '_');
			return Path.Combine(Application.persistentDataPath, "UnityCache", file, hash.ToString());
		}

		public AsyncOperation Send()
		{
			if (cacheFile != null && File.Exists(cacheFile))
				task = Task.FromResult(new HttpTransport.Result { StatusCode = 200, Data = File.ReadAllBytes(cacheFile) });
			else
				task = HttpTransport.Send(method, url, null, null);
			return new AsyncOperation { doneCheck = () => isDone };
		}

		public AsyncOperation SendWebRequest()
		{
			return Send();
		}

		public bool isDone
		{
			get
			{
				if (aborted)
					return true;
				if (task == null || !task.IsCompleted)
					return false;
				if (downloadHandler != null && downloadHandler.received == null)
				{
					downloadHandler.received = task.Result.Data;
					if (cacheFile != null && task.Result.Error == null && task.Result.Data != null && !File.Exists(cacheFile))
					{
						Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
						File.WriteAllBytes(cacheFile, task.Result.Data);
					}
				}
				return true;
			}
		}

		public string error
		{
			get { return aborted ? "Request aborted" : isDone ? task.Result.Error : null; }
		}

		public long responseCode
		{
			get { return isDone && !aborted ? task.Result.StatusCode : 0; }
		}

		/// <summary>
		/// 0 or 1 only; Unity reports the fraction received.
		/// </summary>
		public float downloadProgress
		{
			get { return isDone ? 1f : 0f; }
		}

		/// <summary>
		/// Only sets a flag; unlike Unity, the transfer begun by Send keeps running.
		/// </summary>
		public void Abort()
		{
			aborted = true;
		}

		public void Dispose()
		{
		}
	}
}
