// Stand-in for NodeCanvas's blackboard (NodeCanvas.Framework): named variables on the graph
// owner's object, read and written by the tasks. The variables are a serialized list, so a copy
// of the object (Instantiate) keeps them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
	public interface IBlackboard
	{
		T GetValue<T>(string varName);
		void SetValue(string varName, object value);
	}

	public class Blackboard : MonoBehaviour, IBlackboard
	{
		[Serializable]
		public class Variable
		{
			public string name;
			public object value;
		}

		public List<Variable> variables = new List<Variable>();

		Variable Find(string varName)
		{
			return variables.Find(v => v.name == varName);
		}

		/// <summary>The variable's value as T; the default of T when missing or of another type.</summary>
		public T GetValue<T>(string varName)
		{
			Variable variable = Find(varName);
			if (variable == null || variable.value == null)
				return default(T);
			if (variable.value is T)
				return (T)variable.value;
			if (variable.value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)) && !typeof(T).IsEnum)
			{
				try
				{
					return (T)Convert.ChangeType(variable.value, typeof(T));
				}
				catch (Exception)
				{
				}
			}
			return default(T);
		}

		/// <summary>Sets the variable, adding it when missing.</summary>
		public void SetValue(string varName, object value)
		{
			Variable variable = Find(varName);
			if (variable == null)
				variables.Add(new Variable { name = varName, value = value });
			else
				variable.value = value;
		}
	}
}
