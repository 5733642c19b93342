// Stand-in for ParadoxNotion's editor attributes (ParadoxNotion.Design), which name and group the
// NodeCanvas tasks in the graph editor; here they only keep their text.
using System;

namespace ParadoxNotion.Design
{
	[AttributeUsage(AttributeTargets.Class)]
	public class CategoryAttribute : Attribute
	{
		public readonly string category;

		public CategoryAttribute(string category)
		{
			this.category = category;
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
	public class NameAttribute : Attribute
	{
		public readonly string name;

		public NameAttribute(string name)
		{
			this.name = name;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class DescriptionAttribute : Attribute
	{
		public readonly string description;

		public DescriptionAttribute(string description)
		{
			this.description = description;
		}
	}
}
