// Stand-in for GameDevWare.Serialization (Json & MessagePack): MsgPack, written and read with the MessagePack package; maps come back as Hashtable, arrays as ArrayList, integers as long.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MessagePack;
using MessagePack.Resolvers;

namespace GameDevWare.Serialization
{
	public static class MsgPack
	{
		static readonly MessagePackSerializerOptions Options = ContractlessStandardResolver.Options;

		/// <summary>
		/// IDictionary is written as a map, any other IList as an array, primitives as themselves,
		/// and other objects as a map of their public members.
		/// </summary>
		public static void Serialize(object value, Stream msgPackOutput)
		{
			MessagePackSerializer.Serialize<object>(msgPackOutput, ToWire(value), Options);
		}

		/// <summary>
		/// Hashtable, ArrayList and object get the decoded tree (Hashtable, ArrayList, long, double,
		/// bool, string, byte[], null); another T is read by its public members. Data that does not
		/// decode, or does not fit T, gives default(T).
		/// </summary>
		public static T Deserialize<T>(Stream msgPackInput)
		{
			try
			{
				Type type = typeof(T);
				if (type == typeof(object) || type == typeof(Hashtable) || type == typeof(ArrayList)
					|| type == typeof(IDictionary) || type == typeof(IList))
				{
					object tree = FromWire(MessagePackSerializer.Deserialize<object>(msgPackInput, Options));
					return tree is T ? (T)tree : default(T);
				}
				return MessagePackSerializer.Deserialize<T>(msgPackInput, Options);
			}
			catch (Exception)
			{
				return default(T);
			}
		}

		static object ToWire(object value)
		{
			if (value == null || value is string || value is byte[])
				return value;
			var dictionary = value as IDictionary;
			if (dictionary != null)
			{
				var map = new Dictionary<object, object>();
				foreach (DictionaryEntry entry in dictionary)
					map[ToWire(entry.Key)] = ToWire(entry.Value);
				return map;
			}
			var list = value as IList;
			if (list != null)
			{
				var array = new object[list.Count];
				for (int i = 0; i < list.Count; i++)
					array[i] = ToWire(list[i]);
				return array;
			}
			return value;
		}

		static object FromWire(object value)
		{
			if (value == null)
				return null;
			var map = value as IDictionary;
			if (map != null)
			{
				var table = new Hashtable();
				foreach (DictionaryEntry entry in map)
					table[FromWire(entry.Key)] = FromWire(entry.Value);
				return table;
			}
			if (value is byte[] || value is string)
				return value;
			var array = value as IList;
			if (array != null)
			{
				var list = new ArrayList(array.Count);
				foreach (object item in array)
					list.Add(FromWire(item));
				return list;
			}
			if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
				return Convert.ToInt64(value);
			if (value is ulong)
				return (ulong)value <= long.MaxValue ? (object)(long)(ulong)value : value;
			if (value is float)
				return (double)(float)value;
			return value;
		}
	}
}
