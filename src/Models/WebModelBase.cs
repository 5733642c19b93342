using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Models
{
	/// <summary>
	/// Base of the models that a server reply fills: each key of the table sets the public field
	/// or property of the same name. Numbers arrive boxed as long or double, objects as Hashtable
	/// and arrays as ArrayList; they are converted to the member's type, nested models and lists
	/// of models included. Keys without a member are ignored.
	/// </summary>
	[Serializable]
	public class WebModelBase
	{
		public virtual void LoadData(Hashtable data)
		{
			Fill(this, data);
		}

		public static void Fill(object target, Hashtable data)
		{
			if (data == null)
				return;

			Type type = target.GetType();
			foreach (DictionaryEntry entry in data)
			{
				string key = entry.Key as string;
				if (key == null)
					continue;

				FieldInfo field = type.GetField(key, BindingFlags.Public | BindingFlags.Instance);
				if (field != null && !field.IsInitOnly)
				{
					field.SetValue(target, Convert(entry.Value, field.FieldType));
					continue;
				}

				PropertyInfo property = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
				if (property != null && property.CanWrite && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
					property.SetValue(target, Convert(entry.Value, property.PropertyType), null);
			}
		}

		public static object Convert(object value, Type type)
		{
			if (value == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value) && !(value is Hashtable && type != typeof(Hashtable) && type != typeof(object)))
				return value;
			if (type.IsEnum)
				return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, System.Convert.ToInt64(value));
			if (type == typeof(string))
				return value.ToString();
			if (type.IsPrimitive || type == typeof(decimal))
				return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);

			var table = value as Hashtable;
			if (table != null)
			{
				object instance = Activator.CreateInstance(type);
				var model = instance as WebModelBase;
				if (model != null)
					model.LoadData(table);
				else
					Fill(instance, table);
				return instance;
			}

			var array = value as IList;
			if (array != null)
			{
				Type elementType = type.IsArray ? type.GetElementType()
					: type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
				foreach (object item in array)
					list.Add(Convert(item, elementType));
				if (type.IsArray)
				{
					Array result = Array.CreateInstance(elementType, list.Count);
					list.CopyTo(result, 0);
					return result;
				}
				return list;
			}

			return value;
		}
	}
}
