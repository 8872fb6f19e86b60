using System.Collections.Generic;

namespace LanveTec.EvneRex.COEA
{
	/// <summary> A set of distinct values (Add, Contains). </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Set<T> : HashSet<T>
	{
	}
}
