// Stand-in for the Unity engine: InputField, which keeps its text (cut to characterLimit) and raises its events.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> {}

		[Serializable]
		public class SubmitEvent : UnityEvent<string> {}

		string textValue = string.Empty;
		int characterLimitValue;

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

		// Setting a different text raises onValueChanged, as typing does.
		public string text
		{
			get { return textValue; }
			set
			{
				value = (value ?? string.Empty).Replace("\0", string.Empty);
				if (characterLimitValue > 0 && value.Length > characterLimitValue)
					value = value.Substring(0, characterLimitValue);
				if (textValue == value)
					return;
				textValue = value;
				onValueChanged.Invoke(textValue);
			}
		}

		public int characterLimit
		{
			get { return characterLimitValue; }
			set { characterLimitValue = Math.Max(0, value); }
		}
	}
}
