// STAND-IN for MOPAC (see Program.cs): the small models behind its numbers. The electrons: each
// atom carries valence s (and p) orbitals with the usual extended-Hueckel energies and
// Slater-rule exponents, coupled by the Slater-Koster angular rules over a Slater-type overlap;
// from them come the orbitals, charges, dipole, spin and field responses. The geometry: a
// valence force field over the bonds of the input structure (Morse bonds at the covalent radii,
// shortened by the bond order the input distance shows; angles from the electron pairs around
// each atom; repulsion between atoms further apart) gives the heat of formation, the forces and
// (numerically) the vibrations. Neither is a semi-empirical method.
using System;
using System.Collections.Generic;

namespace Stubs.Mopac
{
	class Element
	{
		public string Symbol;
		public int Z, Valence, Period;
		public double Mass, Rcov, Rvdw, Es, Ep, Hf, Hyperfine, Zeta, NStar;
		public int AOs { get { return Z <= 2 ? 1 : 4; } }

		// symbol Z mass valence covalent-radius vdW-radius E(s) E(p) (eV) atom's heat of
		// formation (kcal/mol) isotropic hyperfine constant of a full s spin (G)
		const string kTable = @"
H 1 1.008 1 0.31 1.20 -13.6 0 52.10 508
Li 3 6.94 1 1.28 1.82 -5.4 -3.5 38.07 0
Be 4 9.012 2 0.96 1.53 -10.0 -6.0 76.96 0
B 5 10.81 3 0.84 1.92 -15.2 -8.5 135.7 0
C 6 12.011 4 0.76 1.70 -21.4 -11.4 170.89 1130
N 7 14.007 5 0.71 1.55 -26.0 -13.4 113.0 552
O 8 15.999 6 0.66 1.52 -32.3 -14.8 59.56 -1660
F 9 18.998 7 0.57 1.47 -40.0 -18.1 18.89 17200
Na 11 22.990 1 1.66 2.27 -5.1 -3.0 25.65 0
Mg 12 24.305 2 1.41 1.73 -9.0 -4.5 35.0 0
Al 13 26.982 3 1.21 1.84 -12.3 -6.5 77.4 0
Si 14 28.085 4 1.11 2.10 -17.3 -9.2 108.4 0
P 15 30.974 5 1.07 1.80 -18.6 -14.0 75.57 3640
S 16 32.06 6 1.05 1.80 -20.0 -13.3 66.4 0
Cl 17 35.45 7 1.02 1.75 -26.3 -14.2 28.99 0
K 19 39.098 1 2.03 2.75 -4.34 -2.73 21.42 0
Ca 20 40.078 2 1.76 2.31 -7.0 -4.0 42.6 0
Br 35 79.904 7 1.20 1.85 -22.07 -13.1 26.74 0
I 53 126.904 7 1.39 1.98 -18.0 -12.7 25.52 0";

		static Dictionary<string, Element> table;

		public static Element Get(string symbol)
		{
			if (table == null)
			{
				table = new Dictionary<string, Element>(StringComparer.OrdinalIgnoreCase);
				foreach (string line in kTable.Split('\n'))
				{
					string[] f = line.Trim().Split(' ');
					if (f.Length < 10)
						continue;
					Element e = new Element { Symbol = f[0], Z = int.Parse(f[1]), Mass = double.Parse(f[2]), Valence = int.Parse(f[3]),
						Rcov = double.Parse(f[4]), Rvdw = double.Parse(f[5]), Es = double.Parse(f[6]), Ep = double.Parse(f[7]),
						Hf = double.Parse(f[8]), Hyperfine = double.Parse(f[9]) };
					e.Period = e.Z <= 2 ? 1 : e.Z <= 10 ? 2 : e.Z <= 18 ? 3 : e.Z <= 36 ? 4 : 5;
					// Slater's rules for the valence shell
					int inner = new int[] { 0, 0, 0, 2, 10, 28 }[e.Period];
					double shielding = (e.Period == 1 ? 0.30 : 0.35) * (e.Valence - 1) + 0.85 * (e.Z - e.Valence - inner) + inner;
					e.NStar = new double[] { 0, 1, 2, 3, 3.7, 4.0 }[e.Period];
					e.Zeta = (e.Z - shielding) / e.NStar;
					table[e.Symbol] = e;
				}
			}
			Element el;
			return table.TryGetValue(symbol, out el) ? el : null;
		}

