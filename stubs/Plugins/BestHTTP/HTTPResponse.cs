// Stand-in for BestHTTP: HTTPResponse, the status and body of an answer that came back.
using System.Text;
using UnityEngine;

namespace BestHTTP
{
	public class HTTPResponse
	{
		string dataAsText;
		Texture2D dataAsTexture;

		internal HTTPResponse(int statusCode, byte[] data)
		{
			StatusCode = statusCode;
			Data = data;
		}

		public int StatusCode { get; private set; }

		public byte[] Data { get; private set; }

		/// <summary>2xx, or 304 Not Modified.</summary>
		public bool IsSuccess
		{
			get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
		}

		/// <summary>The body as UTF-8 text; null when there is no body.</summary>
		public string DataAsText
		{
			get
			{
				if (Data == null)
					return null;
				if (dataAsText == null)
					dataAsText = Encoding.UTF8.GetString(Data);
				return dataAsText;
			}
		}

		/// <summary>The body loaded as an image; null when there is no body.</summary>
		public Texture2D DataAsTexture2D
		{
			get
			{
				if (Data == null)
					return null;
				if (dataAsTexture == null)
				{
					dataAsTexture = new Texture2D(0, 0);
					dataAsTexture.LoadImage(Data);
				}
				return dataAsTexture;
			}
		}
	}
}
