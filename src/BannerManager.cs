/*
 * Caches banner textures by URL. GetTextureForURL returns a cached texture, or else starts a
 * download and returns false so the caller can ask again later. DownloadBanner_IE keeps a list of
 * URLs in flight to avoid duplicate downloads, and the class also loads a fallback banner and
 * holds a one-shot parameter ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;

public class BannerManager : SimpleSingleton<BannerManager> 
{
	public Texture2D DefaultBanner { get; private set; }

	List<string> downloadingURLs = new List<string> ();
	Dictionary<string, Texture2D> textureForURLs = new Dictionary<string, Texture2D> ();

	private int m_ParameterID;

	protected override void Awake()
	{
		base.Awake ();

		string defaultBannerURL = string.Format ("Textures/Banners/{0}", "dummy");
		DefaultBanner = ResourceLoader.LoadAsset<Texture2D> (defaultBannerURL);
	}

	public bool GetTextureForURL (string URL, out Texture2D result)
	{
		result = null;

		bool textureExist = textureForURLs.TryGetValue (URL, out result);
		if (textureExist)
			return true;

		// The result stays null here, and repeated calls during a download start coroutines that
		// end at once through IsDownloading.
		StartCoroutine (DownloadBanner_IE (URL));
		return false;
	}

	public bool IsDownloading (string URL)
	{
		return downloadingURLs.Contains (URL);
	}

	IEnumerator DownloadBanner_IE (string bannerURL)
	{
		if (!IsDownloading (bannerURL))
		{
			Uri uri = new Uri (bannerURL);
			downloadingURLs.Add (bannerURL);
			HTTPRequest request = new HTTPRequest (uri);
			request.Send();   

			yield return StartCoroutine(request);
			downloadingURLs.Remove (bannerURL);

	        // A failed download caches nothing, so the next GetTextureForURL call retries it.
	        if (request.State == HTTPRequestStates.Finished && request.Response.IsSuccess)
	        {
				Texture2D bannerTexture = request.Response.DataAsTexture2D;
				if (!textureForURLs.ContainsKey (bannerURL))
				{
					textureForURLs.Add (bannerURL, bannerTexture);
				}
				else
				{
					textureForURLs [bannerURL] = bannerTexture;
				}
	        }
		}
	}

	public int PARAMETER_ID
	{
		set{
			m_ParameterID = value;
		}
	}
	public int GetParameterID()
	{
		// Reading resets the value to 0, so a second call returns 0 until PARAMETER_ID is set
		// again.
		int reward = m_ParameterID;
		m_ParameterID = 0;
		return reward;
	}
}
