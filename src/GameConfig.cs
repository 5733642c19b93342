/*
 * Holds the client's URLs and related constants. Most server addresses come from a VersionModel
 * stored by SetConfig and cleared by ResetConfig. Until one is set, the getters that read the
 * model return an empty string, and the text-page getters return only their relative suffix.
 * ApiRequest prefixes every API path with ApiURL, and AssetBundleURL joins AssetURL to the folder
 * stored by SetBundleURI.
 */
using UnityEngine;

public static class GameConfig
{
    /// <summary>
    /// アプリケーションダウンロードＵＲＬ
    /// </summary>
    public static string AppMarketURL
    {
        get
        {
            // Builds a store link from the bundle identifier.
            return string.Format("market://details?id={0}", Application.bundleIdentifier);
        }
    }

    public const string iOSAppID = "IOS_APP_ID";

    public static string ADV_URL
    {
        get
        {
            // Returns a format string; callers fill {0} with string.Format. GachaID_URL works the
            // same way.
            return TextDataURL + "adv/ADV_{0}.json";
        }
    }

    public static string GachaID_URL
    {
        get
        {
            return GachaURL + "{0}.html";
        }
    }

    private const string defaultURL = "http://game-st.example/";
    public const string InitURL = "https://init.game-api.example/";
    public const string InitJSON_URL = "https://init.game-api.example/android.init.json";
    public const int	UTCOffsetHours		= 9;



    /// <summary>
    /// 環境設定値
    /// </summary>
    private static Models.VersionModel currentVersionModel = null;

    public static string BundleURI{ get; private set;}
    public static void SetBundleURI(string uri)
    {
        // Adds a trailing slash so that later concatenation forms a folder path. Example:
        // "bundles" becomes "bundles/". A null uri throws here.
        if (!uri.EndsWith("/"))
        {
            uri += "/";
        }
        BundleURI = uri;
    }

    /// <summary>
    /// 環境情報を初期化します
    /// </summary>
    public static void ResetConfig()
    {
        currentVersionModel = null;
    }

    /// <summary>
    /// 現在設定されているバージョンModelを取得します
    /// </summary>
    /// <value>The version model.</value>
    public static Models.VersionModel VersionModel
    {
        get{ return currentVersionModel; }
    }

    /// <summary>
    /// 環境設定情報をセットします
    /// </summary>
    /// <param name="versionModel">Version model.</param>
    public static void SetConfig(Models.VersionModel versionModel)
    {
        // Null is ignored, so this cannot clear the config; ResetConfig does that.
        if (versionModel != null)
        {
            currentVersionModel = versionModel;
        }
    }

    /// <summary>
    /// ApiのURLを取得します
    /// </summary>
    /// <value>ApiのURL.</value>
    public static string ApiURL
    {
        get
        {
            // ApiRequest prepends this to every request path.
            return (currentVersionModel != null) ? currentVersionModel.end_point : string.Empty;
        }
    }

    /// <summary>
    /// MasterデータのURLを取得します
    /// </summary>
    /// <value>MasterデータのURL.</value>
    public static string MasterDataURL
    {
        get
        {
            return (currentVersionModel != null) ? currentVersionModel.master : string.Empty;
        }
    }

    /// <summary>
    /// TextデータのURLを取得します
    /// </summary>
    /// <value>TextデータのURL.</value>
    public static string TextDataURL
    {
        get
        {
            return (currentVersionModel != null) ? currentVersionModel.text : string.Empty;
        }
    }

    /// <summary>
    /// アセットのURLを取得します
    /// </summary>
    /// <value>アセットのURL.</value>
    public static string AssetURL
    {
        get
        {
            return (currentVersionModel != null) ? currentVersionModel.asset : string.Empty;
        }
    }

    /// <summary>
    /// ImageのURLを取得します
    /// </summary>
    /// <value>ImageのURL.</value>
    public static string ImageURL
    {
        get
        {
            return (currentVersionModel != null) ? currentVersionModel.image : string.Empty;
        }
    }
    public static string BannerURL
    {
        get
        {
            // Adds a banner/ folder to the image base URL.
            return (currentVersionModel != null) ? currentVersionModel.image + "banner/" : string.Empty;
        }
    }

    public static string AssetBundleURL
    {
        get
        {
            // If SetBundleURI has not run, BundleURI is null and the concatenation yields AssetURL
            // alone.
            return (currentVersionModel != null) ? AssetURL + BundleURI : string.Empty;
        }
    }

    /// <summary>
    /// Gachaのリンク先を取得します
    /// </summary>
    /// <value>Gachaのリンク先.</value>
    public static string GachaURL
    {
        get
        {
            return (currentVersionModel != null) ? currentVersionModel.gacha : string.Empty;
        }
    }

    /// <summary>
    /// Photonのリンク先を取得します
    /// </summary>
    /// <value>Photonのリンク先.</value>
    public static string PhotonURL
    {
        get
        {
            return (currentVersionModel != null) ? currentVersionModel.photon : string.Empty;
        }
    }

