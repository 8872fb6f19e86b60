using System;
using System.Collections.Generic;
using System.Reflection;

namespace LanveTec.EvneRex.COEA
{
	/// <summary>
	/// A list kept in insertion order whose items are also found by their Name property
	/// (IDriverAgent, IProperty and IParameter each have one).
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class NameIndexList<T> where T : class
	{
		private static readonly PropertyInfo nameProperty = typeof(T).GetProperty("Name");
		private List<T> items = new List<T>();

		public int Count
		{
			get { return items.Count; }
		}

		public void Add(T item)
		{
			items.Add(item);
		}

		public bool Contains(string name)
		{
			return this[name] != null;
		}

		/// <summary> Answers null when i is out of range. </summary>
		public T this[int i]
		{
			get { return (i >= 0 && i < items.Count) ? items[i] : null; }
		}

		/// <summary> Answers the first item of that name, or null when there is none. </summary>
		public T this[string name]
		{
			get
			{
				foreach (T item in items)
				{
					if (item != null && name == (string)nameProperty.GetValue(item, null))
						return item;
				}
				return null;
			}
		}

		public Enumerator GetEnumerator()
		{
			return new Enumerator(items);
		}

		public class Enumerator
		{
			private List<T> items;
			private int index = -1;

			internal Enumerator(List<T> _items)
			{
				items = _items;
			}

			public bool MoveNext()
			{
				if (index < items.Count)
					index++;
				return index < items.Count;
			}

			public T Value
			{
				get { return (index >= 0 && index < items.Count) ? items[index] : null; }
			}
		}
	}
}
