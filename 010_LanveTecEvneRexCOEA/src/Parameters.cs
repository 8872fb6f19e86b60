/*
 * Keeps parameters in a NameIndexList keyed by parameter name.
 */
using System;
using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.COEA
{
	[ComVisible(false)]
	public class Parameters: IParameters
	{
		private NameIndexList<IParameter> list = new NameIndexList<IParameter> ();
		public int Count
		{
			get { return list.Count; }
		}
		public bool Add(IParameter para)
		{
			bool bAdd = false;
			// A null parameter or a repeated name is refused with false.
			if (para != null && !list.Contains(para.Name))
			{
				list.Add(para);
				bAdd = true;
			}
			return bAdd;
		}
		public IParameter Nth(int i)
		{
			IParameter ret = null;
			if (i>=0 && i < Count)
			{
				NameIndexList<IParameter>.Enumerator en = list.GetEnumerator();
				// Walks the enumerator i+1 steps, so lookup cost grows with the index; an index
				// outside 0..Count-1 gives null.
				for (int j=0; j<=i; j++)
					en.MoveNext();
				ret = en.Value;
			}
			return ret;
		}
		public IParameter Which(string name)
		{
			return name == null ? null : list[name];
		}
	}
}
