/*
 * Dialog that hosts a UniWebView. Open sets the title, which stays blank in news style, turns the
 * background on only for news, loads the URL and opens the dialog. Views are added as components
 * on this object and cached per URL in WebViews, so reopening a URL reuses its view. loadURL makes
 * one view current and subscribes to its events; Close stops, hides, disables and unsubscribes it
 * and clears CurrentWebView, which another load needs first. The view is placed inside insets
 * computed from the screen size and the main camera's viewport.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogWebViewController : ADialog
{
    private UniWebView CurrentWebView;

    /// <summary>
    /// Insets are fractions of screen width or height; the width inset is used for both left and
    /// right.
    /// </summary>
    public const float WebViewWidthInset = 0.05f;   // left & right
	public const float WebViewTopInset = 0.22f;		// 安全のため19+らしき比率を使っておく
	public const float WebViewBottonInset = 0.18f;
    
    public enum Styles {None, News };
    
    [SerializeField]
    public GameObject _dialog_bg;
    
    private float WidthInset;
    private float TopInset;
    private float BottonInset;

    [SerializeField]
    public Text TitleText;
	
	public Dictionary<string, UniWebView> WebViews = new Dictionary<string, UniWebView>();

    private int android_BACK = 4;

	#region properties
    public bool IsDisplayed
    {
        get;
        private set;
    }
	public static string DefaultURL{
		get;
		private set;
	}

	public static string DefaultTitle{
		get;
		private set;
	}
	#endregion

    public static void Open_SCT()
    {
        DialogManager.OpenDialog_WebView(GameConfig.URLs.URL_SPECIFIED_COMMERCIAL_TRANSACTIONS, Localization.Get("WebView_Title_Contract"), false);
    }

    public void Open(string URL, string title, bool isNews)
    {
		Open (URL, title, isNews ? Styles.News : Styles.None);
    }

    public void Open(string URL, string title, Styles style)
    {
        TitleText.text = string.Empty;
        if (style != Styles.News)
            TitleText.text = title;     
        
        BorderSettings(style == Styles.News);
        loadURL(URL);

        Open();
    }
    
    private void BorderSettings(bool isNews)
    {
        _dialog_bg.SetActive(isNews);
    }

    //当面viewは1枚でいいが、
    //キャッシュしておく方がformの開閉速度がはやい
    private UniWebView AddNewWebView(string URL)
    {
        if (WebViews.ContainsKey(URL))
        {
            return WebViews[URL];
        }

        UniWebView newView = gameObject.AddComponent<UniWebView>();
        
		newView.ForceInitialize ();
        // The view does not show itself after loading, so OnLoadComplete decides whether to show
        // or hide it.
        newView.backButtonEnable = false;
        
        newView.url = URL;
        newView.SetShowSpinnerWhenLoading(true);
        newView.autoShowWhenLoadComplete = false;
        // The view asks this callback for its edge insets.
        newView.InsetsForScreenOreitation += InsetsForScreenOrientation;
        
        WebViews.Add(URL, newView);



        return newView;
    }

    private void OnReceivedKeyCode(UniWebView webView, int keyCode)
    {
        // Only events from the current view count; cached inactive views are ignored.
        if (webView != null)
        if (webView == CurrentWebView)
        {
            if (keyCode == 27 || keyCode == android_BACK)
            {
                Close();
            }
        }
    }

    private UniWebView GetWebViewForURL(string URL)
    {
        UniWebView resultView = null;

        var findResult = WebViews.TryGetValue(URL, out resultView);

        if (!findResult)
		{	// not found
            resultView = AddNewWebView(URL);
		}
        return resultView;
    }

    public void loadURL(string URL)
    {
        // While a view is current, later calls are ignored and the old page stays.
        if (CurrentWebView) return;

        // The insets are reset before each load and read later by InsetsForScreenOrientation.
        WidthInset = WebViewWidthInset;
        TopInset = WebViewTopInset;
        BottonInset = WebViewBottonInset;

        IsDisplayed = true;

        CurrentWebView = GetWebViewForURL(URL);

        if (CurrentWebView)
        {
            CurrentWebView.enabled = true;
            // Handlers are added on each load and removed in Close, so each is attached once per
            // open.
            CurrentWebView.OnLoadComplete += OnLoadComplete;
            CurrentWebView.OnReceivedKeyCode += OnReceivedKeyCode;
            CurrentWebView.SetShowSpinnerWhenLoading(true);
            CurrentWebView.Show();

            CurrentWebView.Load();
        }
    }

    private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        // A load that completes after Close is ignored.
        if (!IsDisplayed) return;

        if (success)
        {
            webView.Show();
        }
        else
        {
            webView.Hide();
            Debug.LogError("Something wrong in web view loading: " + errorMessage);
        }
    }

    public override void Close()
    {
        IsDisplayed = false;
        if (CurrentWebView)
        {
            CurrentWebView.Stop();
            CurrentWebView.Hide();
            CurrentWebView.enabled = false;
            CurrentWebView.OnReceivedKeyCode -= OnReceivedKeyCode;
            CurrentWebView.OnLoadComplete -= OnLoadComplete;
            CurrentWebView = null;
        }
        base.Close();
    }

    public void OnTapCLOSE()
    {
        Close();
    }

    UniWebViewEdgeInsets InsetsForScreenOrientation(UniWebView webView, UniWebViewOrientation orientation)
    {
        // Cameraの幅に合わせて調整
        Rect mainCameraRect = Camera.main.rect;

        // With a camera rect of width 0.9, height 0.9 and a 1000x2000 screen: shiftPos 0.05, left
        // 1000*(0.05+0.05)=100, top 2000*(0.22+0.1)=640, bottom 2000*0.18=360, right 100.
        float shiftPos = (1f - mainCameraRect.width) / 2f;
        float shiftTop = 1f - mainCameraRect.height;
        int left = (int)(UniWebViewHelper.screenWidth * (WidthInset + shiftPos));
        int top = (int)(UniWebViewHelper.screenHeight * (TopInset + shiftTop));
        int bottom = (int)(UniWebViewHelper.screenHeight * BottonInset);

        return new UniWebViewEdgeInsets(top, left, bottom, left);
    }
}
