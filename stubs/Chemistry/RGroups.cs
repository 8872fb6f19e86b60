// STAND-IN support: R-group decomposition in the small chemistry model shared by the stand-ins for
// the maker's components. A query's R atoms (Atom.IsRGroup) mark where substituents attach to its
// core (its other atoms, hydrogens left out). A structure fits when the core maps into it (same
// elements and bond orders) and every group outside the mapped core hangs by one bond from a core
// atom that carries an R atom in the query: that R atom takes the group, or a hydrogen when the
// position carries none. Explicit hydrogens count as hydrogen, and fragments that touch no core
// atom (counter-ions, solvents) are left out.
using System.Collections.Generic;
using System.Linq;

namespace Stubs.Chemistry
{
	/// <summary> The group an R atom of a query stands for in one structure. </summary>
	public class Substituent
	{
		/// <summary> The R-group number: 1 for R1. </summary>
		public int RNumber;
		/// <summary> The index of the R atom in the query, and of the core atom that carries it. </summary>
		public int RAtom, CoreAtom;
		/// <summary> The group's atoms and bonds: a copy, with the structure's coordinates; a lone H atom for hydrogen. </summary>
		public Molecule Fragment;
		/// <summary> The index in Fragment of the atom bonded to the core, and the order of that bond. </summary>
		public int Attachment, BondOrder = 1;
	}

	public static class RGroups
	{
		/// <summary> An R atom's number: its RGP number, else the digits of "R1".., else 1. </summary>
		public static int Number(Atom atom)
		{
			int n;
			return atom.RGroup > 0 ? atom.RGroup : int.TryParse(atom.Symbol.Substring(1), out n) && n > 0 ? n : 1;
		}

		/// <summary> The R-group numbers the query carries, ascending; empty when it has no R atom. </summary>
		public static List<int> Numbers(Molecule query)
		{
			return query.Atoms.Where(a => a.IsRGroup).Select(Number).Distinct().OrderBy(n => n).ToList();
		}

		/// <summary>
		/// The substituent of each R-group of the query in the structure, by R number; null when the
		/// structure does not fit the query (or the query has no core).
		/// </summary>
		public static SortedDictionary<int, Substituent> Decompose(Molecule structure, Molecule query)
		{
			List<int> core = Enumerable.Range(0, query.Atoms.Count).Where(i => !query.Atoms[i].IsRGroup && query.Atoms[i].Symbol != "H").ToList();
			SortedDictionary<int, Substituent> found = null;
			if (core.Count > 0)
				structure.Match(Part(query, core), false, map => (found = Split(structure, query, core, map)) != null);
			return found;
		}

		/// <summary> The substituents for one map of the core (map[k]: the structure atom of core[k]), or null. </summary>
		static SortedDictionary<int, Substituent> Split(Molecule structure, Molecule query, List<int> core, int[] map)
		{
			var coreOf = new Dictionary<int, int>();
			for (int k = 0; k < core.Count; k++)
				coreOf[map[k]] = core[k];
			var found = new SortedDictionary<int, Substituent>();
			var grouped = new HashSet<int>();
			foreach (var pair in coreOf)
			{
				var rAtoms = query.Neighbours(pair.Value).Where(r => query.Atoms[r].IsRGroup).ToList();
				foreach (int start in structure.Neighbours(pair.Key).Where(n => !coreOf.ContainsKey(n)))
				{
					if (structure.Atoms[start].Symbol == "H" && structure.Neighbours(start).Count() == 1)
						continue;
					List<int> group = Group(structure, start, coreOf);
					// a group already taken, or bonded to the core a second time (a ring or bridge), or at a place without R
					if (grouped.Contains(start) || group.Sum(g => structure.Neighbours(g).Count(coreOf.ContainsKey)) != 1 || rAtoms.Count == 0)
						return null;
					grouped.UnionWith(group);
					int rAtom = rAtoms[0];
					rAtoms.RemoveAt(0);
					found[Number(query.Atoms[rAtom])] = new Substituent
					{
						RNumber = Number(query.Atoms[rAtom]), RAtom = rAtom, CoreAtom = pair.Value,
						Fragment = Part(structure, group), Attachment = 0, BondOrder = structure.BondBetween(pair.Key, start).Order,
					};
				}
				foreach (int rAtom in rAtoms.Where(r => !found.ContainsKey(Number(query.Atoms[r]))))
					found[Number(query.Atoms[rAtom])] = new Substituent
					{
						RNumber = Number(query.Atoms[rAtom]), RAtom = rAtom, CoreAtom = pair.Value,
						Fragment = new Molecule { Name = "H", Atoms = { new Atom { Symbol = "H" } } },
					};
			}
			return found;
		}

		/// <summary> The atoms reached from start without entering the core, start first. </summary>
		static List<int> Group(Molecule structure, int start, Dictionary<int, int> coreOf)
		{
			var group = new List<int> { start };
			for (int i = 0; i < group.Count; i++)
				group.AddRange(structure.Neighbours(group[i]).Where(n => !coreOf.ContainsKey(n) && !group.Contains(n)));
			return group;
		}

		/// <summary> A copy of the molecule's atoms at the indexes given (in that order) and the bonds between them. </summary>
		static Molecule Part(Molecule m, List<int> atoms)
		{
			var part = new Molecule { Name = m.Name };
			foreach (int i in atoms)
				part.Atoms.Add(new Atom { Symbol = m.Atoms[i].Symbol, X = m.Atoms[i].X, Y = m.Atoms[i].Y, Z = m.Atoms[i].Z, Charge = m.Atoms[i].Charge, MassDiff = m.Atoms[i].MassDiff, RGroup = m.Atoms[i].RGroup });
			foreach (Bond b in m.Bonds.Where(b => atoms.Contains(b.A1) && atoms.Contains(b.A2)))
				part.Bonds.Add(new Bond { A1 = atoms.IndexOf(b.A1), A2 = atoms.IndexOf(b.A2), Order = b.Order, Stereo = b.Stereo });
			return part;
		}
	}
}
