// Stand-in for the SimpleJSON copy inside the Adjust SDK: JSON.Parse and the node types, parsed with System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace com.adjust.sdk
{
	public static class JSON
	{
		/// <summary>The parsed tree; null for null, empty or unparseable text.</summary>
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrEmpty(aJSON))
				return null;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(aJSON))
				{
					return JSONNode.From(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}

	public abstract class JSONNode
	{
		/// <summary>The child under key; null when there is none.</summary>
		public virtual JSONNode this[string aKey]
		{
			get { return null; }
		}

		/// <summary>A plain value's text (numbers and bools as written); null for JSON null.</summary>
		public virtual string Value
		{
			get { return null; }
		}

		/// <summary>This node as an object; null when it is not one.</summary>
		public JSONClass AsObject
		{
			get { return this as JSONClass; }
		}

		internal static JSONNode From(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var node = new JSONClass();
					foreach (JsonProperty property in element.EnumerateObject())
						node.Add(property.Name, From(property.Value));
					return node;
				case JsonValueKind.String:
					return new JSONData(element.GetString());
				case JsonValueKind.Null:
				case JsonValueKind.Undefined:
					return new JSONData(null);
				default:
					// Numbers, bools and arrays keep their JSON text.
					return new JSONData(element.GetRawText());
			}
		}
	}

	public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
	{
		readonly Dictionary<string, JSONNode> children = new Dictionary<string, JSONNode>();
		readonly List<string> order = new List<string>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode child;
				return aKey != null && children.TryGetValue(aKey, out child) ? child : null;
			}
		}

		internal void Add(string aKey, JSONNode aItem)
		{
			if (!children.ContainsKey(aKey))
				order.Add(aKey);
			children[aKey] = aItem;
		}

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			foreach (string key in order)
				yield return new KeyValuePair<string, JSONNode>(key, children[key]);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class JSONData : JSONNode
	{
		readonly string data;

		public JSONData(string aData)
		{
			data = aData;
		}

		public override string Value
		{
			get { return data; }
		}
	}
}
