// Stand-in for the Unity engine: WWW, a yieldable HTTP request sent for real (see HttpTransport).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly Task<HttpTransport.Result> task;
		AssetBundle bundle;

		public WWW(string url) : this(url, null, null) {}

		public WWW(string url, byte[] postData) : this(url, postData, null) {}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			task = HttpTransport.Send(postData == null ? "GET" : "POST", url, postData, headers);
		}

		public string url { get; private set; }

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public bool isDone
		{
			get { return task.IsCompleted; }
		}

		/// <summary>
		/// 0 or 1 only; Unity reports the fraction downloaded.
		/// </summary>
		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}

		public string error
		{
			get { return isDone ? task.Result.Error : null; }
		}

		public byte[] bytes
		{
			get { return isDone && task.Result.Data != null ? task.Result.Data : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return isDone ? task.Result.Headers : new Dictionary<string, string>(); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && isDone && error == null)
					bundle = AssetBundle.LoadFromMemory(bytes);
				return bundle;
			}
		}

		public static string UnEscapeURL(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		/// <summary>
		/// Spaces come out as %20 here, where Unity's EscapeURL writes +.
		/// </summary>
		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s);
		}

		public void Dispose()
		{
		}
	}
}
