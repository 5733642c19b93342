/*
 * Gives the attached UI Text a shared look by loading a model Text from a resource path built from
 * the chosen style and copying its font, size, style, spacing, rich-text, best-fit and color
 * settings onto it. Styling runs on Awake, from the "Refresh style" context menu, and when the
 * TextStyle setter gets a different value. Because the component also runs in edit mode, Awake
 * restyles in the editor. The None style skips loading entirely.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[ExecuteInEditMode]
public class TextStyleController : MonoBehaviour
{
    public enum TextStyles
	{
        None,

        Title,
        Content,
        Button
    }

    [SerializeField]
    private TextStyles _textStyle = TextStyles.None;
    private Text _text;

    #region Accessors

    public TextStyles TextStyle {
        get {
            return _textStyle;
        }

		set {
			if (_textStyle != value) {
				_textStyle = value;
				RefreshStyle ();
			}
		}
    }

    public Text Text {
        get {
            if (_text == null) {
                _text = GetComponent<Text> ();
            }
            return _text;
        }
    }
    #endregion

    #region Unity events handling

    void Awake ()
    {
        RefreshStyle ();
    }
    #endregion

    #region Controllers

    public const string TextPath = "TextStyles/TextStyle_{0}";

    public string ModelPath {
        get {
            // For example, the Title style gives "TextStyles/TextStyle_Title".
            string path = string.Format(TextPath, TextStyle.ToString());
            return path;
        }
    }

    [ContextMenu("Refresh style")]
    public void RefreshStyle ()
    {
        if (this.TextStyle!= TextStyles.None && this.Text != null) {
            Text model = ResourceLoader.LoadAsset<Text > (this.ModelPath);
            CopyStyle (model, this.Text);
        }
    }

    public static void CopyStyle (Text model, Text target)
    {
        // If either Text is missing, the target is left unchanged. Alignment and the text itself
        // are not part of the copied style.
        if (target != null && model != null) {
            target.font = model.font;
            target.fontSize = model.fontSize;
            target.fontStyle = model.fontStyle;
            target.lineSpacing = model.lineSpacing;
            target.supportRichText = model.supportRichText;
            target.resizeTextForBestFit = model.resizeTextForBestFit;
            target.resizeTextMaxSize = model.resizeTextMaxSize;
            target.resizeTextMinSize = model.resizeTextMinSize;
            target.color = model.color;
        }
    }
    #endregion
}
