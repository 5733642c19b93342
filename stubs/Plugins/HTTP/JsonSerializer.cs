// Stand-in for the HTTP library's JsonSerializer: JSON text to and from Hashtable/ArrayList/primitives and plain classes, parsed and written with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace HTTP
{
	public static class JsonSerializer
	{
		const int MaxDepth = 64;

		static readonly JsonWriterOptions WriterOptions = new JsonWriterOptions
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			SkipValidation = true
		};

		static readonly JsonDocumentOptions ReaderOptions = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip
		};

		#region Encode

		/// <summary>
		/// IDictionary gives an object (keys as text), any other IEnumerable an array, numbers, bools,
		/// strings and null as themselves, enums their number, and other objects an object of their
		/// public fields and readable properties. A reference met again inside itself is written null.
		/// </summary>
		public static string Encode(object obj)
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, WriterOptions))
				{
					WriteValue(writer, obj, new List<object>(), 0);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void WriteValue(Utf8JsonWriter writer, object value, List<object> path, int depth)
		{
			if (value == null || depth > MaxDepth || value is DBNull)
			{
				writer.WriteNullValue();
				return;
			}
			if (value is string)
			{
				writer.WriteStringValue((string)value);
				return;
			}
			if (value is char)
			{
				writer.WriteStringValue(value.ToString());
				return;
			}
			if (value is bool)
			{
				writer.WriteBooleanValue((bool)value);
				return;
			}
			if (value is Enum)
			{
				writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
				return;
			}
			if (value is float)
			{
				float f = (float)value;
				if (float.IsNaN(f) || float.IsInfinity(f))
					writer.WriteNullValue();
				else
					writer.WriteNumberValue(f);
				return;
			}
			if (value is double)
			{
				double d = (double)value;
				if (double.IsNaN(d) || double.IsInfinity(d))
					writer.WriteNullValue();
				else
					writer.WriteNumberValue(d);
				return;
			}
			if (value is decimal)
			{
				writer.WriteNumberValue((decimal)value);
				return;
			}
			if (value is ulong)
			{
				writer.WriteNumberValue((ulong)value);
				return;
			}
			if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
			{
				writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
				return;
			}
			if (value is DateTime)
			{
				writer.WriteStringValue(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
				return;
			}
			if (value is UnityEngine.Object)
			{
				// An engine object is not data.
				writer.WriteNullValue();
				return;
			}

			Type type = value.GetType();
			if (!type.IsValueType)
			{
				foreach (object seen in path)
				{
					if (ReferenceEquals(seen, value))
					{
						writer.WriteNullValue();
						return;
					}
				}
				path.Add(value);
			}
			try
			{
				var dictionary = value as IDictionary;
				if (dictionary != null)
				{
					writer.WriteStartObject();
					foreach (DictionaryEntry entry in dictionary)
					{
						writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
						WriteValue(writer, entry.Value, path, depth + 1);
					}
					writer.WriteEndObject();
					return;
				}
				var enumerable = value as IEnumerable;
				if (enumerable != null)
				{
					writer.WriteStartArray();
					foreach (object item in enumerable)
						WriteValue(writer, item, path, depth + 1);
					writer.WriteEndArray();
					return;
				}
				WriteObject(writer, value, type, path, depth);
			}
			finally
			{
				if (!type.IsValueType)
					path.RemoveAt(path.Count - 1);
			}
		}

		/// <summary>Public instance fields, then readable properties; a struct with public fields gives only its fields.</summary>
		static void WriteObject(Utf8JsonWriter writer, object value, Type type, List<object> path, int depth)
		{
			writer.WriteStartObject();
			FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
			foreach (FieldInfo field in fields)
			{
				if (field.IsDefined(typeof(NonSerializedAttribute), false))
					continue;
				writer.WritePropertyName(field.Name);
				WriteValue(writer, field.GetValue(value), path, depth + 1);
			}
			if (!(type.IsValueType && fields.Length > 0))
			{
				foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					if (!property.CanRead || property.GetIndexParameters().Length > 0 || property.GetGetMethod() == null)
						continue;
					object propertyValue;
					try
					{
						propertyValue = property.GetValue(value, null);
					}
					catch (Exception)
					{
						continue;
					}
					writer.WritePropertyName(property.Name);
					WriteValue(writer, propertyValue, path, depth + 1);
				}
			}
			writer.WriteEndObject();
		}

		#endregion

		#region Decode

		/// <summary>
		/// Objects give Hashtable, arrays ArrayList, integers long, other numbers double, then bool,
		/// string and null. A class T is made and filled by name from the object. Text that does not
		/// parse, or does not fit T, gives default(T).
		/// </summary>
		public static T Decode<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
				return default(T);
			try
			{
				object value;
				using (JsonDocument document = JsonDocument.Parse(json, ReaderOptions))
				{
					value = ToObject(document.RootElement);
				}
				object result = ConvertTo(value, typeof(T));
				return result == null ? default(T) : (T)result;
			}
			catch (Exception)
			{
				return default(T);
			}
		}

		static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var table = new Hashtable();
					foreach (JsonProperty property in element.EnumerateObject())
						table[property.Name] = ToObject(property.Value);
					return table;
				case JsonValueKind.Array:
					var list = new ArrayList();
					foreach (JsonElement item in element.EnumerateArray())
						list.Add(ToObject(item));
					return list;
				case JsonValueKind.Number:
					long integer;
					if (element.TryGetInt64(out integer))
						return integer;
					return element.GetDouble();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		/// <summary>Converts a decoded value to the given type; throws when it does not fit.</summary>
		static object ConvertTo(object value, Type type)
		{
			if (type == typeof(object))
				return value;
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
				return value == null ? null : ConvertTo(value, underlying);
			if (value == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value))
				return value;
			if (type.IsEnum)
			{
				if (value is string)
					return Enum.Parse(type, (string)value, true);
				return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (type == typeof(string))
			{
				if (value is bool)
					return (bool)value ? "true" : "false";
				if (value is Hashtable || value is ArrayList)
					throw new InvalidCastException();
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			if (type == typeof(DateTime))
				return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			if (type.IsPrimitive || type == typeof(decimal))
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

			var list = value as ArrayList;
			if (list != null)
				return ToCollection(list, type);
			var table = value as Hashtable;
			if (table != null)
			{
				if (typeof(IDictionary).IsAssignableFrom(type))
					return ToDictionary(table, type);
				return ToInstance(table, type);
			}
			throw new InvalidCastException("Cannot convert " + value.GetType().Name + " to " + type.Name);
		}

		static object ToCollection(ArrayList list, Type type)
		{
			if (type.IsArray)
			{
				Type elementType = type.GetElementType();
				Array array = Array.CreateInstance(elementType, list.Count);
				for (int i = 0; i < list.Count; i++)
					array.SetValue(ConvertTo(list[i], elementType), i);
				return array;
			}
			Type itemType = typeof(object);
			Type concrete = type;
			if (type.IsGenericType)
			{
				Type[] arguments = type.GetGenericArguments();
				if (arguments.Length == 1)
					itemType = arguments[0];
				if (type.IsInterface)
					concrete = typeof(List<>).MakeGenericType(itemType);
			}
			else if (type.IsInterface)
			{
				concrete = typeof(ArrayList);
			}
			var result = Activator.CreateInstance(concrete) as IList;
			if (result == null)
				throw new InvalidCastException("Cannot fill " + type.Name + " from an array");
			foreach (object item in list)
				result.Add(ConvertTo(item, itemType));
			return result;
		}

		static object ToDictionary(Hashtable table, Type type)
		{
			Type keyType = typeof(object);
			Type valueType = typeof(object);
			Type concrete = type;
			if (type.IsGenericType && type.GetGenericArguments().Length == 2)
			{
				keyType = type.GetGenericArguments()[0];
				valueType = type.GetGenericArguments()[1];
				if (type.IsInterface)
					concrete = typeof(Dictionary<,>).MakeGenericType(keyType, valueType);
			}
			else if (type.IsInterface)
			{
				concrete = typeof(Hashtable);
			}
			var result = (IDictionary)Activator.CreateInstance(concrete);
			foreach (DictionaryEntry entry in table)
				result[ConvertTo(entry.Key, keyType)] = ConvertTo(entry.Value, valueType);
			return result;
		}

		/// <summary>Public fields and writable properties are set by name (exact, else ignoring case); a member that does not fit is left as it is.</summary>
		static object ToInstance(Hashtable table, Type type)
		{
			object instance = Activator.CreateInstance(type, true);
			foreach (DictionaryEntry entry in table)
			{
				string name = (string)entry.Key;
				MemberInfo member = FindMember(type, name, BindingFlags.Public | BindingFlags.Instance)
					?? FindMember(type, name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if (member == null)
					continue;
				try
				{
					var field = member as FieldInfo;
					if (field != null)
						field.SetValue(instance, ConvertTo(entry.Value, field.FieldType));
					else
					{
						var property = (PropertyInfo)member;
						property.SetValue(instance, ConvertTo(entry.Value, property.PropertyType), null);
					}
				}
				catch (Exception)
				{
				}
			}
			return instance;
		}

		static MemberInfo FindMember(Type type, string name, BindingFlags flags)
		{
			FieldInfo field = type.GetField(name, flags);
			if (field != null && !field.IsInitOnly && !field.IsLiteral)
				return field;
			PropertyInfo property;
			try
			{
				property = type.GetProperty(name, flags);
			}
			catch (AmbiguousMatchException)
			{
				return null;
			}
			if (property != null && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
				return property;
			return null;
		}

		#endregion
	}
}
