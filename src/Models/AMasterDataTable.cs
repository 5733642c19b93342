using System;
using System.Collections;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// A table of the master data: the rows of one key of the master file, an array of objects
	/// whose members are the row's members
	/// </summary>
	[Serializable]
	public abstract class AMasterDataTable<T> where T : WebModelBase, new()
	{
		protected List<T> rows = new List<T>();

		/// <summary>
		/// False until a master file holding this table's key was loaded
		/// </summary>
		public bool IsLoaded { get; private set; }

		/// <summary>
		/// Replaces the rows with one per object of the array; entries that are not objects are
		/// skipped. A null array empties the table and leaves it not loaded
		/// </summary>
		public void LoadData(ArrayList data)
		{
			var newRows = new List<T>();
			if (data != null)
			{
				foreach (object entry in data)
				{
					var table = entry as Hashtable;
					if (table == null)
					{
						continue;
					}
					T row = new T();
					row.LoadData(table);
					newRows.Add(row);
				}
			}
			rows = newRows;
			IsLoaded = data != null;
		}
	}
}