		/// <summary> The free atom's orbital energy: s filled first, then p. </summary>
		public double AtomEnergy()
		{
			int s = Math.Min(2, Valence);
			return s * Es + (Valence - s) * Ep;
		}
	}

	class Atom
	{
		public Element E;
		public bool Moves = true;
	}

	/// <summary> The orbitals of one geometry (and field). </summary>
	class Solution
	{
		public double[] Eps;		// orbital energies, ascending
		public double[,] C;			// C[ao, mo]
		public double[] Occ;		// electrons per orbital
		public double[,] P;			// density matrix
		public double[] Charges;
		public double[] Dipole = new double[3], PointDipole = new double[3];
	}

	class Model
	{
		public const double K = 1.75;
		public const double EvToKcal = 23.0605;
		public const double Bohr = 0.529177;
		public const double CoulombEv = 14.3996;	// e^2/(4 pi eps0) in eV A
		public const double Debye = 4.80321;		// e A in Debye
		public List<Atom> Atoms = new List<Atom>();
		public int Electrons, Unpaired;
		public int[] First;				// first AO of each atom
		public int NAO;

		public void Setup(int charge, int unpaired)
		{
			First = new int[Atoms.Count];
			NAO = 0;
			int valence = 0;
			for (int a = 0; a < Atoms.Count; a++)
			{
				First[a] = NAO;
				NAO += Atoms[a].E.AOs;
				valence += Atoms[a].E.Valence;
			}
			Electrons = valence - charge;
			Unpaired = unpaired >= 0 ? unpaired : Electrons % 2;
		}

		/// <summary> The 1s-1s Slater overlap, its distance scaled by 2/(n+1) for outer shells. </summary>
		static double Overlap(double zeta, double n, double r)
		{
			double rho = zeta * r / Bohr * 2 / (n + 1);
			return Math.Exp(-rho) * (1 + rho + rho * rho / 3);
		}

		/// <summary> The s-p transition dipole within one atom (A). </summary>
		public static double SPDipole(Element e)
		{
			return 0.6 * Bohr * e.NStar / e.Zeta;
		}

		double OrbitalEnergy(int a, int k)
		{
			return k == 0 ? Atoms[a].E.Es : Atoms[a].E.Ep;
		}

