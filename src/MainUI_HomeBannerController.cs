using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The banners of the home screen, one page each in a paged scroll view with a page icon per
/// banner. A tap on the banner shown opens its menu, handing its parameter (a gacha id for the
/// gacha menu) through BannerManager.PARAMETER_ID.
/// </summary>
public class MainUI_HomeBannerController : MonoBehaviour
{
	[Serializable]
	public class HomeBanner
	{
		/// <summary>
		/// The banner picture's file under GameConfig.BannerURL.
		/// </summary>
		public string ImageName;

		public UIMenuDefinitions.Menu Menu = UIMenuDefinitions.Menu.Gasha;

		/// <summary>
		/// Read by the opened menu through BannerManager.GetParameterID; 0 for none.
		/// </summary>
		public int ParameterID;
	}

	public List<HomeBanner> Banners = new List<HomeBanner>();

	/// <summary>
	/// The pages are made under its ViewGrid.
	/// </summary>
	public UIScrollRectSubDivision ScrollRect;

	public RawImage BannerPrefab;

	private PoolSystem<RawImage> bannerPool = new PoolSystem<RawImage>();

	/// <summary>
	/// The banner of each page shown, in page order.
	/// </summary>
	private List<HomeBanner> shownBanners = new List<HomeBanner>();

	void Awake()
	{
		if (ScrollRect != null)
		{
			ScrollRect.OnChangeCurrSubDivision += OnChangePage;
		}
	}

	void OnDestroy()
	{
		if (ScrollRect != null)
		{
			ScrollRect.OnChangeCurrSubDivision -= OnChangePage;
		}
	}

	/// <summary>
	/// Builds the pages again from Banners, back on the first one. A banner with no picture name
	/// is left out; a picture still downloading shows once it has arrived.
	/// </summary>
	public void RefreshHomeBanners()
	{
		if (ScrollRect == null || ScrollRect.ViewGrid == null)
		{
			return;
		}

		if (!bannerPool.IsInitialized)
		{
			bannerPool.GeneratePoolFromPrefab(BannerPrefab, Banners.Count, ScrollRect.ViewGrid.transform);
		}
		bannerPool.DeactivateAll();
		ScrollRect.ReleaseIconList();
		shownBanners.Clear();

		for (int i = 0; i < Banners.Count; i++)
		{
			if (Banners[i] == null || string.IsNullOrEmpty(Banners[i].ImageName))
			{
				continue;
			}

			RawImage page = bannerPool.Get();
			if (page == null)
			{
				break;
			}
			page.transform.SetSiblingIndex(shownBanners.Count);
			page.texture = null;
			page.color = Color.clear;
			page.gameObject.SetActive(true);

			if (ScrollRect._icon_obj != null)
			{
				ScrollRect.CreatePageIcon(shownBanners.Count == 0);
			}
			shownBanners.Add(Banners[i]);

			StartCoroutine(WaitForBanner_IE(page, GameConfig.BannerURL + Banners[i].ImageName));
		}

		ScrollRect.ClearCache();
		ScrollRect.WarpToTop();
		ScrollRect.ChangeActiveIcon(0);
	}

	/// <summary>
	/// Called by the banner's button: opens the menu of the banner shown.
	/// </summary>
	public void OnTap_Banner()
	{
		if (ScrollRect == null || ScrollRect.IsDrag)
		{
			return;
		}

		int page = ScrollRect.CurrSubDivision;
		if (page < 0 || page >= shownBanners.Count)
		{
			return;
		}

		HomeBanner banner = shownBanners[page];
		if (ASingleton<BannerManager>.HasInstance())
		{
			SimpleSingleton<BannerManager>.GetInstance.PARAMETER_ID = banner.ParameterID;
		}
		MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(banner.Menu);
	}

	private void OnChangePage(int page)
	{
		ScrollRect.ChangeActiveIcon(page);
	}

	/// <summary>
	/// The page stays clear while its picture downloads, and when the download fails.
	/// </summary>
	private IEnumerator WaitForBanner_IE(RawImage page, string bannerURL)
	{
		if (!ASingleton<BannerManager>.HasInstance())
		{
			yield break;
		}

		BannerManager bannerManager = SimpleSingleton<BannerManager>.GetInstance;
		Texture2D bannerTexture = null;
		if (!bannerManager.GetTextureForURL(bannerURL, out bannerTexture))
		{
			while (bannerManager != null && bannerManager.IsDownloading(bannerURL))
			{
				yield return null;
			}
			if (bannerManager == null)
			{
				yield break;
			}
			bannerManager.GetTextureForURL(bannerURL, out bannerTexture);
		}

		if (bannerTexture != null && page != null)
		{
			page.texture = bannerTexture;
			page.color = Color.white;
		}
	}
}
