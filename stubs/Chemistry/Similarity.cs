// STAND-IN support: whole-structure comparisons in the small chemistry model shared by the
// stand-ins for the maker's components. The fingerprint is this model's own, not the maker's: the
// set of paths of up to four bonds through the non-hydrogen atoms, each written as elements and
// bond orders and read from its smaller end; the Tanimoto score of two structures is the share of
// their paths that both have. An exact match is a full-structure match with nothing left over.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Stubs.Chemistry
{
	public static class Similarity
	{
		/// <summary> The paths of up to four bonds through the molecule's non-hydrogen atoms. </summary>
		public static HashSet<string> Fingerprint(this Molecule m)
		{
			var paths = new HashSet<string>();
			for (int i = 0; i < m.Atoms.Count; i++)
				if (m.Atoms[i].Symbol != "H")
					Walk(m, new List<int> { i }, "", paths);
			return paths;
		}

		static void Walk(Molecule m, List<int> path, string bonds, HashSet<string> paths)
		{
			string forward = string.Concat(path.Select((a, k) => (k > 0 ? bonds[k - 1].ToString() : "") + m.Atoms[a].Symbol));
			string backward = string.Concat(Enumerable.Range(0, path.Count).Reverse().Select(k => m.Atoms[path[k]].Symbol + (k > 0 ? bonds[k - 1].ToString() : "")));
			paths.Add(string.CompareOrdinal(forward, backward) <= 0 ? forward : backward);
			if (path.Count > 4)
				return;
			foreach (int n in m.Neighbours(path[path.Count - 1]).Where(n => m.Atoms[n].Symbol != "H" && !path.Contains(n)).ToList())
			{
				path.Add(n);
				Walk(m, path, bonds + m.BondBetween(path[path.Count - 2], n).Order, paths);
				path.RemoveAt(path.Count - 1);
			}
		}

		/// <summary> The Tanimoto score (0..1) of the two molecules' fingerprints; 0 when both are empty. </summary>
		public static double Tanimoto(this Molecule a, Molecule b)
		{
			HashSet<string> x = a.Fingerprint(), y = b.Fingerprint();
			int union = x.Union(y).Count();
			return union == 0 ? 0.0 : (double)x.Intersect(y).Count() / union;
		}

		/// <summary> Whether the molecule is the other one: a full-structure match with the same number of non-hydrogen atoms. </summary>
		public static bool IsSameAs(this Molecule m, Molecule other)
		{
			Func<Molecule, int> heavy = x => x.Atoms.Count(a => a.Symbol != "H");
			return heavy(m) == heavy(other) && m.Contains(other, true);
		}
	}
}
