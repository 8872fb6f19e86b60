// STAND-IN support: text formats of the small chemistry model shared by the stand-ins for the
// maker's components: MDL molfile (V2000 read/write, V3000 read/write), RXN (V2000 read, V2000 and
// V3000 write), SD files (records with data items) and the atoms and bonds of a CEXML document.
// Atoms keep their atom-atom map number (the V2000 atom line's mapping field, V3000's aamap).
// A reader stops right after the structure it reads (after "M  END"), so a structure can be read
// from a buffer whose length is not known.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Stubs.Chemistry
{
	/// <summary>
	/// Turns MDL text into the shared Molecule and Structure model and back. Parse and Read take
	/// one record, ReadMolfile picks the fixed-column V2000 parser or ReadV3000 from the counts
	/// line, and ReadSD runs ReadMolfile and then collects each record's data items. The writers
	/// build strings with the invariant culture and turn 0-based bond atom indexes into the file's
	/// 1-based ones. They write an atom's mass as the rounded average element weight plus MassDiff,
	/// which reverses how MASS and ISO values are read. No state is kept between calls; only the
	/// TextReader's position links one read to the next.
	/// </summary>
	public static class MolText
	{
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		/// <summary> A molecule or reaction from molfile or RXN text, or null if the text holds none. </summary>
		public static Structure Parse(string text)
		{
			return text == null ? null : Read(new StringReader(text));
		}

		/// <summary> Reads one molfile or RXN from the reader and stops after it. </summary>
		public static Structure Read(TextReader r)
		{
			string first = r.ReadLine();
			if (first == null)
				return null;
			if (!first.StartsWith("$RXN"))
			{
				Molecule m = ReadMolfile(first, r);
				return m == null ? null : new Structure(m);
			}
			var s = new Structure { IsReaction = true, Name = r.ReadLine() ?? "", Program = (r.ReadLine() ?? "").Trim(), Comment = r.ReadLine() ?? "" };
			string counts = r.ReadLine();
			int nr, np;
			if (counts == null || !TryInt(counts, 0, 3, out nr) || !TryInt(counts, 3, 3, out np))
				return null;
			for (int i = 0; i < nr + np; i++)
			{
				if (r.ReadLine() != "$MOL")
					return null;
				Molecule m = ReadMolfile(r.ReadLine(), r);
				if (m == null)
					return null;
				(i < nr ? s.Reactants : s.Products).Add(m);
			}
			return s;
		}

		static bool TryInt(string s, int start, int len, out int value)
		{
			value = 0;
			return start < s.Length && int.TryParse(s.Substring(start, Math.Min(len, s.Length - start)).Trim(), NumberStyles.Integer, inv, out value);
		}

		static int Int(string s, int start, int len)
		{
			int v;
			TryInt(s, start, len, out v);
			return v;
		}

		static double Dbl(string s, int start, int len)
		{
			double v;
			return start < s.Length && double.TryParse(s.Substring(start, Math.Min(len, s.Length - start)).Trim(), NumberStyles.Float, inv, out v) ? v : 0;
		}

		/// <summary> A molfile whose first (name) line has been read already; null if it is not one. </summary>
		public static Molecule ReadMolfile(string name, TextReader r)
		{
			if (name == null)
				return null;
			var m = new Molecule { Name = name, Program = (r.ReadLine() ?? "").Trim(), Comment = r.ReadLine() ?? "" };
			string counts = r.ReadLine();
			if (counts == null)
				return null;
			if (counts.Contains("V3000"))
				return ReadV3000(m, r) ? m : null;
			int na, nb;
			if (!TryInt(counts, 0, 3, out na) || !TryInt(counts, 3, 3, out nb))
				return null;
			for (int i = 0; i < na; i++)
			{
				string l = r.ReadLine();
				if (l == null)
					return null;
				int code = Int(l, 36, 3);
				m.Atoms.Add(new Atom
				{
					X = Dbl(l, 0, 10), Y = Dbl(l, 10, 10), Z = Dbl(l, 20, 10),
					Symbol = l.Length > 31 ? l.Substring(31, Math.Min(3, l.Length - 31)).Trim() : "C",
					MassDiff = Int(l, 34, 2),
					Charge = code >= 1 && code <= 7 && code != 4 ? 4 - code : 0,
					MapNumber = Int(l, 60, 3),
				});
			}
			for (int i = 0; i < nb; i++)
			{
				string l = r.ReadLine();
				if (l == null)
					return null;
				m.Bonds.Add(new Bond { A1 = Int(l, 0, 3) - 1, A2 = Int(l, 3, 3) - 1, Order = Int(l, 6, 3), Stereo = Int(l, 9, 3) });
			}
			bool chargesReset = false;
			for (string l = r.ReadLine(); l != null && !l.StartsWith("M  END") && l != "$$$$"; l = r.ReadLine())
			{
				string[] t = l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				// An alias line is followed by a line holding the alias text, and this stub skips
				// that text, so aliases are dropped; in the MDL molfile format, that text is the
				// atom's label.
				if (l.StartsWith("A  "))
				{
					r.ReadLine();
					continue;
				}
				// Only the CHG, ISO and RGP properties are read here; other properties that the
				// V2000 format defines, such as RAD, are passed over, so their values are lost.
				if (t.Length < 3 || t[0] != "M" || !(t[1] == "CHG" || t[1] == "ISO" || t[1] == "RGP"))
					continue;
				if (t[1] == "CHG" && !chargesReset)
				{
					m.Atoms.ForEach(a => a.Charge = 0);
					chargesReset = true;
				}
				for (int k = 3; k + 1 < t.Length; k += 2)
				{
					int idx = int.Parse(t[k], inv) - 1, v = int.Parse(t[k + 1], inv);
					if (idx < 0 || idx >= m.Atoms.Count)
						continue;
					Atom a = m.Atoms[idx];
					if (t[1] == "CHG") a.Charge = v;
					else if (t[1] == "RGP") a.RGroup = v;
					else a.MassDiff = v - (int)Math.Round(Element.Get(a.Symbol)?.Weight ?? v);
				}
			}
			return m;
		}

		static bool ReadV3000(Molecule m, TextReader r)
		{
			string section = "";
			var index = new Dictionary<string, int>();
			for (string l = r.ReadLine(); l != null && !l.StartsWith("M  END"); l = r.ReadLine())
			{
				while (l.EndsWith("-"))
					l = l.Substring(0, l.Length - 1) + (r.ReadLine() ?? "").Substring(Math.Min(7, l.Length));
				if (!l.StartsWith("M  V30 "))
					continue;
				string[] t = l.Substring(7).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (t.Length == 0)
					continue;
				if (t[0] == "BEGIN" || t[0] == "END")
				{
					section = t[0] == "BEGIN" && t.Length > 1 ? t[1] : "";
					continue;
				}
				if (section == "ATOM" && t.Length >= 5)
				{
					var a = new Atom { Symbol = t[1], X = double.Parse(t[2], inv), Y = double.Parse(t[3], inv), Z = double.Parse(t[4], inv) };
					if (t.Length > 5) a.MapNumber = int.Parse(t[5], inv);
					foreach (string kv in t.Skip(6))
					{
						if (kv.StartsWith("CHG=")) a.Charge = int.Parse(kv.Substring(4), inv);
						else if (kv.StartsWith("MASS=")) a.MassDiff = (int)Math.Round(double.Parse(kv.Substring(5), inv) - (Element.Get(a.Symbol)?.Weight ?? 0));
						else if (kv.StartsWith("RGROUPS=")) a.RGroup = int.Parse(kv.Trim(')').Split(' ', '(').Last(), inv);
					}
					index[t[0]] = m.Atoms.Count;
					m.Atoms.Add(a);
				}
				else if (section == "BOND" && t.Length >= 4 && index.ContainsKey(t[2]) && index.ContainsKey(t[3]))
				{
					m.Bonds.Add(new Bond { Order = int.Parse(t[1], inv), A1 = index[t[2]], A2 = index[t[3]] });
				}
			}
			return true;
		}

		/// <summary> Molfile text (V2000, or V3000 when asked), ending with "M  END". </summary>
		public static string WriteMolfile(Molecule m, bool v3000)
		{
			var sb = new StringBuilder();
			sb.Append(m.Name).Append('\n').Append("  ").Append(m.Program).Append('\n').Append(m.Comment).Append('\n');
			if (v3000)
			{
				sb.Append("  0  0  0     0  0            999 V3000\n");
				WriteCtab(sb, m);
				return sb.Append("M  END\n").ToString();
			}
			sb.AppendFormat(inv, "{0,3}{1,3}  0  0  0  0  0  0  0  0999 V2000\n", m.Atoms.Count, m.Bonds.Count);
			foreach (Atom a in m.Atoms)
			{
				int code = a.Charge >= -3 && a.Charge <= 3 && a.Charge != 0 ? 4 - a.Charge : 0;
				sb.AppendFormat(inv, "{0,10:0.0000}{1,10:0.0000}{2,10:0.0000} {3,-3}{4,2}{5,3}  0  0  0  0  0  0  0{6,3}  0  0\n",
					a.X, a.Y, a.Z, a.IsRGroup ? "R#" : a.Symbol, a.MassDiff, code, a.MapNumber);
			}
			foreach (Bond b in m.Bonds)
				sb.AppendFormat(inv, "{0,3}{1,3}{2,3}{3,3}\n", b.A1 + 1, b.A2 + 1, b.Order, b.Stereo);
			AppendProperty(sb, m, "CHG", a => a.Charge != 0, a => a.Charge);
			AppendProperty(sb, m, "RGP", a => a.IsRGroup, RGroups.Number);
			return sb.Append("M  END\n").ToString();
		}

		static void AppendProperty(StringBuilder sb, Molecule m, string name, Func<Atom, bool> where, Func<Atom, int> value)
		{
			var items = Enumerable.Range(0, m.Atoms.Count).Where(i => where(m.Atoms[i])).ToList();
			for (int k = 0; k < items.Count; k += 8)
			{
				var chunk = items.Skip(k).Take(8).ToList();
				sb.AppendFormat(inv, "M  {0}{1,3}", name, chunk.Count);
				foreach (int i in chunk)
					sb.AppendFormat(inv, " {0,3} {1,3}", i + 1, value(m.Atoms[i]));
				sb.Append('\n');
			}
		}

		static void WriteCtab(StringBuilder sb, Molecule m)
		{
			sb.Append("M  V30 BEGIN CTAB\n").AppendFormat(inv, "M  V30 COUNTS {0} {1} 0 0 0\nM  V30 BEGIN ATOM\n", m.Atoms.Count, m.Bonds.Count);
			for (int i = 0; i < m.Atoms.Count; i++)
			{
				Atom a = m.Atoms[i];
				sb.AppendFormat(inv, "M  V30 {0} {1} {2:0.0000} {3:0.0000} {4:0.0000} {5}", i + 1, a.IsRGroup ? "R#" : a.Symbol, a.X, a.Y, a.Z, a.MapNumber);
				if (a.Charge != 0) sb.AppendFormat(inv, " CHG={0}", a.Charge);
				if (a.MassDiff != 0) sb.AppendFormat(inv, " MASS={0}", (int)Math.Round(Element.Get(a.Symbol)?.Weight ?? 0) + a.MassDiff);
				if (a.IsRGroup) sb.AppendFormat(inv, " RGROUPS=(1 {0})", RGroups.Number(a));
				sb.Append('\n');
			}
			sb.Append("M  V30 END ATOM\nM  V30 BEGIN BOND\n");
			for (int i = 0; i < m.Bonds.Count; i++)
				sb.AppendFormat(inv, "M  V30 {0} {1} {2} {3}\n", i + 1, m.Bonds[i].Order, m.Bonds[i].A1 + 1, m.Bonds[i].A2 + 1);
			sb.Append("M  V30 END BOND\nM  V30 END CTAB\n");
		}

		/// <summary> A molecule as a molfile, a reaction as an RXN file (V2000, or V3000 when asked). </summary>
		public static string Write(Structure s, bool v3000)
		{
			if (!s.IsReaction)
			{
				Molecule m = s.Merged;
				m.Name = s.Name;
				return WriteMolfile(m, v3000);
			}
			var sb = new StringBuilder(v3000 ? "$RXN V3000\n" : "$RXN\n");
			sb.Append(s.Name).Append('\n').Append("  ").Append(s.Program).Append('\n').Append(s.Comment).Append('\n');
			if (v3000)
			{
				sb.AppendFormat(inv, "M  V30 COUNTS {0} {1}\n", s.Reactants.Count, s.Products.Count);
				foreach (var side in new[] { "REACTANT", "PRODUCT" })
				{
					sb.Append("M  V30 BEGIN ").Append(side).Append('\n');
					foreach (Molecule m in side == "REACTANT" ? s.Reactants : s.Products)
						WriteCtab(sb, m);
					sb.Append("M  V30 END ").Append(side).Append('\n');
				}
				return sb.Append("M  END\n").ToString();
			}
			sb.AppendFormat(inv, "{0,3}{1,3}\n", s.Reactants.Count, s.Products.Count);
			foreach (Molecule m in s.Components)
				sb.Append("$MOL\n").Append(WriteMolfile(m, false));
			return sb.ToString();
		}

		/// <summary> The records of an SD file, each molecule with its data items. </summary>
		public static IEnumerable<Molecule> ReadSD(TextReader r)
		{
			for (string name = r.ReadLine(); name != null; name = r.ReadLine())
			{
				Molecule m = ReadMolfile(name, r);
				if (m == null)
					yield break;
				string field = null;
				var value = new StringBuilder();
				for (string l = r.ReadLine(); l != null && l != "$$$$"; l = r.ReadLine())
				{
					if (field == null && l.StartsWith(">") && l.Contains("<") && l.IndexOf('>', l.IndexOf('<')) > 0)
					{
						int open = l.IndexOf('<');
						field = l.Substring(open + 1, l.IndexOf('>', open) - open - 1);
						value.Clear();
					}
					else if (field != null && l.Length == 0)
					{
						m.Data.Add(new KeyValuePair<string, string>(field, value.ToString()));
						field = null;
					}
					else if (field != null)
					{
						value.Append(value.Length > 0 ? "\n" : "").Append(l);
					}
				}
				if (field != null)
					m.Data.Add(new KeyValuePair<string, string>(field, value.ToString()));
				yield return m;
			}
		}

		/// <summary> Writes the molecule as an SD record: molfile, data items and "$$$$". </summary>
		public static void WriteSDRecord(TextWriter w, Molecule m, bool v3000)
		{
			w.Write(WriteMolfile(m, v3000));
			foreach (var item in m.Data)
				w.Write("> <" + item.Key + ">\n" + item.Value + "\n\n");
			w.Write("$$$$\n");
		}

		/// <summary> The atoms and bonds of a CEXML document (attributes id, symbol, x, y, z, charge; atom1, atom2, order). </summary>
		public static Molecule FromCexml(string cexml)
		{
			var doc = new XmlDocument();
			doc.LoadXml(cexml);
			var m = new Molecule { Name = doc.DocumentElement.GetAttribute("title") };
			var index = new Dictionary<string, int>();
			foreach (XmlElement a in doc.DocumentElement.SelectNodes("atom"))
			{
				index[a.GetAttribute("id")] = m.Atoms.Count;
				m.Atoms.Add(new Atom
				{
					Symbol = a.GetAttribute("symbol"),
					X = Attr(a, "x"), Y = Attr(a, "y"), Z = Attr(a, "z"),
					Charge = (int)Math.Round(Attr(a, "charge")),
				});
			}
			foreach (XmlElement b in doc.DocumentElement.SelectNodes("bond"))
			{
				string order = b.GetAttribute("order");
				if (index.ContainsKey(b.GetAttribute("atom1")) && index.ContainsKey(b.GetAttribute("atom2")))
					m.Bonds.Add(new Bond
					{
						A1 = index[b.GetAttribute("atom1")], A2 = index[b.GetAttribute("atom2")],
						Order = order == "double" ? 2 : order == "triple" ? 3 : order == "delocalized" ? 4 : 1,
					});
			}
			return m;
		}

		static double Attr(XmlElement e, string name)
		{
			double v;
			return double.TryParse(e.GetAttribute(name), NumberStyles.Float, inv, out v) ? v : 0;
		}
	}
}
