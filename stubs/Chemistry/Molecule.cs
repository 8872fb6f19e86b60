// STAND-IN support: the small chemistry model shared by the stand-ins for the maker's components
// (ChemDraw control, ChemFinder, MolServer, CoreChemistry, the native libraries behind 007's
// Module1 and 003's ChemScriptPINVOKE). It is not the maker's chemistry engine: a structure is a
// graph of atoms and bonds; formula (Hill order), weight, composition, atom counts with implicit
// hydrogens from the usual valences, H-bond donors (N/O carrying H) and acceptors (N/O), a plain
// (non-canonical) SMILES and a substructure match are computed from that graph. Inside the
// stand-ins a structure's "CDX" bytes are its molfile (or RXN) text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Stubs.Chemistry
{
	public class Atom
	{
		public string Symbol = "C";
		public double X, Y, Z;
		public int Charge, MassDiff, RGroup;
		public int MapNumber;   // reaction atom-atom map number, 0 for none

		/// <summary> An R-group: "R", "R#", "R1".., or an atom named by an RGP property. </summary>
		public bool IsRGroup
		{
			get { return RGroup > 0 || Symbol == "R" || Symbol == "R#" || (Symbol.Length > 1 && Symbol[0] == 'R' && Symbol.Skip(1).All(char.IsDigit)); }
		}
	}

	public class Bond
	{
		public int A1, A2;      // 0-based atom indexes
		public int Order = 1;   // 1, 2, 3; 4 aromatic
		public int Stereo;
	}

	public class Molecule
	{
		public string Name = "", Program = "", Comment = "";
		public List<Atom> Atoms = new List<Atom>();
		public List<Bond> Bonds = new List<Bond>();
		/// <summary> SD data items in file order. </summary>
		public List<KeyValuePair<string, string>> Data = new List<KeyValuePair<string, string>>();

		public IEnumerable<int> Neighbours(int atom)
		{
			foreach (Bond b in Bonds)
			{
				if (b.A1 == atom) yield return b.A2;
				else if (b.A2 == atom) yield return b.A1;
			}
		}

		public Bond BondBetween(int a, int b)
		{
			return Bonds.FirstOrDefault(x => (x.A1 == a && x.A2 == b) || (x.A1 == b && x.A2 == a));
		}

		/// <summary> Hydrogens the valence rules add to an atom that the file leaves implicit. </summary>
		public int ImplicitHydrogens(int index)
		{
			Atom atom = Atoms[index];
			Element e = Element.Get(atom.Symbol);
			if (e == null || e.Valences.Length == 0 || atom.Symbol == "H" && Neighbours(index).Any())
				return 0;
			double sum = Bonds.Where(b => b.A1 == index || b.A2 == index).Sum(b => b.Order == 4 ? 1.5 : b.Order);
			int used = (int)Math.Ceiling(sum - 0.01);
			int shift = atom.Symbol == "C" || atom.Symbol == "Si" ? -Math.Abs(atom.Charge) : atom.Symbol == "B" ? -atom.Charge : atom.Charge;
			foreach (int v in e.Valences)
			{
				if (v + shift >= used)
					return v + shift - used;
			}
			return 0;
		}

		/// <summary> Count of each element, implicit hydrogens included; R-groups are left out. </summary>
		public Dictionary<string, int> ElementCounts()
		{
			var counts = new Dictionary<string, int>();
			for (int i = 0; i < Atoms.Count; i++)
			{
				if (Atoms[i].IsRGroup)
					continue;
				Add(counts, Atoms[i].Symbol, 1);
				int h = ImplicitHydrogens(i);
				if (h > 0)
					Add(counts, "H", h);
			}
			return counts;
		}

		static void Add(Dictionary<string, int> counts, string key, int n)
		{
			int old;
			counts.TryGetValue(key, out old);
			counts[key] = old + n;
		}

		public int TotalCharge { get { return Atoms.Sum(a => a.Charge); } }

		public double Weight { get { return ElementCounts().Sum(p => (Element.Get(p.Key)?.Weight ?? 0) * p.Value); } }

		public double ExactMass { get { return ElementCounts().Sum(p => (Element.Get(p.Key)?.Monoisotopic ?? 0) * p.Value); } }

		/// <summary> Hill order: C, then H, then the rest alphabetically (all alphabetical without C). </summary>
		public static IEnumerable<KeyValuePair<string, int>> HillOrder(Dictionary<string, int> counts)
		{
			bool carbon = counts.ContainsKey("C");
			return counts.OrderBy(p => carbon && p.Key == "C" ? 0 : carbon && p.Key == "H" ? 1 : 2).ThenBy(p => p.Key, StringComparer.Ordinal);
		}

		/// <summary>
		/// The formula text with one flag byte per character: 0 plain, 1 subscript (counts),
		/// 2 superscript (the charge).
		/// </summary>
		public string Formula(List<byte> flags)
		{
			var sb = new StringBuilder();
			foreach (var p in HillOrder(ElementCounts()))
			{
				Append(sb, flags, p.Key, 0);
				if (p.Value > 1)
					Append(sb, flags, p.Value.ToString(CultureInfo.InvariantCulture), 1);
			}
			int q = TotalCharge;
			if (q != 0)
				Append(sb, flags, (Math.Abs(q) > 1 ? Math.Abs(q).ToString(CultureInfo.InvariantCulture) : "") + (q > 0 ? "+" : "-"), 2);
			return sb.ToString();
		}

		internal static void Append(StringBuilder sb, List<byte> flags, string text, byte flag)
		{
			sb.Append(text);
			if (flags != null)
				flags.AddRange(Enumerable.Repeat(flag, text.Length));
		}

		/// <summary> Mass percent of each element, e.g. "C 52.14%, H 13.13%, O 34.73%"; with an element, only that one. </summary>
		public string Composition(string element)
		{
			var counts = ElementCounts();
			double total = Weight;
			if (total <= 0)
				return "";
			return string.Join(", ", HillOrder(counts)
				.Where(p => string.IsNullOrEmpty(element) || string.Equals(p.Key, element, StringComparison.OrdinalIgnoreCase))
				.Select(p => string.Format(CultureInfo.InvariantCulture, "{0} {1:0.00}%", p.Key, 100.0 * (Element.Get(p.Key)?.Weight ?? 0) * p.Value / total)));
		}

		/// <summary> Number of atoms (implicit hydrogens included), or of one element's atoms. </summary>
		public int AtomCount(string element)
		{
			var counts = ElementCounts();
			if (string.IsNullOrEmpty(element))
				return counts.Values.Sum();
			return counts.Where(p => string.Equals(p.Key, element, StringComparison.OrdinalIgnoreCase)).Sum(p => p.Value);
		}

		int AttachedHydrogens(int i)
		{
			return ImplicitHydrogens(i) + Neighbours(i).Count(n => Atoms[n].Symbol == "H");
		}

		/// <summary> N and O atoms that carry at least one hydrogen. </summary>
		public int HBondDonors { get { return Enumerable.Range(0, Atoms.Count).Count(i => IsNO(i) && AttachedHydrogens(i) > 0); } }

		/// <summary> N and O atoms. </summary>
		public int HBondAcceptors { get { return Enumerable.Range(0, Atoms.Count).Count(IsNO); } }

		bool IsNO(int i)
		{
			return Atoms[i].Symbol == "N" || Atoms[i].Symbol == "O";
		}

		/// <summary> A plain SMILES: depth-first, ring closures by digits, no canonical order, no stereo. </summary>
		public string Smiles()
		{
			var heavy = Enumerable.Range(0, Atoms.Count).Where(i => Atoms[i].Symbol != "H" || !Neighbours(i).Any()).ToList();
			var seen = new HashSet<int>();
			var parts = new List<string>();
			foreach (int start in heavy)
			{
				if (seen.Contains(start))
					continue;
				var ring = new Dictionary<Bond, int>();
				var order = new List<int>();
				Collect(start, -1, seen, order);
				// ring bonds: bonds between atoms of this fragment that the walk did not follow
				var tree = new HashSet<Bond>();
				var visited = new HashSet<int>();
				Tree(start, visited, tree);
				int next = 1;
				foreach (Bond b in Bonds.Where(b => order.Contains(b.A1) && order.Contains(b.A2) && !tree.Contains(b)))
					ring[b] = next++;
				var sb = new StringBuilder();
				Write(start, -1, sb, new HashSet<int>(), tree, ring);
				parts.Add(sb.ToString());
			}
			return string.Join(".", parts);
		}

		void Collect(int atom, int from, HashSet<int> seen, List<int> order)
		{
			if (!seen.Add(atom))
				return;
			order.Add(atom);
			foreach (int n in Neighbours(atom))
				if (Atoms[n].Symbol != "H" || Neighbours(n).Count() > 1)
					Collect(n, atom, seen, order);
		}

		void Tree(int atom, HashSet<int> visited, HashSet<Bond> tree)
		{
			visited.Add(atom);
			foreach (int n in Neighbours(atom).ToList())
			{
				if (visited.Contains(n) || (Atoms[n].Symbol == "H" && Neighbours(n).Count() == 1))
					continue;
				tree.Add(BondBetween(atom, n));
				Tree(n, visited, tree);
			}
		}

		static string BondSymbol(Bond b)
		{
			return b.Order == 2 ? "=" : b.Order == 3 ? "#" : b.Order == 4 ? ":" : "";
		}

		void Write(int atom, int from, StringBuilder sb, HashSet<int> done, HashSet<Bond> tree, Dictionary<Bond, int> ring)
		{
			done.Add(atom);
			sb.Append(AtomText(atom));
			foreach (var r in ring.Where(r => r.Key.A1 == atom || r.Key.A2 == atom))
			{
				bool opening = !done.Contains(r.Key.A1 == atom ? r.Key.A2 : r.Key.A1);
				sb.Append(opening ? "" : BondSymbol(r.Key)).Append(r.Value < 10 ? r.Value.ToString() : "%" + r.Value);
			}
			var children = Neighbours(atom).Where(n => n != from && tree.Contains(BondBetween(atom, n)) && !done.Contains(n)).ToList();
			for (int c = 0; c < children.Count; c++)
			{
				bool branch = c < children.Count - 1;
				if (branch) sb.Append('(');
				sb.Append(BondSymbol(BondBetween(atom, children[c])));
				Write(children[c], atom, sb, done, tree, ring);
				if (branch) sb.Append(')');
			}
		}

		static readonly string[] organic = { "B", "C", "N", "O", "P", "S", "F", "Cl", "Br", "I" };

		string AtomText(int i)
		{
			Atom a = Atoms[i];
			if (a.IsRGroup)
				return "*";
			int h = AttachedHydrogens(i) - Neighbours(i).Count(n => Atoms[n].Symbol == "H" && Neighbours(n).Count() > 1);
			if (organic.Contains(a.Symbol) && a.Charge == 0 && a.MassDiff == 0 && !Neighbours(i).Any(n => Atoms[n].Symbol == "H"))
				return a.Symbol;
			var sb = new StringBuilder("[");
			if (a.MassDiff != 0 && Element.Get(a.Symbol) != null)
				sb.Append((int)Math.Round(Element.Get(a.Symbol).Weight) + a.MassDiff);
			sb.Append(a.Symbol);
			if (h > 0) sb.Append('H').Append(h > 1 ? h.ToString() : "");
			if (a.Charge != 0) sb.Append(a.Charge > 0 ? '+' : '-').Append(Math.Abs(a.Charge) > 1 ? Math.Abs(a.Charge).ToString() : "");
			return sb.Append(']').ToString();
		}

		/// <summary>
		/// Whether the query maps into this molecule (hydrogens left out): same element, or an
		/// R-group in the query that takes any atom; same bond order. With full, every mapped atom
		/// that is not an R-group must have no neighbours beyond those of the query.
		/// </summary>
		public bool Contains(Molecule query, bool full)
		{
			return Match(query, full) != null;
		}

		/// <summary> The atom of this molecule each query atom maps to (-1 for hydrogens), or null. </summary>
		public int[] Match(Molecule query, bool full)
		{
			return Match(query, full, null);
		}

		/// <summary> As Match, but only a map that accept (when given) takes; accept sees each complete map in turn. </summary>
		public int[] Match(Molecule query, bool full, Func<int[], bool> accept)
		{
			var q = Enumerable.Range(0, query.Atoms.Count).Where(i => query.Atoms[i].Symbol != "H").ToList();
			int[] map = Enumerable.Repeat(-1, query.Atoms.Count).ToArray();
			return q.Count > 0 && Map(query, q, 0, map, new HashSet<int>(), full, accept) ? map : null;
		}

		bool Map(Molecule query, List<int> q, int k, int[] map, HashSet<int> used, bool full, Func<int[], bool> accept)
		{
			if (k == q.Count)
				return accept == null || accept(map);
			int qa = q[k];
			for (int t = 0; t < Atoms.Count; t++)
			{
				if (used.Contains(t) || Atoms[t].Symbol == "H")
					continue;
				Atom qAtom = query.Atoms[qa];
				if (!qAtom.IsRGroup && qAtom.Symbol != Atoms[t].Symbol)
					continue;
				if (full && !qAtom.IsRGroup && Neighbours(t).Count(n => Atoms[n].Symbol != "H") != query.Neighbours(qa).Count(n => query.Atoms[n].Symbol != "H"))
					continue;
				bool fits = true;
				foreach (int qn in query.Neighbours(qa))
				{
					if (map[qn] < 0)
						continue;
					Bond tb = BondBetween(t, map[qn]);
					if (tb == null || (!qAtom.IsRGroup && !query.Atoms[qn].IsRGroup && tb.Order != query.BondBetween(qa, qn).Order))
						fits = false;
				}
				if (!fits)
					continue;
				map[qa] = t;
				used.Add(t);
				if (Map(query, q, k + 1, map, used, full, accept))
					return true;
				map[qa] = -1;
				used.Remove(t);
			}
			return false;
		}
	}

	/// <summary>
	/// A structure as the stand-ins keep it: one molecule, or a reaction (reactants and products).
	/// </summary>
	public class Structure
	{
		public string Name = "", Program = "", Comment = "";
		public List<Molecule> Reactants = new List<Molecule>();
		public List<Molecule> Products = new List<Molecule>();
		public bool IsReaction;

		public Structure()
		{
		}

		public Structure(Molecule mol)
		{
			Reactants.Add(mol);
			Name = mol.Name;
		}

		public IEnumerable<Molecule> Components { get { return Reactants.Concat(Products); } }

		/// <summary> All atoms and bonds of all components in one molecule. </summary>
		public Molecule Merged
		{
			get
			{
				var m = new Molecule { Name = Name, Program = Program, Comment = Comment };
				foreach (Molecule c in Components)
				{
					int offset = m.Atoms.Count;
					m.Atoms.AddRange(c.Atoms);
					m.Bonds.AddRange(c.Bonds.Select(b => new Bond { A1 = b.A1 + offset, A2 = b.A2 + offset, Order = b.Order, Stereo = b.Stereo }));
					if (!IsReaction)
						m.Data = c.Data;
				}
				return m;
			}
		}

		public bool IsEmpty { get { return !Components.Any(c => c.Atoms.Count > 0); } }

		/// <summary> A molecule's formula, or a reaction's as "A + B -> C". </summary>
		public string Formula(List<byte> flags)
		{
			if (!IsReaction)
				return Merged.Formula(flags);
			var sb = new StringBuilder();
			AppendSide(sb, flags, Reactants);
			Molecule.Append(sb, flags, " -> ", 0);
			AppendSide(sb, flags, Products);
			return sb.ToString();
		}

		static void AppendSide(StringBuilder sb, List<byte> flags, List<Molecule> side)
		{
			for (int i = 0; i < side.Count; i++)
			{
				if (i > 0)
					Molecule.Append(sb, flags, " + ", 0);
				Molecule.Append(sb, null, side[i].Formula(flags), 0);
			}
		}

		/// <summary> The formula with counts in &lt;sub&gt; and the charge in &lt;sup&gt;. </summary>
		public string FormulaHtml()
		{
			var flags = new List<byte>();
			string formula = Formula(flags);
			var sb = new StringBuilder();
			for (int i = 0; i < formula.Length; i++)
			{
				string tag = flags[i] == 1 ? "sub" : flags[i] == 2 ? "sup" : null;
				bool open = tag != null && (i == 0 || flags[i - 1] != flags[i]), close = tag != null && (i == formula.Length - 1 || flags[i + 1] != flags[i]);
				sb.Append(open ? "<" + tag + ">" : "").Append(formula[i]).Append(close ? "</" + tag + ">" : "");
			}
			return sb.ToString();
		}

		public string Smiles()
		{
			if (!IsReaction)
				return Merged.Smiles();
			return string.Join(".", Reactants.Select(m => m.Smiles())) + ">>" + string.Join(".", Products.Select(m => m.Smiles()));
		}
	}
}
