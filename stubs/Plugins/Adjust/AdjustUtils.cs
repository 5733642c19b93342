// Stand-in for the Adjust SDK: AdjustUtils, the JSON keys and helpers that the callback classes use.
using System.Collections.Generic;
using System.Text;

namespace com.adjust.sdk
{
	public static class AdjustUtils
	{
		public const string KeyAdid = "adid";
		public const string KeyMessage = "message";
		public const string KeyTimestamp = "timestamp";
		public const string KeyEventToken = "eventToken";
		public const string KeyJsonResponse = "jsonResponse";
		public const string KeyWillRetry = "willRetry";

		/// <summary>The text of a plain value under key; null when the node or key is missing, the value is an object, null or empty.</summary>
		public static string GetJsonString(JSONNode node, string key)
		{
			if (node == null)
				return null;
			var value = node[key] as JSONData;
			if (value == null || string.IsNullOrEmpty(value.Value))
				return null;
			return value.Value;
		}

		/// <summary>Copies an object into the dictionary: plain values as their text, objects as nested dictionaries.</summary>
		public static void WriteJsonResponseDictionary(JSONClass jsonObject, Dictionary<string, object> output)
		{
			foreach (KeyValuePair<string, JSONNode> pair in jsonObject)
			{
				JSONClass subObject = pair.Value == null ? null : pair.Value.AsObject;
				if (subObject == null)
				{
					output.Add(pair.Key, pair.Value == null ? null : pair.Value.Value);
					continue;
				}
				var subDictionary = new Dictionary<string, object>();
				output.Add(pair.Key, subDictionary);
				WriteJsonResponseDictionary(subObject, subDictionary);
			}
		}

		/// <summary>
		/// The dictionary as compact JSON, as the SDK writes it for logs: strings quoted (a string
		/// that looks like an object is written raw), nested dictionaries as objects; null gives "".
		/// </summary>
		public static string GetJsonResponseCompact(Dictionary<string, object> dictionary)
		{
			if (dictionary == null)
				return "";
			var builder = new StringBuilder("{");
			int count = 0;
			foreach (KeyValuePair<string, object> pair in dictionary)
			{
				if (++count > 1)
					builder.Append(',');
				builder.Append('"').Append(pair.Key).Append("\":");
				var text = pair.Value as string;
				if (text != null)
				{
					if (text.StartsWith("{") && text.EndsWith("}"))
						builder.Append(text);
					else
						builder.Append('"').Append(text).Append('"');
					continue;
				}
				var nested = pair.Value as Dictionary<string, object>;
				builder.Append(nested == null ? "null" : GetJsonResponseCompact(nested));
			}
			return builder.Append('}').ToString();
		}
	}
}
