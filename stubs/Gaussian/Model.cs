// STAND-IN support for the Gaussian stand-in (Program.cs): the input deck read into sections, and
// a small model of the molecule that gives every value the stand-in writes. Bonds are pairs of
// atoms closer than 1.25 times their covalent radii; the energy is a Thomas-Fermi atomic term plus
// Morse bonds and 1-3 springs; charges follow electronegativity differences along bonds; normal
// modes come from the springs' Hessian. Crude, but each number follows from the input atoms.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GaussianStandIn
{
	/// <summary>
	/// Reads a Gaussian input deck into one Section per --Link1-- job and builds from each section
	/// a Model whose bonds, energy, gradient, optional steepest-descent steps, charges, spins and
	/// derived properties all come from a twenty-element table and distance-based springs, where
	/// Gaussian solves for an electronic wavefunction.
	/// </summary>
	class Element
	{
		public string Symbol;
		public int Z;
		public double Mass, Radius, Chi;

		static readonly Dictionary<string, Element> table = new Dictionary<string, Element>(StringComparer.OrdinalIgnoreCase);

		static void Add(string symbol, int z, double mass, double radius, double chi)
		{
			table[symbol] = new Element { Symbol = symbol, Z = z, Mass = mass, Radius = radius, Chi = chi };
		}

		// Monoisotopic mass (amu), covalent radius (A) and Pauling electronegativity.
		static Element()
		{
			// Only these twenty elements are known, and any other symbol ends the section with an
			// unknown-element error, while Gaussian covers far more of the periodic table.
			Add("H", 1, 1.007825, 0.31, 2.20); Add("He", 2, 4.002603, 0.28, 0); Add("Li", 3, 7.016004, 1.28, 0.98);
			Add("Be", 4, 9.012182, 0.96, 1.57); Add("B", 5, 11.009305, 0.84, 2.04); Add("C", 6, 12.0, 0.76, 2.55);
			Add("N", 7, 14.003074, 0.71, 3.04); Add("O", 8, 15.994915, 0.66, 3.44); Add("F", 9, 18.998403, 0.57, 3.98);
			Add("Ne", 10, 19.992440, 0.58, 0); Add("Na", 11, 22.989770, 1.66, 0.93); Add("Mg", 12, 23.985042, 1.41, 1.31);
			Add("Al", 13, 26.981538, 1.21, 1.61); Add("Si", 14, 27.976927, 1.11, 1.90); Add("P", 15, 30.973762, 1.07, 2.19);
			Add("S", 16, 31.972071, 1.05, 2.58); Add("Cl", 17, 34.968853, 1.02, 3.16); Add("Ar", 18, 39.962383, 1.06, 0);
			Add("Br", 35, 78.918338, 1.20, 2.96); Add("I", 53, 126.904473, 1.39, 2.66);
		}

		public static Element Get(int z)
		{
			foreach (Element e in table.Values)
				if (e.Z == z)
					return e;
			return null;
		}

		public static Element Get(string symbol)
		{
			Element e;
			return table.TryGetValue(symbol, out e) ? e : null;
		}
	}

	class Atom
	{
		public Element E;
		public double[] R = new double[3];
		public bool Frozen;
	}

	/// <summary> One job of the deck: link 0 lines, route, title, charge, multiplicity and atoms. </summary>
	class Section
	{
		public string Chk, Route = "", Title = "", Error;
		public int Charge, Multiplicity = 1;
		public List<Atom> Atoms = new List<Atom>();
		public bool ReuseGeometry, AllCheck;

		public static List<Section> Read(string deck)
		{
			List<Section> sections = new List<Section>();
			List<string> lines = new List<string>();
			foreach (string raw in (deck + "\n--Link1--").Split('\n'))
			{
				string line = raw.TrimEnd('\r');
				if (line.Trim() != "--Link1--")
				{
					lines.Add(line);
					continue;
				}
				if (lines.Exists(l => l.Trim().Length > 0))
					sections.Add(Parse(lines));
				lines = new List<string>();
			}
			return sections;
		}

		static Section Parse(List<string> lines)
		{
			Section s = new Section();
			int i = 0;
			// Of the Link 0 lines only %chk= is read, and others such as %mem or %nproc are passed
			// over without effect, while Gaussian acts on them.
			for (; i < lines.Count && (lines[i].Trim().Length == 0 || lines[i].TrimStart().StartsWith("%")); i++)
				if (lines[i].Trim().StartsWith("%chk=", StringComparison.OrdinalIgnoreCase))
					s.Chk = Program.LocalPath(lines[i].Trim().Substring(5));
			if (i >= lines.Count || !lines[i].TrimStart().StartsWith("#"))
			{
				s.Error = "No route section.";
				return s;
			}
			for (; i < lines.Count && lines[i].Trim().Length > 0; i++)
				s.Route += " " + lines[i].Trim();
			s.Route = s.Route.Trim();
			string route = s.Route.ToLowerInvariant();
			s.AllCheck = route.Contains("geom=allcheck");
			s.ReuseGeometry = s.AllCheck || route.Contains("geom=check");
			if (s.AllCheck)
				return s;
			for (i++; i < lines.Count && lines[i].Trim().Length > 0; i++)
				s.Title += lines[i].Trim() + " ";
			s.Title = s.Title.Trim();
			string[] cm = i + 1 < lines.Count ? Words(lines[++i]) : new string[0];
			int charge, mult;
			if (cm.Length < 2 || !int.TryParse(cm[0], out charge) || !int.TryParse(cm[1], out mult))
			{
				s.Error = "Charge and multiplicity expected.";
				return s;
			}
			s.Charge = charge;
			s.Multiplicity = mult;
			if (s.ReuseGeometry)
				return s;
			for (i++; i < lines.Count && lines[i].Trim().Length > 0; i++)
			{
				string[] w = Words(lines[i]);
				// An atomic number written in place of the symbol, which Gaussian accepts, trims
				// to an empty symbol here and so gives the unknown-element error.
				string symbol = w[0].Split('-', '(')[0].TrimEnd("0123456789".ToCharArray());
				if (symbol == "X")
					continue;
				Atom a = new Atom { E = Element.Get(symbol) };
				if (a.E == null)
				{
					s.Error = "Unknown element " + w[0] + ".";
					return s;
				}
				// Gaussian also reads Z-matrix input, but here a line with other than four or five
				// words ends the section with an error.
				if (w.Length != 4 && w.Length != 5)
				{
					s.Error = "Only Cartesian coordinates are read by this stand-in: " + lines[i].Trim();
					return s;
				}
				a.Frozen = w.Length == 5 && w[1] == "-1";
				for (int k = 0; k < 3; k++)
					a.R[k] = Model.Number(w[w.Length - 3 + k]);
				s.Atoms.Add(a);
			}
			return s;
		}

		public static string[] Words(string line)
		{
			return line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary> The route's keyword, e.g. "freq" for "Freq=(Raman)", in lower case, or null. </summary>
		public string Keyword(string key)
		{
			foreach (string w in Route.Substring(1).Split(' '))
				if (w.Split('=', '(')[0].Equals(key, StringComparison.OrdinalIgnoreCase))
					return w.ToLowerInvariant();
			return null;
		}

		public string Method
		{
			get
			{
				// Only a word holding a slash counts as the method, so a route such as # B3LYP
				// with no basis gives HF here, where Gaussian would run B3LYP with its default
				// basis.
				foreach (string w in Route.Substring(1).Split(' '))
					if (w.Contains("/"))
						return w.Substring(0, w.IndexOf('/'));
				return "HF";
			}
		}

		/// <summary> A number given in the route, e.g. NStates=5 or Temperature=310.0. </summary>
		public double Option(string keyword, string option, double otherwise)
		{
			string k = Keyword(keyword);
			int at = k == null ? -1 : k.IndexOf(option.ToLowerInvariant() + "=");
			if (at < 0)
				return otherwise;
			string v = k.Substring(at + option.Length + 1).Split(',', ')')[0];
			return Model.Number(v);
		}
	}

	class Model
	{
		public const double Bohr = 0.52917721;
		const double MorseA = 1.9, Spring13 = 0.45;

		public Section S;
		public List<Atom> Atoms = new List<Atom>();
		public List<int[]> Bonds = new List<int[]>(), Pairs13 = new List<int[]>();
		List<double> rest13 = new List<double>();
		public List<double[][]> Steps = new List<double[][]>();
		public List<double> StepEnergies = new List<double>();
		public int Electrons, Alpha, Beta;
		public double Energy;
		public double[] Charges, Spins, Gradient;

		public static double Number(string s)
		{
			return double.Parse(s.Replace('D', 'E'), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public Model(Section s)
		{
			S = s;
			foreach (Atom a in s.Atoms)
				Atoms.Add(new Atom { E = a.E, R = (double[])a.R.Clone(), Frozen = a.Frozen });
			for (int i = 0; i < Atoms.Count; i++)
				for (int j = i + 1; j < Atoms.Count; j++)
					if (Distance(i, j) < 1.25 * (Atoms[i].E.Radius + Atoms[j].E.Radius))
						Bonds.Add(new[] { i, j });
			for (int c = 0; c < Atoms.Count; c++)
			{
				List<int> n = Neighbours(c);
				for (int x = 0; x < n.Count; x++)
					for (int y = x + 1; y < n.Count; y++)
					{
						Pairs13.Add(new[] { n[x], n[y] });
						rest13.Add(Distance(n[x], n[y]));
					}
			}
			foreach (Atom a in Atoms)
				Electrons += a.E.Z;
			Electrons -= s.Charge;
			Alpha = (Electrons + s.Multiplicity - 1) / 2;
			Beta = Electrons - Alpha;
			if (s.Keyword("opt") != null)
				Optimize();
			Energy = TotalEnergy();
			Gradient = EnergyGradient();
			Charges = new double[Atoms.Count];
			Spins = new double[Atoms.Count];
			double weights = 0;
			for (int i = 0; i < Atoms.Count; i++)
			{
				Charges[i] = (double)s.Charge / Atoms.Count;
				foreach (int j in Neighbours(i))
					Charges[i] += 0.12 * (Atoms[j].E.Chi - Atoms[i].E.Chi);
				Spins[i] = (Atoms[i].E.Z > 1 ? 1.0 : 0.3) / (1 + Neighbours(i).Count);
				weights += Spins[i];
			}
			for (int i = 0; i < Atoms.Count; i++)
				Spins[i] *= (s.Multiplicity - 1) / weights;
		}

		public double Distance(int i, int j)
		{
			double d = 0;
			for (int k = 0; k < 3; k++)
				d += (Atoms[i].R[k] - Atoms[j].R[k]) * (Atoms[i].R[k] - Atoms[j].R[k]);
			return Math.Sqrt(d);
		}

		public List<int> Neighbours(int i)
		{
			List<int> n = new List<int>();
			foreach (int[] b in Bonds)
				if (b[0] == i || b[1] == i)
					n.Add(b[0] == i ? b[1] : b[0]);
			return n;
		}

		double Depth(int[] b)
		{
			return 0.13 + 0.04 * Math.Abs(Atoms[b[0]].E.Chi - Atoms[b[1]].E.Chi);
		}

		double RestLength(int[] b)
		{
			return Atoms[b[0]].E.Radius + Atoms[b[1]].E.Radius;
		}

		/// <summary> Hartree. </summary>
		double TotalEnergy()
		{
			double e = 0;
			foreach (Atom a in Atoms)
				e -= 0.7687 * Math.Pow(a.E.Z, 7.0 / 3.0);
			foreach (int[] b in Bonds)
			{
				double x = 1 - Math.Exp(-MorseA * (Distance(b[0], b[1]) - RestLength(b)));
				e += Depth(b) * (x * x - 1);
			}
			for (int p = 0; p < Pairs13.Count; p++)
				e += 0.5 * Spring13 * Math.Pow(Distance(Pairs13[p][0], Pairs13[p][1]) - rest13[p], 2);
			string m = S.Method.ToUpperInvariant().TrimStart('R', 'U', 'O');
			if (m != "HF" && m != "AM1" && m != "PM3" && m != "PM6")
				e -= 0.02 * Electrons;
			return e;
		}

		/// <summary> Hartree per Angstrom, three values per atom. </summary>
		double[] EnergyGradient()
		{
			double[] g = new double[3 * Atoms.Count];
			foreach (int[] b in Bonds)
			{
				double r = Distance(b[0], b[1]), ex = Math.Exp(-MorseA * (r - RestLength(b)));
				AddPairGradient(g, b, 2 * Depth(b) * MorseA * ex * (1 - ex) / r);
			}
			for (int p = 0; p < Pairs13.Count; p++)
			{
				double d = Distance(Pairs13[p][0], Pairs13[p][1]);
				AddPairGradient(g, Pairs13[p], Spring13 * (d - rest13[p]) / d);
			}
			return g;
		}

		void AddPairGradient(double[] g, int[] pair, double scale)
		{
			for (int k = 0; k < 3; k++)
			{
				double v = scale * (Atoms[pair[0]].R[k] - Atoms[pair[1]].R[k]);
				g[3 * pair[0] + k] += v;
				g[3 * pair[1] + k] -= v;
			}
		}

		/// <summary> Steepest descent on the free atoms; every step is kept for the output. </summary>
		void Optimize()
		{
			for (int step = 0; step < 200; step++)
			{
				double[][] coords = new double[Atoms.Count][];
				for (int i = 0; i < Atoms.Count; i++)
					coords[i] = (double[])Atoms[i].R.Clone();
				Steps.Add(coords);
				StepEnergies.Add(TotalEnergy());
				double[] g = EnergyGradient();
				double max = 0;
				for (int i = 0; i < Atoms.Count; i++)
					if (!Atoms[i].Frozen)
						for (int k = 0; k < 3; k++)
							max = Math.Max(max, Math.Abs(g[3 * i + k]));
				// Gaussian's default optimizer also tests the RMS force and the predicted
				// displacements, but this stub stops on the largest free-atom gradient alone, or
				// after 200 steps.
				if (max < 3e-4)
					return;
				for (int i = 0; i < Atoms.Count; i++)
					if (!Atoms[i].Frozen)
						for (int k = 0; k < 3; k++)
							Atoms[i].R[k] -= Math.Max(-0.2, Math.Min(0.2, 0.3 * g[3 * i + k]));
			}
		}

		public double[] Dipole()
		{
			double[] mu = new double[3];
			for (int i = 0; i < Atoms.Count; i++)
				for (int k = 0; k < 3; k++)
					mu[k] += 4.80320 * Charges[i] * Atoms[i].R[k];
			return mu;
		}

		/// <summary> Condensed Mulliken populations: 0.15 shared along each bond, the rest on the atom. </summary>
		public double[,] Populations()
		{
			int n = Atoms.Count;
			double[,] p = new double[n, n];
			foreach (int[] b in Bonds)
				p[b[0], b[1]] = p[b[1], b[0]] = 0.15;
			for (int i = 0; i < n; i++)
			{
				p[i, i] = Atoms[i].E.Z - Charges[i];
				for (int j = 0; j < n; j++)
					if (j != i)
						p[i, i] -= p[i, j];
			}
			return p;
		}

		/// <summary> Isotropic shielding (ppm) and its anisotropy for each atom. </summary>
		public double[] Shielding(int i, out double anisotropy)
		{
			double shift = 0;
			foreach (int j in Neighbours(i))
				shift += Atoms[j].E.Chi - Atoms[i].E.Chi;
			int z = Atoms[i].E.Z;
			double baseline = z == 1 ? 31.0 : z == 6 ? 185.0 : z == 7 ? 230.0 : z == 8 ? 320.0 : z == 9 ? 400.0 : 50.0 * Math.Pow(z, 0.8);
			double sigma = baseline - (z == 1 ? 2.5 : 15.0) * shift - 10.0 * Charges[i];
			anisotropy = 10.0 * Math.Abs(shift) + 5.0;
			return new[] { sigma - anisotropy / 3, sigma - anisotropy / 3, sigma + 2 * anisotropy / 3 };
		}

		/// <summary> Static polarizability (bohr^3): atomic spheres plus bond ellipsoids; xx, xy, yy, xz, yz, zz. </summary>
		public double[] Polarizability()
		{
			double[,] a = new double[3, 3];
			foreach (Atom at in Atoms)
				for (int k = 0; k < 3; k++)
					a[k, k] += 4.0 * Math.Pow(at.E.Radius / Bohr, 3);
			foreach (int[] b in Bonds)
			{
				double r = Distance(b[0], b[1]);
				for (int k = 0; k < 3; k++)
					for (int l = 0; l < 3; l++)
						a[k, l] += 1.5 * RestLength(b) / Bohr * (Atoms[b[1]].R[k] - Atoms[b[0]].R[k]) * (Atoms[b[1]].R[l] - Atoms[b[0]].R[l]) / (r * r);
			}
			return new[] { a[0, 0], a[0, 1], a[1, 1], a[0, 2], a[1, 2], a[2, 2] };
		}

		/// <summary> First hyperpolarizability from the point charges: xxx, xxy, xyy, yyy, xxz, xyz, yyz, xzz, yzz, zzz. </summary>
		public double[] HyperPolarizability()
		{
			int[][] idx = { new[] { 0, 0, 0 }, new[] { 0, 0, 1 }, new[] { 0, 1, 1 }, new[] { 1, 1, 1 }, new[] { 0, 0, 2 },
				new[] { 0, 1, 2 }, new[] { 1, 1, 2 }, new[] { 0, 2, 2 }, new[] { 1, 2, 2 }, new[] { 2, 2, 2 } };
			double[] beta = new double[10];
			for (int c = 0; c < 10; c++)
				for (int i = 0; i < Atoms.Count; i++)
					beta[c] += Charges[i] * Atoms[i].R[idx[c][0]] * Atoms[i].R[idx[c][1]] * Atoms[i].R[idx[c][2]] / Math.Pow(Bohr, 3);
			return beta;
		}

		/// <summary> Van der Waals volume (bohr^3): atomic spheres less the lens each bond's spheres share. </summary>
		public double Volume()
		{
			double v = 0;
			foreach (Atom a in Atoms)
				v += 4.0 / 3.0 * Math.PI * Math.Pow((a.E.Radius + 0.76) / Bohr, 3);
			foreach (int[] b in Bonds)
			{
				double r1 = (Atoms[b[0]].E.Radius + 0.76) / Bohr, r2 = (Atoms[b[1]].E.Radius + 0.76) / Bohr, d = Distance(b[0], b[1]) / Bohr;
				if (d < r1 + r2)
					v -= Math.PI * Math.Pow(r1 + r2 - d, 2) * (d * d + 2 * d * r2 - 3 * r2 * r2 + 2 * d * r1 + 6 * r1 * r2 - 3 * r1 * r1) / (12 * d);
			}
			return v;
		}

		/// <summary>
		/// Normal modes of the spring network: frequency (cm-1), reduced mass, force constant,
		/// IR intensity from the fixed charges and a Raman activity from the bond stretches.
		/// </summary>
		public List<double[]> Modes()
		{
			int n = 3 * Atoms.Count;
			double[,] h = new double[n, n];
			foreach (int[] b in Bonds)
				AddSpring(h, b, 2 * Depth(b) * MorseA * MorseA);
			foreach (int[] p in Pairs13)
				AddSpring(h, p, Spring13);
			for (int i = 0; i < n; i++)
				for (int j = 0; j < n; j++)
					h[i, j] /= Math.Sqrt(Atoms[i / 3].E.Mass * Atoms[j / 3].E.Mass);
			double[,] vectors;
			double[] values = Jacobi(h, out vectors);
			List<double[]> modes = new List<double[]>();
			for (int m = 0; m < n; m++)
			{
				double freq = 2720.2 * Math.Sqrt(Math.Max(values[m], 0));
				// Negative eigenvalues are clamped to zero and then dropped with the near-zero
				// modes, so no imaginary frequency is ever reported, whereas Gaussian lists
				// imaginary frequencies as negative values.
				if (freq < 10)
					continue;
				double[] x = new double[n];
				double norm = 0, ir = 0, raman = 0;
				for (int i = 0; i < n; i++)
				{
					x[i] = vectors[i, m] / Math.Sqrt(Atoms[i / 3].E.Mass);
					norm += x[i] * x[i];
				}
				for (int k = 0; k < 3; k++)
				{
					double dmu = 0;
					for (int a = 0; a < Atoms.Count; a++)
						dmu += Charges[a] * x[3 * a + k];
					ir += 974.86 * dmu * dmu;
				}
				foreach (int[] b in Bonds)
				{
					double stretch = 0, r = Distance(b[0], b[1]);
					for (int k = 0; k < 3; k++)
						stretch += (Atoms[b[1]].R[k] - Atoms[b[0]].R[k]) / r * (x[3 * b[1] + k] - x[3 * b[0] + k]);
					raman += 40.0 * stretch * stretch;
				}
				double mu = 1 / norm;
				modes.Add(new[] { freq, mu, 5.8915e-7 * freq * freq * mu, ir, raman });
			}
			modes.Sort((p, q) => p[0].CompareTo(q[0]));
			return modes;
		}

		void AddSpring(double[,] h, int[] pair, double k)
		{
			double r = Distance(pair[0], pair[1]);
			for (int a = 0; a < 3; a++)
				for (int b = 0; b < 3; b++)
				{
					double v = k * (Atoms[pair[1]].R[a] - Atoms[pair[0]].R[a]) * (Atoms[pair[1]].R[b] - Atoms[pair[0]].R[b]) / (r * r);
					h[3 * pair[0] + a, 3 * pair[0] + b] += v;
					h[3 * pair[1] + a, 3 * pair[1] + b] += v;
					h[3 * pair[0] + a, 3 * pair[1] + b] -= v;
					h[3 * pair[1] + a, 3 * pair[0] + b] -= v;
				}
		}

		/// <summary> Eigenvalues and eigenvectors (columns) of a symmetric matrix, by Jacobi rotations. </summary>
		static double[] Jacobi(double[,] a, out double[,] v)
		{
			int n = a.GetLength(0);
			v = new double[n, n];
			for (int i = 0; i < n; i++)
				v[i, i] = 1;
			for (int sweep = 0; sweep < 100; sweep++)
			{
				double off = 0;
				for (int p = 0; p < n; p++)
					for (int q = p + 1; q < n; q++)
						off += a[p, q] * a[p, q];
				if (off < 1e-20)
					break;
				for (int p = 0; p < n; p++)
					for (int q = p + 1; q < n; q++)
					{
						if (Math.Abs(a[p, q]) < 1e-15)
							continue;
						double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
						double t = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
						double c = 1 / Math.Sqrt(t * t + 1), s = t * c;
						for (int k = 0; k < n; k++)
						{
							double akp = a[k, p], akq = a[k, q];
							a[k, p] = c * akp - s * akq;
							a[k, q] = s * akp + c * akq;
						}
						for (int k = 0; k < n; k++)
						{
							double apk = a[p, k], aqk = a[q, k];
							a[p, k] = c * apk - s * aqk;
							a[q, k] = s * apk + c * aqk;
						}
						for (int k = 0; k < n; k++)
						{
							double vkp = v[k, p], vkq = v[k, q];
							v[k, p] = c * vkp - s * vkq;
							v[k, q] = s * vkp + c * vkq;
						}
					}
			}
			double[] values = new double[n];
			for (int i = 0; i < n; i++)
				values[i] = a[i, i];
			return values;
		}

		/// <summary>
		/// Ideal gas, rigid rotor (symmetry number 1), harmonic oscillators: thermal energy
		/// (kcal/mol, zero-point included), heat capacity and entropy (cal/mol-K).
		/// </summary>
		public double[] Thermo(List<double[]> modes, double t, double atm)
		{
			const double R = 1.987204, k = 1.380649e-23, h = 6.62607015e-34, amu = 1.66053907e-27;
			double mass = 0;
			foreach (Atom a in Atoms)
				mass += a.E.Mass;
			double e = 1.5 * R * t, cv = 1.5 * R;
			double s = R * (Math.Log(Math.Pow(2 * Math.PI * mass * amu * k * t / (h * h), 1.5) * k * t / (atm * 101325)) + 2.5);
			double[] inertia = Inertia(mass);
			// Gaussian takes the rotational symmetry number from the point group, but here it is
			// always 1, so a symmetric molecule gets a higher rotational entropy than Gaussian
			// would give.
			double rot = h * h / (8 * Math.PI * Math.PI * k);
			if (inertia[1] > 1e-3)
			{
				double det = inertia[0] * Math.Pow(1.66053907e-47, 3);
				double linear = inertia[2] * 1.66053907e-47 / 2;
				if (inertia[0] < 1e-6 * Math.Pow(inertia[2], 3))
				{
					e += R * t;
					cv += R;
					s += R * (Math.Log(t / (rot / linear)) + 1);
				}
				else
				{
					e += 1.5 * R * t;
					cv += 1.5 * R;
					s += R * (Math.Log(Math.Sqrt(Math.PI) * Math.Pow(t, 1.5) / Math.Sqrt(Math.Pow(rot, 3) / det)) + 1.5);
				}
			}
			foreach (double[] m in modes)
			{
				double theta = 1.438777 * m[0], x = theta / t;
				e += R * theta * (0.5 + 1 / (Math.Exp(x) - 1));
				cv += R * x * x * Math.Exp(x) / Math.Pow(Math.Exp(x) - 1, 2);
				s += R * (x / (Math.Exp(x) - 1) - Math.Log(1 - Math.Exp(-x)));
			}
			return new[] { e / 1000, cv, s };
		}

		/// <summary> About the centre of mass (amu A^2): determinant, sum of 2x2 minors, trace. </summary>
		double[] Inertia(double mass)
		{
			double[] c = new double[3];
			foreach (Atom a in Atoms)
				for (int k = 0; k < 3; k++)
					c[k] += a.E.Mass * a.R[k] / mass;
			double[,] I = new double[3, 3];
			foreach (Atom a in Atoms)
			{
				double[] r = { a.R[0] - c[0], a.R[1] - c[1], a.R[2] - c[2] };
				double r2 = r[0] * r[0] + r[1] * r[1] + r[2] * r[2];
				for (int i = 0; i < 3; i++)
					for (int j = 0; j < 3; j++)
						I[i, j] += a.E.Mass * ((i == j ? r2 : 0) - r[i] * r[j]);
			}
			double det = I[0, 0] * (I[1, 1] * I[2, 2] - I[1, 2] * I[2, 1]) - I[0, 1] * (I[1, 0] * I[2, 2] - I[1, 2] * I[2, 0]) + I[0, 2] * (I[1, 0] * I[2, 1] - I[1, 1] * I[2, 0]);
			double minors = I[0, 0] * I[1, 1] - I[0, 1] * I[1, 0] + I[0, 0] * I[2, 2] - I[0, 2] * I[2, 0] + I[1, 1] * I[2, 2] - I[1, 2] * I[2, 1];
			return new[] { det, minors, I[0, 0] + I[1, 1] + I[2, 2] };
		}
	}
}
