/*
 * Collects driver properties, keeping those of class Reserved in a separate list. Count and Nth
 * ignore that list, but Which still searches it after the regular list.
 */
using System;

namespace LanveTec.EvneRex.COEA
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CreateProperties
	{
		/// <summary>
		/// Factory that exposes the internal Properties type as IProperties.
		/// </summary>
		public static IProperties Create()
		{
			return new Properties();
		}
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	internal class Properties : IProperties
	{
		private NameIndexList<IProperty> list = new NameIndexList<IProperty>();
		private NameIndexList<IProperty> reservedProperties = new NameIndexList<IProperty> ();

		public int Count
		{
			get { return list.Count; }
		}
		public bool Add(IProperty prop)
		{
			bool bAdd = false;
			// A name is refused if it exists in either list, so names stay unique across both.
			if (prop != null && !list.Contains(prop.Name) && !reservedProperties.Contains(prop.Name))
			{
				if (prop.Class == PropertyClass.Reserved)
					reservedProperties.Add(prop);
				else
					list.Add(prop);
				bAdd = true;
			}
			return bAdd;
		}
		public IProperty Nth(int i)
		{
			return list[i];
		}
		public IProperty Which(string name)
		{
			if (name == null)
				return null;
			IProperty prop = list[name];
			if (prop == null)
				prop = reservedProperties[name];
			return prop;
		}
	}
}
