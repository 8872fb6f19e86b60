// STAND-IN support: line notations read into the small chemistry model shared by the stand-ins for
// the maker's components (the ChemDraw control reads them). A SMILES (atoms of the organic subset
// or in brackets with isotope, H count and charge, bonds, branches, ring closures, aromatic lower
// case turned into alternating single and double bonds) and a standard InChI's main layer
// (formula, /c connections, /h fixed and mobile hydrogens; bond orders then follow from the
// valences) become a molecule with 2D coordinates: rings as regular polygons, fused rings on
// their shared bond, chains zigzag, components side by side. Stereo and the InChI's other layers
// are not read. A text that is no such notation throws a FormatException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Stubs.Chemistry
{
	public static class LineNotation
	{
		const double BondLength = 1.5;
		static readonly Regex bracket = new Regex(@"^(\d+)?([A-Z][a-z]?|[a-z][a-z]?|\*)(@*)(?:H(\d*))?([+-]+)?(\d*)(?::\d+)?$");

		public static Molecule ReadSmiles(string smiles)
		{
			var m = new Molecule();
			var aromatic = new List<bool>();
			var hydrogens = new List<int>();
			var raisable = new HashSet<Bond>();
			var open = new Dictionary<int, KeyValuePair<int, char>>();
			var branches = new Stack<int>();
			int prev = -1;
			char bond = '\0';
			for (int i = 0; i < smiles.Length;)
			{
				char c = smiles[i];
				if (c == '(' || c == ')')
				{
					if (c == '(' && prev < 0 || c == ')' && branches.Count == 0)
						throw Bad(smiles);
					if (c == '(') branches.Push(prev); else prev = branches.Pop();
					i++;
				}
				else if ("-=#:/\\".IndexOf(c) >= 0)
					bond = smiles[i++];
				else if (c == '.')
				{
					prev = -1;
					i++;
				}
				else if (char.IsDigit(c) || c == '%')
				{
					int length = c == '%' ? 3 : 1;
					int number;
					if (prev < 0 || i + length > smiles.Length || !int.TryParse(smiles.Substring(c == '%' ? i + 1 : i, length == 3 ? 2 : 1), out number))
						throw Bad(smiles);
					i += length;
					KeyValuePair<int, char> other;
					if (open.TryGetValue(number, out other))
					{
						if (other.Key == prev || m.BondBetween(other.Key, prev) != null)
							throw Bad(smiles);
						AddBond(m, other.Key, prev, bond != '\0' ? bond : other.Value, aromatic, raisable);
						open.Remove(number);
					}
					else
						open[number] = new KeyValuePair<int, char>(prev, bond);
					bond = '\0';
				}
				else
				{
					var atom = new Atom();
					int h = -1, end = i + 1;
					Match a = Match.Empty;
					if (c == '[')
					{
						end = smiles.IndexOf(']', i);
						a = end < 0 ? Match.Empty : bracket.Match(smiles.Substring(i + 1, end - i - 1));
						if (!a.Success || a.Groups[5].Value.Length > 1 && a.Groups[6].Value.Length > 0)
							throw Bad(smiles);
						string sign = a.Groups[5].Value, count = a.Groups[6].Value;
						atom.Symbol = a.Groups[2].Value;
						atom.Charge = sign.Length == 0 ? 0 : (sign[0] == '+' ? 1 : -1) * (count.Length > 0 ? int.Parse(count) : sign.Length);
						h = a.Groups[4].Success ? (a.Groups[4].Value.Length > 0 ? int.Parse(a.Groups[4].Value) : 1) : 0;
						end++;
					}
					else
						atom.Symbol = new[] { "Cl", "Br", "B", "C", "N", "O", "P", "S", "F", "I", "b", "c", "n", "o", "p", "s", "*" }.FirstOrDefault(x => string.CompareOrdinal(smiles, i, x, 0, x.Length) == 0) ?? throw Bad(smiles);
					bool lower = char.IsLower(atom.Symbol[0]);
					end = c == '[' ? end : i + atom.Symbol.Length;
					atom.Symbol = atom.Symbol == "*" ? "R" : char.ToUpperInvariant(atom.Symbol[0]) + atom.Symbol.Substring(1);
					Element e = Element.Get(atom.Symbol);
					if (e == null && atom.Symbol != "R")
						throw Bad(smiles);
					if (c == '[' && a.Groups[1].Success)
						atom.MassDiff = int.Parse(a.Groups[1].Value) - (int)Math.Round(e.Weight);
					i = end;
					m.Atoms.Add(atom);
					aromatic.Add(lower);
					hydrogens.Add(h);
					if (prev >= 0)
						AddBond(m, prev, m.Atoms.Count - 1, bond, aromatic, raisable);
					prev = m.Atoms.Count - 1;
					bond = '\0';
				}
			}
			if (open.Count > 0 || branches.Count > 0 || bond != '\0' || m.Atoms.Count == 0)
				throw Bad(smiles);
			// Each aromatic atom whose valence leaves room for one more bond gets one double bond.
			var allowed = new List<int>[m.Atoms.Count];
			for (int a = 0; a < m.Atoms.Count; a++)
			{
				int used = Used(m, a) + Math.Max(hydrogens[a], 0);
				allowed[a] = new List<int> { aromatic[a] && Valences(m.Atoms[a]).Any(v => v > used) && Valences(m.Atoms[a]).First(v => v >= used) > used ? 1 : 0 };
			}
			int steps = 0;
			if (!Raise(m, new int[m.Atoms.Count], allowed, raisable, ref steps))
				throw Bad(smiles);
			AddHydrogens(m, hydrogens);
			Layout(m);
			return m;
		}

		static Exception Bad(string text)
		{
			return new FormatException("Not a valid line notation: " + text);
		}

		static void AddBond(Molecule m, int a1, int a2, char symbol, List<bool> aromatic, HashSet<Bond> raisable)
		{
			var b = new Bond { A1 = a1, A2 = a2, Order = symbol == '=' ? 2 : symbol == '#' ? 3 : 1 };
			m.Bonds.Add(b);
			if (symbol == ':' || symbol == '\0' && aromatic[a1] && aromatic[a2])
				raisable.Add(b);
		}

		static int Used(Molecule m, int atom)
		{
			return m.Bonds.Where(b => b.A1 == atom || b.A2 == atom).Sum(b => b.Order);
		}

		/// <summary> The atom's valences with its charge counted, as the model's implicit hydrogens count them. </summary>
		static IEnumerable<int> Valences(Atom atom)
		{
			int shift = atom.Symbol == "C" || atom.Symbol == "Si" ? -Math.Abs(atom.Charge) : atom.Symbol == "B" ? -atom.Charge : atom.Charge;
			return (Element.Get(atom.Symbol)?.Valences ?? new int[0]).Select(v => v + shift);
		}

		/// <summary> Hydrogens given for atoms (-1: left implicit) that the valence rules would not give, as atoms. </summary>
		static void AddHydrogens(Molecule m, IList<int> hydrogens)
		{
			for (int a = 0, count = m.Atoms.Count; a < count; a++)
			{
				for (int k = hydrogens[a] > 0 && m.ImplicitHydrogens(a) != hydrogens[a] ? 0 : hydrogens[a]; k < hydrogens[a]; k++)
				{
					m.Atoms.Add(new Atom { Symbol = "H" });
					m.Bonds.Add(new Bond { A1 = a, A2 = m.Atoms.Count - 1 });
				}
			}
		}

		/// <summary>
		/// Raises raisable bonds one order at a time until each atom's added order is one its
		/// allowed list holds; the atom with the fewest choices goes first. False when no way fits.
		/// </summary>
		static bool Raise(Molecule m, int[] added, List<int>[] allowed, HashSet<Bond> raisable, ref int steps)
		{
			int best = -1;
			List<Bond> choices = null;
			for (int a = 0; a < added.Length; a++)
			{
				if (allowed[a].Contains(added[a]))
					continue;
				var options = raisable.Where(b => (b.A1 == a || b.A2 == a) && b.Order < 3 && added[b.A1 + b.A2 - a] < allowed[b.A1 + b.A2 - a].Max()).ToList();
				if (best < 0 || options.Count < choices.Count)
				{
					best = a;
					choices = options;
				}
			}
			if (best < 0)
				return true;
			foreach (Bond b in choices.OrderBy(b => allowed[b.A1 + b.A2 - best].Contains(added[b.A1 + b.A2 - best]) ? 1 : 0))
			{
				if (++steps > 100000)
					return false;
				b.Order++;
				added[b.A1]++;
				added[b.A2]++;
				if (Raise(m, added, allowed, raisable, ref steps))
					return true;
				b.Order--;
				added[b.A1]--;
				added[b.A2]--;
			}
			return false;
		}

		/// <summary> Reads a standard InChI's main layer: formula, connections and hydrogens. </summary>
		public static Molecule ReadInChI(string inchi)
		{
			string[] layers = inchi.Trim().Split('/');
			if (layers.Length < 2 || !Regex.IsMatch(layers[0], @"^InChI=1S?$"))
				throw Bad(inchi);
			string connections = layers.FirstOrDefault(l => l.StartsWith("c"))?.Substring(1) ?? "", hLayer = layers.FirstOrDefault(l => l.StartsWith("h"))?.Substring(1) ?? "";
			string[] formulas = layers[1].Split('.'), tables = connections.Split(';'), hs = hLayer.Split(';');
			var m = new Molecule();
			var hydrogens = new List<int>();
			for (int k = 0; k < formulas.Length; k++)
			{
				int first = m.Atoms.Count;
				Match f = Regex.Match(formulas[k], @"^(?:([A-Z][a-z]?)(\d*))+$");
				if (!f.Success)
					throw Bad(inchi);
				for (int g = 0; g < f.Groups[1].Captures.Count; g++)
				{
					string symbol = f.Groups[1].Captures[g].Value, count = f.Groups[2].Captures[g].Value;
					if (Element.Get(symbol) == null)
						throw Bad(inchi);
					if (symbol != "H")
						for (int n = count.Length > 0 ? int.Parse(count) : 1; n > 0; n--)
						{
							m.Atoms.Add(new Atom { Symbol = symbol });
							hydrogens.Add(0);
						}
				}
				Func<string, int> atom = t =>
				{
					int n = int.Parse(t);
					if (n < 1 || first + n > m.Atoms.Count)
						throw Bad(inchi);
					return first + n - 1;
				};
				// Connections: atom numbers joined by '-', branches in parentheses separated by ','.
				var stack = new Stack<int>();
				int prev = -1;
				foreach (Match t in Regex.Matches(k < tables.Length ? tables[k] : "", @"\d+|[(),-]|."))
				{
					if (char.IsDigit(t.Value[0]))
					{
						int a = atom(t.Value);
						if (prev >= 0 && m.BondBetween(prev, a) == null && prev != a)
							m.Bonds.Add(new Bond { A1 = prev, A2 = a });
						prev = a;
					}
					else if (t.Value == "(")
						stack.Push(prev);
					else if (t.Value == ",")
						prev = stack.Count > 0 ? stack.Peek() : throw Bad(inchi);
					else if (t.Value == ")")
						prev = stack.Count > 0 ? stack.Pop() : throw Bad(inchi);
					else if (t.Value != "-")
						throw Bad(inchi);
				}
				// Hydrogens: "1-3,5H2" fixed on atoms; "(H2,4,5)" mobile, here on the first atoms listed.
				string h = k < hs.Length ? hs[k] : "";
				foreach (Match mobile in Regex.Matches(h, @"\(H(\d*)-?,([\d,]+)\)"))
				{
					int[] atoms = mobile.Groups[2].Value.Split(',').Select(atom).ToArray();
					for (int n = 0; n < (mobile.Groups[1].Value.Length > 0 ? int.Parse(mobile.Groups[1].Value) : 1); n++)
						hydrogens[atoms[n % atoms.Length]]++;
				}
				foreach (Match group in Regex.Matches(Regex.Replace(h, @"\([^)]*\)", ""), @"([\d,-]+?)H(\d*)"))
				{
					foreach (string item in group.Groups[1].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
					{
						string[] range = item.Split('-');
						for (int a = atom(range[0]); a <= atom(range[range.Length - 1]); a++)
							hydrogens[a] += group.Groups[2].Value.Length > 0 ? int.Parse(group.Groups[2].Value) : 1;
					}
				}
			}
			var allowed = Enumerable.Range(0, m.Atoms.Count).Select(a =>
			{
				int used = Used(m, a) + hydrogens[a];
				var left = Valences(m.Atoms[a]).Where(v => v >= used).Select(v => v - used).ToList();
				return left.Count > 0 ? left : new List<int> { 0 };
			}).ToArray();
			int steps = 0;
			if (!Raise(m, new int[m.Atoms.Count], allowed, new HashSet<Bond>(m.Bonds), ref steps))
				throw Bad(inchi);
			AddHydrogens(m, hydrogens);
			Layout(m);
			return m;
		}

		/// <summary> The smallest ring through each bond that closes a ring (one ring per such bond). </summary>
		static List<List<int>> Rings(Molecule m)
		{
			var tree = new HashSet<Bond>();
			var seen = new HashSet<int>();
			for (int s = 0; s < m.Atoms.Count; s++)
			{
				var queue = new Queue<int>();
				if (seen.Add(s))
					queue.Enqueue(s);
				while (queue.Count > 0)
				{
					int a = queue.Dequeue();
					foreach (int n in m.Neighbours(a).Where(seen.Add))
					{
						tree.Add(m.BondBetween(a, n));
						queue.Enqueue(n);
					}
				}
			}
			var rings = new List<List<int>>();
			foreach (Bond closure in m.Bonds.Where(b => !tree.Contains(b)))
			{
				List<int> ring = Path(m, closure.A1, closure.A2, new[] { closure });
				Func<List<int>, bool> known = r => rings.Any(x => x.Count == r.Count && !x.Except(r).Any());
				if (ring != null && known(ring))
					ring = Enumerable.Range(0, ring.Count - 1).Select(i => Path(m, closure.A1, closure.A2, new[] { closure, m.BondBetween(ring[i], ring[i + 1]) }))
						.Where(r => r != null && !known(r)).OrderBy(r => r.Count).FirstOrDefault();
				if (ring != null)
					rings.Add(ring);
			}
			return rings;
		}

		/// <summary> The shortest path of atoms from one atom to another that uses none of the bonds left out, or null. </summary>
		static List<int> Path(Molecule m, int from, int to, Bond[] without)
		{
			var back = new Dictionary<int, int> { { from, -1 } };
			var queue = new Queue<int>(new[] { from });
			while (queue.Count > 0 && !back.ContainsKey(to))
			{
				int a = queue.Dequeue();
				foreach (int n in m.Neighbours(a).Where(n => !back.ContainsKey(n) && !without.Contains(m.BondBetween(a, n))))
				{
					back[n] = a;
					queue.Enqueue(n);
				}
			}
			if (!back.ContainsKey(to))
				return null;
			var path = new List<int>();
			for (int a = to; a >= 0; a = back[a])
				path.Insert(0, a);
			return path;
		}

		/// <summary> 2D coordinates: each component from its first atom outwards, rings as polygons. </summary>
		static void Layout(Molecule m)
		{
			List<List<int>> rings = Rings(m);
			var placed = new bool[m.Atoms.Count];
			double right = 0;
			for (int s = 0; s < m.Atoms.Count; s++)
			{
				if (placed[s])
					continue;
				var component = new List<int>();
				var queue = new Queue<int>();
				List<int> first = rings.FirstOrDefault(r => r.Contains(s));
				if (first != null)
					PlaceRing(m, first, placed, queue);
				else
				{
					placed[s] = true;
					queue.Enqueue(s);
				}
				while (queue.Count > 0)
				{
					int a = queue.Dequeue();
					component.Add(a);
					foreach (List<int> ring in rings.Where(r => r.Contains(a) && r.Any(x => !placed[x])))
						PlaceRing(m, ring, placed, queue);
					PlaceChain(m, a, placed, queue);
				}
				Untangle(m, component);
				double shift = right - component.Min(a => m.Atoms[a].X);
				component.ForEach(a => m.Atoms[a].X += shift);
				right = component.Max(a => m.Atoms[a].X) + 2 * BondLength;
			}
		}

		/// <summary> Crowding: how far pairs of atoms not bonded to each other come inside a bond length. </summary>
		static double Crowding(Molecule m, List<int> atoms)
		{
			double sum = 0;
			foreach (int a in atoms)
				foreach (int b in atoms.Where(b => b > a && m.BondBetween(a, b) == null))
					sum += Math.Pow(Math.Max(0, BondLength - Distance(m.Atoms[a], m.Atoms[b])), 2);
			return sum;
		}

		/// <summary> Mirrors the part beyond a chain bond across that bond wherever that leaves the atoms less crowded. </summary>
		static void Untangle(Molecule m, List<int> atoms)
		{
			double crowding = Crowding(m, atoms);
			for (int pass = 0; pass < 3 && crowding > 0; pass++)
			{
				foreach (Bond b in m.Bonds.Where(b => atoms.Contains(b.A1)).ToList())
				{
					List<int> side = new List<int> { b.A2 };
					for (int k = 0; k < side.Count; k++)
						side.AddRange(m.Neighbours(side[k]).Where(n => !side.Contains(n) && !(side[k] == b.A2 && n == b.A1)));
					if (side.Contains(b.A1))
						continue;
					Atom p = m.Atoms[b.A1], q = m.Atoms[b.A2];
					double l = Distance(p, q), ux = (q.X - p.X) / l, uy = (q.Y - p.Y) / l;
					Action mirror = () => side.ForEach(n =>
					{
						Atom a = m.Atoms[n];
						double dx = a.X - p.X, dy = a.Y - p.Y, along = dx * ux + dy * uy;
						a.X = p.X + 2 * along * ux - dx;
						a.Y = p.Y + 2 * along * uy - dy;
					});
					mirror();
					double after = Crowding(m, atoms);
					if (after < crowding - 1e-9)
						crowding = after;
					else
						mirror();
				}
			}
		}

		static void Put(Molecule m, int atom, double x, double y, bool[] placed, Queue<int> queue)
		{
			m.Atoms[atom].X = x;
			m.Atoms[atom].Y = y;
			placed[atom] = true;
			queue.Enqueue(atom);
		}

		/// <summary> A ring as a regular polygon: on a bond already placed, through an atom already placed, or alone. </summary>
		static void PlaceRing(Molecule m, List<int> ring, bool[] placed, Queue<int> queue)
		{
			int size = ring.Count, start = Enumerable.Range(0, size).FirstOrDefault(i => placed[ring[i]] && placed[ring[(i + 1) % size]]);
			double radius = BondLength / (2 * Math.Sin(Math.PI / size)), step = 2 * Math.PI / size, cx = 0, cy = 0, angle = 0;
			Atom p = m.Atoms[ring[start]], q = m.Atoms[ring[(start + 1) % size]];
			if (placed[ring[start]] && placed[ring[(start + 1) % size]])
			{
				// Fused: the centre on the side of the shared bond away from the atoms around it.
				double mx = (p.X + q.X) / 2, my = (p.Y + q.Y) / 2, ux = p.Y - q.Y, uy = q.X - p.X, length = Math.Sqrt(ux * ux + uy * uy), h = radius * Math.Cos(Math.PI / size);
				var around = m.Neighbours(ring[start]).Concat(m.Neighbours(ring[(start + 1) % size])).Where(n => placed[n] && n != ring[start] && n != ring[(start + 1) % size]).ToList();
				double side = around.Count == 0 || around.Average(n => (m.Atoms[n].X - mx) * ux + (m.Atoms[n].Y - my) * uy) <= 0 ? 1 : -1;
				cx = mx + side * ux / length * h;
				cy = my + side * uy / length * h;
				angle = Math.Atan2(q.Y - cy, q.X - cx);
				step *= Math.Sign((p.X - cx) * (q.Y - cy) - (p.Y - cy) * (q.X - cx));
				start = (start + 1) % size;
			}
			else
			{
				start = Enumerable.Range(0, size).FirstOrDefault(i => placed[ring[i]]);
				Atom a = m.Atoms[ring[start]];
				if (placed[ring[start]])
				{
					// Through one atom: the centre away from that atom's placed neighbours.
					double dx = 0, dy = 0;
					foreach (int n in m.Neighbours(ring[start]).Where(n => placed[n]))
					{
						double l = Distance(m.Atoms[n], a);
						dx -= (m.Atoms[n].X - a.X) / l;
						dy -= (m.Atoms[n].Y - a.Y) / l;
					}
					double d = Math.Sqrt(dx * dx + dy * dy);
					if (d < 1e-6)
					{
						dx = 1;
						d = 1;
					}
					cx = a.X + dx / d * radius;
					cy = a.Y + dy / d * radius;
					angle = Math.Atan2(a.Y - cy, a.X - cx);
				}
				else
					angle = -Math.PI / 2 - step / 2;
			}
			for (int t = 0; t < size; t++)
			{
				int atom = ring[(start + t) % size];
				if (!placed[atom])
					Put(m, atom, cx + radius * Math.Cos(angle + t * step), cy + radius * Math.Sin(angle + t * step), placed, queue);
			}
		}

		/// <summary>
		/// The atom's neighbours not yet placed: spread over the widest gap between its placed
		/// neighbours; a single one at 120 degrees, on the side farther from the atoms placed.
		/// </summary>
		static void PlaceChain(Molecule m, int atom, bool[] placed, Queue<int> queue)
		{
			Atom a = m.Atoms[atom];
			var free = m.Neighbours(atom).Where(n => !placed[n]).ToList();
			var angles = m.Neighbours(atom).Where(n => placed[n]).Select(n => Math.Atan2(m.Atoms[n].Y - a.Y, m.Atoms[n].X - a.X)).OrderBy(x => x).ToList();
			if (free.Count == 0)
				return;
			var candidates = new List<double>();
			if (angles.Count == 0)
				candidates.AddRange(free.Select((n, j) => Math.PI / 6 + j * 2 * Math.PI / free.Count));
			else if (angles.Count == 1 && free.Count == 1)
			{
				var others = Enumerable.Range(0, m.Atoms.Count).Where(n => placed[n] && n != atom).ToList();
				candidates.Add(new[] { angles[0] + 2 * Math.PI / 3, angles[0] - 2 * Math.PI / 3 }.OrderByDescending(x =>
					others.Min(n => Distance(m.Atoms[n], new Atom { X = a.X + BondLength * Math.Cos(x), Y = a.Y + BondLength * Math.Sin(x) }))).First());
			}
			else
			{
				int widest = 0;
				double gap = 0;
				for (int j = 0; j < angles.Count; j++)
				{
					double g = (j + 1 < angles.Count ? angles[j + 1] : angles[0] + 2 * Math.PI) - angles[j];
					if (g > gap)
					{
						gap = g;
						widest = j;
					}
				}
				candidates.AddRange(free.Select((n, j) => angles[widest] + gap * (j + 1) / (free.Count + 1)));
			}
			for (int j = 0; j < free.Count; j++)
				Put(m, free[j], a.X + BondLength * Math.Cos(candidates[j]), a.Y + BondLength * Math.Sin(candidates[j]), placed, queue);
		}

		static double Distance(Atom a, Atom b)
		{
			return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
		}
	}
}
