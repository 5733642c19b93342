// Stand-in for the Unity engine: UnityWebRequest and its download handlers, sent for real (see HttpTransport).
using System;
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

		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
		{
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
		}

		public AsyncOperation Send()
		{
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
					downloadHandler.received = task.Result.Data;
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

		public float downloadProgress
		{
			get { return isDone ? 1f : 0f; }
		}

		public void Abort()
		{
			aborted = true;
		}

		public void Dispose()
		{
		}
	}
}
