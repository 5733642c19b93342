// Stand-in for NodeCanvas's blackboard parameters (NodeCanvas.Framework): a task field holding a
// value of its own, or, when given a name, the blackboard variable of that name.
using UnityEngine;

namespace NodeCanvas.Framework
{
	public abstract class BBParameter
	{
		/// <summary>The blackboard variable this parameter reads and writes; none when empty.</summary>
		public string name { get; set; }

		/// <summary>The blackboard a named parameter is bound to (its task's owner's).</summary>
		public IBlackboard bb { get; set; }

		protected bool isBound
		{
			get { return !string.IsNullOrEmpty(name) && bb != null; }
		}

		internal BBParameter Copy()
		{
			return (BBParameter)MemberwiseClone();
		}
	}

	public class BBParameter<T> : BBParameter
	{
		T ownValue;

		public BBParameter()
		{
		}

		public BBParameter(T value)
		{
			ownValue = value;
		}

		public T value
		{
			get { return isBound ? bb.GetValue<T>(name) : ownValue; }
			set
			{
				if (isBound)
					bb.SetValue(name, value);
				else
					ownValue = value;
			}
		}

		/// <summary>Whether the value is null (a destroyed engine object counts as null).</summary>
		public bool isNull
		{
			get
			{
				object v = value;
				return v == null || (v is Object && (Object)v == null);
			}
		}

		public static implicit operator BBParameter<T>(T value)
		{
			return new BBParameter<T>(value);
		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(name))
				return "$" + name;
			return isNull ? "NULL" : value.ToString();
		}
	}
}
