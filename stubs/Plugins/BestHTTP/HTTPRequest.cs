// Stand-in for BestHTTP: HTTPRequest, sent for real through the engine's HttpTransport; a coroutine waits on it as an IEnumerator.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Post,
		Put,
		Delete
	}

	public enum HTTPRequestStates
	{
		Initial,
		Processing,
		Finished,
		Error,
		Aborted,
		TimedOut
	}

	public class HTTPRequest : IEnumerator, IDisposable
	{
		readonly Uri uri;
		readonly HTTPMethods methodType;
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		volatile HTTPRequestStates state = HTTPRequestStates.Initial;
		int sentFrame = -1;

		public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get)
		{
		}

		public HTTPRequest(Uri uri, HTTPMethods methodType)
		{
			this.uri = uri;
			this.methodType = methodType;
		}

		/// <summary>The body sent as it is (no Content-Type is added).</summary>
		public byte[] RawData { get; set; }

		/// <summary>Finished once an HTTP answer came back, whatever its status; Error or TimedOut when none did.</summary>
		public HTTPRequestStates State
		{
			get { return state; }
		}

		/// <summary>What went wrong when State is Error or TimedOut.</summary>
		public Exception Exception { get; private set; }

		/// <summary>The answer; null until the request is Finished.</summary>
		public HTTPResponse Response { get; private set; }

		/// <summary>A second value for the same header is joined to the first with a comma.</summary>
		public void AddHeader(string name, string value)
		{
			string existing;
			if (headers.TryGetValue(name, out existing))
				headers[name] = existing + ", " + value;
			else
				headers[name] = value;
		}

		/// <summary>
		/// Starts the request on a worker thread. The request counts as engine I/O until its State is
		/// set; a coroutine yielding it sees it done no sooner than the next frame, as the library hands
		/// its results on from its update on the main thread. Sending a request that is still in progress
		/// does nothing.
		/// </summary>
		public HTTPRequest Send()
		{
			if (state == HTTPRequestStates.Processing)
				return this;
			Response = null;
			Exception = null;
			state = HTTPRequestStates.Processing;
			sentFrame = Time.frameCount;
			EngineLoop.BeginIO();
			Task<HttpTransport.Result> task;
			try
			{
				task = HttpTransport.Send(methodType.ToString().ToUpperInvariant(), uri.AbsoluteUri, RawData, headers);
			}
			catch (Exception e)
			{
				Exception = e;
				state = HTTPRequestStates.Error;
				EngineLoop.EndIO();
				return this;
			}
			task.ContinueWith(Complete, TaskContinuationOptions.ExecuteSynchronously);
			return this;
		}

		void Complete(Task<HttpTransport.Result> task)
		{
			try
			{
				if (task.IsFaulted || task.IsCanceled)
				{
					Exception = task.Exception != null ? task.Exception.GetBaseException() : new Exception("Request canceled");
					state = HTTPRequestStates.Error;
					return;
				}
				HttpTransport.Result result = task.Result;
				if (result.StatusCode > 0)
				{
					Response = new HTTPResponse(result.StatusCode, result.Data);
					state = HTTPRequestStates.Finished;
				}
				else if (result.Error == "Request timeout")
				{
					Exception = new TimeoutException(result.Error);
					state = HTTPRequestStates.TimedOut;
				}
				else
				{
					Exception = new Exception(result.Error ?? "Request failed");
					state = HTTPRequestStates.Error;
				}
			}
			finally
			{
				EngineLoop.EndIO();
			}
		}

		public void Dispose()
		{
			RawData = null;
			headers.Clear();
		}

		#region IEnumerator

		/// <summary>A coroutine yielding the request waits a frame at a time while it is not done, and at least the frame it was sent in.</summary>
		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return state < HTTPRequestStates.Finished || Time.frameCount == sentFrame;
		}

		public void Reset()
		{
		}

		#endregion
	}
}