		/// <summary> Orbitals, density, charges and dipole at coordinates x (3 per atom), in a field (V/A). </summary>
		public Solution Solve(double[] x, double[] field)
		{
			int n = NAO;
			double[,] h = new double[n, n];
			for (int a = 0; a < Atoms.Count; a++)
			{
				Element ea = Atoms[a].E;
				for (int k = 0; k < ea.AOs; k++)
					h[First[a] + k, First[a] + k] = OrbitalEnergy(a, k);
				for (int b = a + 1; b < Atoms.Count; b++)
				{
					Element eb = Atoms[b].E;
					double[] u = new double[3];
					double r = 0;
					for (int i = 0; i < 3; i++)
					{
						u[i] = x[3 * b + i] - x[3 * a + i];
						r += u[i] * u[i];
					}
					r = Math.Max(Math.Sqrt(r), 1e-6);
					for (int i = 0; i < 3; i++)
						u[i] /= r;
					double zeta = (ea.Zeta + eb.Zeta) / 2, nstar = (ea.NStar + eb.NStar) / 2, s = Overlap(zeta, nstar, r);
					double sigmaSP = 0.8 * s, sigmaPP = 0.7 * s, pi = 0.35 * s;
					for (int k = 0; k < ea.AOs; k++)
						for (int l = 0; l < eb.AOs; l++)
						{
							double sk;
							if (k == 0 && l == 0)
								sk = s;
							else if (k == 0)
								sk = -u[l - 1] * sigmaSP;
							else if (l == 0)
								sk = u[k - 1] * sigmaSP;
							else
								sk = -u[k - 1] * u[l - 1] * sigmaPP + ((k == l ? 1 : 0) - u[k - 1] * u[l - 1]) * pi;
							double v = K * sk * (OrbitalEnergy(a, k) + OrbitalEnergy(b, l)) / 2;
							h[First[a] + k, First[b] + l] = h[First[b] + l, First[a] + k] = v;
						}
				}
				if (field != null)
					for (int i = 0; i < 3; i++)
					{
						if (field[i] == 0)
							continue;
						for (int k = 0; k < ea.AOs; k++)
							h[First[a] + k, First[a] + k] += field[i] * x[3 * a + i];
						if (ea.AOs > 1)
							h[First[a], First[a] + 1 + i] = h[First[a] + 1 + i, First[a]] = field[i] * SPDipole(ea);
					}
			}

			Solution sol = new Solution();
			Jacobi(h, out sol.Eps, out sol.C);
			sol.Occ = new double[n];
			int paired = (Electrons - Unpaired) / 2;
			for (int i = 0; i < n; i++)
				sol.Occ[i] = i < paired ? 2 : i < paired + Unpaired ? 1 : 0;
			sol.P = new double[n, n];
			for (int i = 0; i < n; i++)
			{
				if (sol.Occ[i] == 0)
					continue;
				for (int m = 0; m < n; m++)
					for (int v = 0; v < n; v++)
						sol.P[m, v] += sol.Occ[i] * sol.C[m, i] * sol.C[v, i];
			}

			sol.Charges = new double[Atoms.Count];
			for (int a = 0; a < Atoms.Count; a++)
			{
				Element e = Atoms[a].E;
				double pop = 0;
				for (int k = 0; k < e.AOs; k++)
					pop += sol.P[First[a] + k, First[a] + k];
				sol.Charges[a] = e.Valence - pop;
				for (int i = 0; i < 3; i++)
				{
					sol.PointDipole[i] += sol.Charges[a] * x[3 * a + i];
					sol.Dipole[i] += sol.Charges[a] * x[3 * a + i];
					if (e.AOs > 1)
						sol.Dipole[i] -= 2 * sol.P[First[a], First[a] + 1 + i] * SPDipole(e);
				}
			}
			return sol;
		}

		public double AtomsEnergy()
		{
			double e = 0;
			foreach (Atom a in Atoms)
				e += a.E.AtomEnergy();
			return e;
		}

		List<int[]> bonds = new List<int[]>(), angles = new List<int[]>();
		List<double> bondLength = new List<double>(), bondEnergy = new List<double>(), angleCos = new List<double>();
		HashSet<int> near = new HashSet<int>();

		/// <summary> The force field's bonds and angles, read from the input geometry. </summary>
		public void Topology(double[] x)
		{
			int n = Atoms.Count;
			double[] order = new double[n];
			List<int>[] neighbours = new List<int>[n];
			for (int a = 0; a < n; a++)
				neighbours[a] = new List<int>();
			for (int a = 0; a < n; a++)
				for (int b = a + 1; b < n; b++)
				{
					double single = Atoms[a].E.Rcov + Atoms[b].E.Rcov, r = Distance(x, a, b);
					if (r > 1.25 * single)
						continue;
					// Pauling: r = r1 - 0.3 ln(n), n rounded to a half
					double bo = Math.Max(1, Math.Min(3, Math.Round(2 * Math.Exp((single - r) / 0.3)) / 2));
					bonds.Add(new int[] { a, b });
					bondLength.Add(single - 0.3 * Math.Log(bo));
					bondEnergy.Add(100 * Math.Pow(bo, 0.7));
					order[a] += bo;
					order[b] += bo;
					neighbours[a].Add(b);
					neighbours[b].Add(a);
					near.Add(a * n + b);
				}
			for (int c = 0; c < n; c++)
			{
				// the electron pairs around the centre set the angle: 2 linear, 3 trigonal, 4 tetrahedral
				int pairs = neighbours[c].Count + Math.Max(0, (int)(Atoms[c].E.Valence - order[c]) / 2);
				double cos0 = pairs <= 2 ? -1 : pairs == 3 ? -0.5 : -1.0 / 3;
				for (int i = 0; i < neighbours[c].Count; i++)
					for (int j = i + 1; j < neighbours[c].Count; j++)
					{
						int a = Math.Min(neighbours[c][i], neighbours[c][j]), b = Math.Max(neighbours[c][i], neighbours[c][j]);
						angles.Add(new int[] { a, c, b });
						angleCos.Add(cos0);
						near.Add(a * n + b);
					}
			}
		}

