using UnityEngine;

public class UniWebViewHelper
{
    public static int screenHeight
    {
        get
        {
            return Screen.height;
        }
    }

    public static int screenWidth
    {
        get
        {
            return Screen.width;
        }
    }

    /// <summary>
    /// Always 1 here.
    /// </summary>
    public static int screenScale
    {
        get
        {
            return 1;
        }
    }

    public static string streamingAssetURLForPath(string path)
    {
        return "file:///android_asset/" + path;
    }
}
