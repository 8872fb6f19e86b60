// STAND-IN support: the reaction atom-atom map of the small chemistry model shared by the stand-ins
// for the maker's components (used by the native library behind 007's Module1). Each product atom
// gets the map number of the reactant atom it came from: the largest common part (connected, same
// elements, same bonds) of one reactant's and one product's atoms not mapped yet is matched, then the
// next largest, until none is left; hydrogens and atoms left over keep 0. A part does not run across
// the single bond from a carbonyl carbon to a heteroatom, the bond a nucleophilic acyl substitution
// breaks: so an ester's alkoxy oxygen comes from the alcohol and the water's oxygen from the acid.
using System.Collections.Generic;
using System.Linq;

namespace Stubs.Chemistry
{
	public static class AtomMap
	{
		/// <summary> Removes every map number of the structure. </summary>
		public static void Clear(Structure s)
		{
			foreach (Atom a in s.Components.SelectMany(m => m.Atoms))
				a.MapNumber = 0;
		}

		/// <summary> Numbers each reactant atom found again in a product, and that product atom alike, 1, 2, ... </summary>
		public static void Map(Structure s)
		{
			Clear(s);
			var from = new Dictionary<Atom, Atom>();    // reactant atom -> product atom
			var taken = new HashSet<Atom>();
			for (;;)
			{
				int[] best = null;
				Molecule bestR = null, bestP = null;
				foreach (Molecule r in s.Reactants)
				{
					foreach (Molecule p in s.Products)
					{
						int[] part = LargestPart(r, p, i => !from.ContainsKey(r.Atoms[i]), j => !taken.Contains(p.Atoms[j]));
						if (part != null && (best == null || part.Count(j => j >= 0) > best.Count(j => j >= 0)))
						{
							best = part;
							bestR = r;
							bestP = p;
						}
					}
				}
				if (best == null)
					break;
				for (int i = 0; i < best.Length; i++)
				{
					if (best[i] >= 0)
						taken.Add(from[bestR.Atoms[i]] = bestP.Atoms[best[i]]);
				}
			}
			int n = 0;
			foreach (Atom a in s.Reactants.SelectMany(m => m.Atoms).Where(from.ContainsKey))
				a.MapNumber = from[a].MapNumber = ++n;
		}

		/// <summary> The product atom each free reactant atom of the largest common part maps to (-1 outside it), or null. </summary>
		static int[] LargestPart(Molecule r, Molecule p, System.Func<int, bool> freeR, System.Func<int, bool> freeP)
		{
			int[] best = null;
			int bestSize = 0, budget = 20000;
			for (int i = 0; i < r.Atoms.Count; i++)
			{
				for (int j = 0; j < p.Atoms.Count; j++)
				{
					if (r.Atoms[i].Symbol == "H" || r.Atoms[i].Symbol != p.Atoms[j].Symbol || !freeR(i) || !freeP(j))
						continue;
					int[] map = Enumerable.Repeat(-1, r.Atoms.Count).ToArray();
					map[i] = j;
					Grow(r, p, freeR, freeP, map, 1, ref best, ref bestSize, ref budget);
				}
			}
			return best;
		}

		/// <summary>
		/// Adds to the part the first reactant atom bonded to it that has a product atom to go with,
		/// trying each such product atom in turn; keeps the largest part found.
		/// </summary>
		static void Grow(Molecule r, Molecule p, System.Func<int, bool> freeR, System.Func<int, bool> freeP, int[] map, int size, ref int[] best, ref int bestSize, ref int budget)
		{
			if (size > bestSize)
			{
				best = (int[])map.Clone();
				bestSize = size;
			}
			if (--budget < 0)
				return;
			for (int i = 0; i < r.Atoms.Count; i++)
			{
				if (map[i] >= 0 || !freeR(i) || !Enumerable.Range(0, map.Length).Any(k => map[k] >= 0 && Link(r, i, k) > 0))
					continue;
				var fits = Enumerable.Range(0, p.Atoms.Count).Where(j => p.Atoms[j].Symbol == r.Atoms[i].Symbol && freeP(j) && !map.Contains(j)
					&& Enumerable.Range(0, map.Length).All(k => map[k] < 0 || Link(r, i, k) == Link(p, j, map[k]))).ToList();
				if (fits.Count == 0)
					continue;
				foreach (int j in fits)
				{
					map[i] = j;
					Grow(r, p, freeR, freeP, map, size + 1, ref best, ref bestSize, ref budget);
				}
				map[i] = -1;
				return;
			}
		}

		/// <summary> The order of the bond between two atoms that a part may run across, else 0. </summary>
		static int Link(Molecule m, int a, int b)
		{
			Bond bond = m.BondBetween(a, b);
			if (bond == null)
				return 0;
			return bond.Order == 1 && (Carbonyl(m, a) && Hetero(m, b) || Carbonyl(m, b) && Hetero(m, a)) ? 0 : bond.Order;
		}

		static bool Carbonyl(Molecule m, int c)
		{
			return m.Atoms[c].Symbol == "C" && m.Neighbours(c).Any(o => m.Atoms[o].Symbol == "O" && m.BondBetween(c, o).Order == 2);
		}

		static bool Hetero(Molecule m, int a)
		{
			return m.Atoms[a].Symbol != "C" && m.Atoms[a].Symbol != "H";
		}
	}
}