		public double AtomsHeat()
		{
			double h = 0;
			foreach (Atom a in Atoms)
				h += a.E.Hf;
			return h;
		}

		/// <summary> Heat of formation (kcal/mol): the atoms' heats less what the force field binds. </summary>
		public double Heat(double[] x)
		{
			double e = AtomsHeat();
			for (int i = 0; i < bonds.Count; i++)
			{
				double m = 1 - Math.Exp(-2.0 * (Distance(x, bonds[i][0], bonds[i][1]) - bondLength[i]));
				e += bondEnergy[i] * (m * m - 1);
			}
			for (int i = 0; i < angles.Count; i++)
			{
				int a = angles[i][0], c = angles[i][1], b = angles[i][2];
				double dot = 0;
				for (int k = 0; k < 3; k++)
					dot += (x[3 * a + k] - x[3 * c + k]) * (x[3 * b + k] - x[3 * c + k]);
				double d = dot / (Distance(x, a, c) * Distance(x, b, c)) - angleCos[i];
				e += 50 * d * d;
			}
			int n = Atoms.Count;
			for (int a = 0; a < n; a++)
				for (int b = a + 1; b < n; b++)
				{
					double sigma = 0.7 * (Atoms[a].E.Rvdw + Atoms[b].E.Rvdw), r = Distance(x, a, b);
					if (r < sigma && !near.Contains(a * n + b))
						e += 5 * (sigma - r) * (sigma - r);
				}
			return e;
		}

		public double CoreRepulsion(double[] x)
		{
			double e = 0;
			for (int a = 0; a < Atoms.Count; a++)
				for (int b = a + 1; b < Atoms.Count; b++)
					e += Atoms[a].E.Valence * Atoms[b].E.Valence * CoulombEv / Distance(x, a, b);
			return e;
		}

		public static double Distance(double[] x, int a, int b)
		{
			double d = 0;
			for (int i = 0; i < 3; i++)
				d += (x[3 * a + i] - x[3 * b + i]) * (x[3 * a + i] - x[3 * b + i]);
			return Math.Sqrt(d);
		}

		public double[] Gradient(Func<double[], double> f, double[] x)
		{
			const double h = 1e-4;
			double[] g = new double[x.Length];
			for (int i = 0; i < x.Length; i++)
			{
				if (!Atoms[i / 3].Moves)
					continue;
				double keep = x[i];
				x[i] = keep + h;
				double fp = f(x);
				x[i] = keep - h;
				double fm = f(x);
				x[i] = keep;
				g[i] = (fp - fm) / (2 * h);
			}
			return g;
		}

		public static double Norm(double[] v)
		{
			double s = 0;
			foreach (double d in v)
				s += d * d;
			return Math.Sqrt(s);
		}

		/// <summary> The squared gradient norm, which a transition state search minimizes. </summary>
		public double GradientNorm2(double[] x)
		{
			double g = Norm(Gradient(Heat, x));
			return g * g;
		}

