// Stand-in for the Unity engine: Text, a label that keeps its string and font settings.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string textValue = string.Empty;

		public virtual string text
		{
			get { return textValue; }
			set { textValue = value ?? string.Empty; }
		}

		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;
	}
}
