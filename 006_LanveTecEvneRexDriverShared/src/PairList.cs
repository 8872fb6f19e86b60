/*
 * Keeps key-value pairs in insertion order in one list and searches it linearly by key with
 * Equals. Add rejects an existing key, so each key appears once. Lookups by index or key, Remove,
 * and the Keys and Values copies all walk that same list.
 */
using System;
using System.Collections.Generic;

namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// Pairlist is a ordered key-value pair.
	/// </summary>
	public class PairList<TKey, TValue>
	{
		public PairList()
		{
		}

		private List<KeyValuePair<TKey,TValue>> items = 
			new List<KeyValuePair<TKey,TValue>>();

		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		public KeyValuePair<TKey,TValue> this[int i]
		{
			get
			{
				if(i < 0 || i >= Count )
				{
					throw new Exception("Out of range");
				}

				return items[i];
			}
		}

		public TValue this[TKey key]
		{
			get
			{
				foreach(KeyValuePair<TKey,TValue> item in items)
				{
                    TKey k = item.Key;
					if(k.Equals(key))
					{
						return item.Value;
					}
				}
				// A missing key is not an error: reference types give null and numbers give zero.
				return default(TValue);
			}
			// Only replaces the value of an existing key, keeping its position; an unknown key
			// adds nothing.
			set
			{
				int i = 0;
				foreach(KeyValuePair<TKey,TValue> item in items)
				{
					if(item.Key.Equals(key))
					{
						items[i] = new KeyValuePair<TKey, TValue>(key, value);
						return;
					}
					i++;
				}
			}
		}
		

		public bool Contains(TKey key)
		{
			foreach(KeyValuePair<TKey,TValue> item in items)
			{
				if(item.Key.Equals(key))
				{
					return true;
				}
			}

			return false;
		}

		public void Add(TKey key, TValue val)
		{
			if(!Contains(key))
			{
				items.Add(new KeyValuePair<TKey,TValue>(key,val));
			}
			else
			{
				throw new Exception("Key already exists!");
			}
		}

		public void Clear()
		{
			items.Clear();	
		}

		/// <summary>
		/// Removes only the first entry whose key equals the string; nothing happens if none does.
		/// </summary>
		public void Remove(string key)
		{
			int i = 0;
			foreach(KeyValuePair<TKey,TValue> item in items)
			{
				if(item.Key.Equals(key))
				{
					items.RemoveAt(i);
					return;
				}
				i++;
			}
		}
		
		/// <summary>
		/// Builds a fresh array on each call, in insertion order, so replacing its elements leaves
		/// the list untouched.
		/// </summary>
		public TValue[] Values
		{
			get
			{
				int i = 0;
				TValue[] rval = new TValue[Count];
				foreach(KeyValuePair<TKey,TValue> item in items)
				{					
					rval[i++] = item.Value;
				}
				return rval;
			}
		}

		public TKey[] Keys
		{
			get
			{
				int i = 0;
				TKey[] rkey = new TKey[Count];
				foreach(KeyValuePair<TKey,TValue> item in items)
				{
					rkey[i++] = item.Key;
				}
				return rkey;

			}
		}
	}
}