		/// <summary>
		/// BFGS from x on the heat (or, for a transition state, on the squared gradient norm)
		/// until the gradient of the heat is below gnorm; each cycle is reported with its heat and
		/// gradient norm. Returns the number of cycles.
		/// </summary>
		public int Optimize(bool ts, double[] x, double gnorm, int maxCycles, Action<int, double, double> cycle)
		{
			Func<double[], double> f = ts ? (Func<double[], double>)GradientNorm2 : Heat;
			int n = x.Length;
			double[,] hinv = new double[n, n];
			for (int i = 0; i < n; i++)
				hinv[i, i] = 0.002;
			double fx = f(x);
			double[] g = Gradient(f, x);
			double gnormNow = ts ? Math.Sqrt(fx) : Norm(g);
			int c = 0;
			while (c < maxCycles && gnormNow > gnorm)
			{
				c++;
				double[] p = new double[n];
				for (int i = 0; i < n; i++)
					for (int j = 0; j < n; j++)
						p[i] -= hinv[i, j] * g[j];
				double longest = 0;
				for (int a = 0; a < n / 3; a++)
					longest = Math.Max(longest, Math.Sqrt(p[3 * a] * p[3 * a] + p[3 * a + 1] * p[3 * a + 1] + p[3 * a + 2] * p[3 * a + 2]));
				double step = longest > 0.3 ? 0.3 / longest : 1, slope = 0;
				for (int i = 0; i < n; i++)
					slope += p[i] * g[i];
				if (slope >= 0)		// not downhill: start again from steepest descent
				{
					for (int i = 0; i < n; i++)
						for (int j = 0; j < n; j++)
							hinv[i, j] = i == j ? 0.002 : 0;
					continue;
				}
				double[] xn = new double[n];
				double fn = 0;
				for (int t = 0; t < 20; t++, step /= 2)
				{
					for (int i = 0; i < n; i++)
						xn[i] = x[i] + step * p[i];
					fn = f(xn);
					if (fn <= fx + 1e-4 * step * slope)
						break;
				}
				if (fn > fx)
					break;
				double[] gn = Gradient(f, xn), s = new double[n], y = new double[n];
				double sy = 0;
				for (int i = 0; i < n; i++)
				{
					s[i] = xn[i] - x[i];
					y[i] = gn[i] - g[i];
					sy += s[i] * y[i];
				}
				if (sy > 1e-10)
				{
					double[] hy = new double[n];
					double yhy = 0;
					for (int i = 0; i < n; i++)
						for (int j = 0; j < n; j++)
							hy[i] += hinv[i, j] * y[j];
					for (int i = 0; i < n; i++)
						yhy += y[i] * hy[i];
					for (int i = 0; i < n; i++)
						for (int j = 0; j < n; j++)
							hinv[i, j] += (sy + yhy) * s[i] * s[j] / (sy * sy) - (hy[i] * s[j] + s[i] * hy[j]) / sy;
				}
				Array.Copy(xn, x, n);
				fx = fn;
				g = gn;
				gnormNow = ts ? Math.Sqrt(fx) : Norm(g);
				cycle(c, Heat(x), gnormNow);
			}
			return c;
		}

		/// <summary> Eigenvalues (ascending) and eigenvectors (columns) of a symmetric matrix. </summary>
		public static void Jacobi(double[,] a0, out double[] eig, out double[,] v)
		{
			int n = a0.GetLength(0);
			double[,] a = (double[,])a0.Clone();
			v = new double[n, n];
			for (int i = 0; i < n; i++)
				v[i, i] = 1;
			for (int sweep = 0; sweep < 100; sweep++)
			{
				double off = 0;
				for (int p = 0; p < n; p++)
					for (int q = p + 1; q < n; q++)
						off += a[p, q] * a[p, q];
				if (off < 1e-22)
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
			int[] order = new int[n];
			double[] d = new double[n];
			for (int i = 0; i < n; i++)
			{
				order[i] = i;
				d[i] = a[i, i];
			}
			Array.Sort(d, order);
			eig = d;
			double[,] sorted = new double[n, n];
			for (int j = 0; j < n; j++)
				for (int i = 0; i < n; i++)
					sorted[i, j] = v[i, order[j]];
			v = sorted;
		}
	}
}
