// Stand-in for the game server: small helpers to read request bodies and build JSON replies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	static class Json
	{
		/// <summary>The body as a JSON object; an empty, "null" or undecodable body gives an empty object.</summary>
		public static JsonObject ParseObject(byte[] body)
		{
			if (body == null || body.Length == 0)
			{
				return new JsonObject();
			}
			try
			{
				return JsonNode.Parse(Encoding.UTF8.GetString(body)) as JsonObject ?? new JsonObject();
			}
			catch (JsonException)
			{
				return new JsonObject();
			}
		}

		/// <summary>A string or number member as text; null when absent or of another kind.</summary>
		public static string GetString(JsonObject obj, string key)
		{
			JsonNode node = obj == null ? null : obj[key];
			if (node == null || node.GetValueKind() == JsonValueKind.Object || node.GetValueKind() == JsonValueKind.Array)
			{
				return null;
			}
			if (node.GetValueKind() == JsonValueKind.String)
			{
				return node.GetValue<string>();
			}
			return node.ToJsonString();
		}

		/// <summary>A number (or numeric string) member; def when absent or not a number.</summary>
		public static long GetLong(JsonObject obj, string key, long def = 0)
		{
			string text = GetString(obj, key);
			double value;
			if (text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return (long)value;
			}
			return def;
		}

		public static int GetInt(JsonObject obj, string key, int def = 0)
		{
			return (int)GetLong(obj, key, def);
		}

		public static JsonArray GetArray(JsonObject obj, string key)
		{
			return obj == null ? new JsonArray() : obj[key] as JsonArray ?? new JsonArray();
		}

		public static JsonObject GetObject(JsonObject obj, string key)
		{
			return obj == null ? new JsonObject() : obj[key] as JsonObject ?? new JsonObject();
		}

		/// <summary>The array member of obj, made (and set) when absent, so that changes to it stay in obj.</summary>
		public static JsonArray ArrayOf(JsonObject obj, string key)
		{
			JsonArray array = obj[key] as JsonArray;
			if (array == null)
			{
				array = new JsonArray();
				obj[key] = array;
			}
			return array;
		}

		/// <summary>The object member of obj, made (and set) when absent.</summary>
		public static JsonObject ObjectOf(JsonObject obj, string key)
		{
			JsonObject member = obj[key] as JsonObject;
			if (member == null)
			{
				member = new JsonObject();
				obj[key] = member;
			}
			return member;
		}

		/// <summary>The distinct values of one number member of rows, in order.</summary>
		public static List<long> Ids(JsonArray rows, string key)
		{
			var ids = new List<long>();
			foreach (JsonNode row in rows)
			{
				long id = GetLong(row as JsonObject, key, -1);
				if (id >= 0 && !ids.Contains(id))
				{
					ids.Add(id);
				}
			}
			return ids;
		}

		public static JsonNode Clone(JsonNode node)
		{
			return node == null ? null : node.DeepClone();
		}

		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}
}