    // Static URL Link Access.
    public static class URLs
    {
        private const string subFolder = "text";
        private const string platform = "android";
        private static string FormattedTextDataURL
        {
            get{
                // Adds the text subfolder and the platform folder to the text base. Example: base
                // "X/" gives "X/text/android/".
                return string.Format("{0}{1}/{2}/", TextDataURL, subFolder, platform);
            }
        }

        /// <summary>
        /// 購入時の決済方法URL
        /// </summary>
        public static string URL_FUND_SETTLEMENT_METHOD
        {
            get
            {
                // The policy pages are numbered html files inside the formatted folder.
                return FormattedTextDataURL + "1.html";
            }
        }

        /// <summary>
        /// 特定商取引法に基づく表記ＵＲＬ
        /// </summary>
        public static string URL_SPECIFIED_COMMERCIAL_TRANSACTIONS
        {
            get
            {
                return FormattedTextDataURL + "2.html";
            }
        }

        /// <summary>
        /// 利用規約ＵＲＬ
        /// </summary>
        public static string URL_TERMS_OF_SERVICE
        {
            get
            {
                return FormattedTextDataURL + "3.html";
            }
        }

        /// <summary>
        /// 外部のプライバシーポリシー
        /// </summary>
        public static string URL_PRIVACY_POLICY
        {
            get
            {
                // Fixed, and independent of the VersionModel.
                return "http://publisher.example/info/privacy.php";
            }
        }

        /// <summary>
        /// 素材利用に関する表記ＵＲＬ（クレジット）
        /// </summary>
        public static string URL_COPYRIGHT
        {
            get
            {
                return FormattedTextDataURL + "5.html";
            }
        }

        /// <summary>
        /// クレジット
        /// </summary>
        public static string URL_CREDIT
        {
            get
            {
                return FormattedTextDataURL + "6.html";
            }
        }

        /// <summary>
        /// ヘルプ
        /// </summary>
        public static string URL_HELP
        {
            get
            {
                // The help and news pages sit directly under TextDataURL, not in the formatted
                // folder.
                return TextDataURL + "help.html";
            }
        }

        /// <summary>
        /// お知らせ
        /// </summary>
        public static string URL_NEWS
        {
            get
            {
                return TextDataURL + "news.html";
            }
        }

        public static string URL_NEWS_LIST
        {
            get
            {
                // The news list comes from a .ts file next to news.html.
                return TextDataURL + "news.ts";
            }
        }

        /// <summary>
        /// ヘルプの引き継ぎ
        /// </summary>
        public static string URL_MIGRATION_HELP
        {
            get
            {
                // The help getters below all point at the same help.html and differ only in their
                // query strings.
                return TextDataURL + "help.html?category=11&help=55";
            }
        }

        /// <summary>
        /// ヘルプのレッスン
        /// </summary>
        public static string URL_LESSON_HELP
        {
            get
            {
                return TextDataURL + "help.html?category=7";
            }
        }

        /// <summary>
        /// ヘルプのチャレンジ
        /// </summary>
        public static string URL_CHALLENGE_HELP
        {
            get
            {
                return TextDataURL + "help.html?category=8";
            }
        }

        /// <summary>
        /// ヘルプの石進化
        /// </summary>
        public static string URL_STONEEVOLUTION_HELP
        {
            get
            {
                return TextDataURL + "help.html?category=6&help=35";
            }
        }

        /// <summary>
        /// ヘルプの編成
        /// </summary>
        public static string URL_DECK_HELP
        {
            get
            {
                return TextDataURL + "help.html?category=3&help=19";
            }
        }

        /// <summary>
        /// ヘルプのクエスト
        /// </summary>
        public static string URL_QUEST_HELP
        {
            get
            {
                return TextDataURL + "help.html?category=5&help=30";
            }
        }

        /// <summary>
        /// ヘルプの図鑑
        /// </summary>
        public static string URL_CARDCOLLECTION_HELP
        {
            get
            {
                return TextDataURL + "help.html?category=1&help=6";
            }
        }

        /// <summary>
        /// ヘルプのショップ
        /// </summary>
        public static string URL_SHOP_HELP
        {
            get
            {
                // Gives the same URL as URL_HELP.
                return TextDataURL + "help.html";
            }
        }

        /// <summary>
        /// アプリケーションウェルカムＵＲＬ
        /// </summary>
        public static string URL_ApplicationWebsite = "http://game-st.example/";

        /// <summary>
        /// サポートＵＲＬ
        /// </summary>
        public static string URL_Support = "https://support.example/contact/faq_list/1856";
    }

    /// <summary>
    /// 環境種別
    /// </summary>
    public enum EnvTypes
    {
        /// <summary>
        /// Invalid is -1, Production is 1, and each following member counts up by one, through BETA
        /// at 6.
        /// </summary>
        Invalid = -1,

        Production = 1,
        Review,
        Staging,
        Develop,
        Test_DeployGate,
        BETA
    }
}
