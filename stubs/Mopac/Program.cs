// STAND-IN for MOPAC (MOPAC<year>.exe), the semi-empirical program the MOPAC driver (008) runs as
//     MOPAC2016.exe "<work folder><job>.mop" <token>
// It reads the .mop deck the driver wrote (keyword lines, title, comment, then Cartesian or
// internal coordinates with their move flags), computes with the small model of Model.cs and
// writes <job>.out with the sections the driver's readers search for, <job>.coord on every
// optimization cycle, <job>.gpt (GRAPH) and <job>.grd (ESPGRID). The token is ignored. A deck it
// cannot compute (no atoms, an element it has no parameters for) ends its output with
// "CALCULATION FAILED". Its build puts it where the driver looks: <ProgramW6432>\MOPAC\.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace Stubs.Mopac
{
	/// <summary>
	/// Run drives the whole job on the output stream Main opened: it parses the keyword lines,
	/// reads the geometry into x and the model's atoms, sets the electron count, builds the bond
	/// topology from the input coordinates, optionally optimizes, then prints the fixed summary and
	/// each section its keywords ask for. A JobFailed thrown anywhere in Run is caught in Main and
	/// becomes a message followed by the failure line in that same .out file. The helpers share the
	/// fields o, x, model and keys, so they need ReadGeometry to have filled x before any of them
	/// runs.
	/// </summary>
	class JobFailed : Exception
	{
		public JobFailed(string message) : base(message) { }
	}

	class Program
	{
		StreamWriter o;
		string job;
		Dictionary<string, string> keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		Model model = new Model();
		double[] x;
		DateTime start = DateTime.Now;

		static int Main(string[] args)
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: MOPAC2016 <input.mop> [token]");
				return 1;
			}
			string input = Path.GetFullPath(args[0]);
			Program p = new Program();
			p.job = Path.Combine(Path.GetDirectoryName(input), Path.GetFileNameWithoutExtension(input));
			using (p.o = new StreamWriter(new FileStream(p.job + ".out", FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
			{
				p.o.AutoFlush = true;
				try
				{
					p.Run(File.ReadAllLines(input));
				}
				catch (JobFailed e)
				{
					p.o.WriteLine();
					p.o.WriteLine(" " + e.Message);
					p.o.WriteLine();
					p.o.WriteLine(" CALCULATION FAILED");
				}
			}
			return 0;
		}

		bool Has(string key)
		{
			return keys.ContainsKey(key);
		}

		double Value(string key, double dflt)
		{
			string v;
			double d;
			return keys.TryGetValue(key, out v) && double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : dflt;
		}

		void L(string format, params object[] args)
		{
			o.WriteLine(args.Length == 0 ? format : string.Format(format, args));
		}

		void Run(string[] lines)
		{
			L(" *******************************************************************************");
			L(" **                                                                           **");
			L(" **        MOPAC STAND-IN: a small valence model, not MOPAC's methods         **");
			L(" **                                                                           **");
			L(" *******************************************************************************");
			L("");
			int i = 0;
			string keywordText = "";
			bool more = true;
			while (more && i < lines.Length)
			{
				more = false;
				foreach (string w in lines[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
				{
					// Both continuation marks are treated alike here, and two description lines
					// are always read after the last keyword line; in MOPAC, "+" adds a keyword
					// line before the usual two description lines, while "&" makes the next line
					// keywords in place of the first description line.
					if (w == "&" || w == "+")
						more = true;
					else
					{
						int eq = w.IndexOf('=');
						keys[eq > 0 ? w.Substring(0, eq) : w] = eq > 0 ? w.Substring(eq + 1) : "";
					}
				}
				keywordText += lines[i++].Trim() + " ";
			}
			// Only the keyword names are echoed, whereas MOPAC prints a line of explanation for
			// each recognised keyword.
			foreach (string k in keys.Keys)
				L("  *  {0}", k);
			L(" *******************************************************************************");
			L("");
			L(" {0}", keywordText.Trim());
			L(" {0}", i < lines.Length ? lines[i] : "");
			L(" {0}", i + 1 < lines.Length ? lines[i + 1] : "");
			L("");
			ReadGeometry(lines, i + 2);
			model.Setup((int)Value("CHARGE", 0), Has("TRIPLET") ? 2 : Has("QUARTET") ? 3 : Has("DOUBLET") ? 1 : -1);
			if (model.Electrons < 0 || model.Electrons > 2 * model.NAO)
				throw new JobFailed("THE CHARGE LEAVES " + model.Electrons + " ELECTRONS FOR " + model.NAO + " ORBITALS");
			Coordinates(true);
			model.Topology(x);

			// Like MOPAC, the geometry is optimized unless 1SCF asks for one SCF only; a force
			// calculation starts from the optimized geometry, so its modes are the true vibrations.
			bool optimize = !Has("1SCF");
			if (optimize)
			{
				L("");
				int cycles = model.Optimize(Has("TS"), x, Value("GNORM", 1.0), 200, Cycle);
				L("");
				L("     GEOMETRY OPTIMISED AFTER {0} CYCLES", cycles);
			}

			Solution s = model.Solve(x, null);
			double heat = model.Heat(x), core = model.CoreRepulsion(x);
			double total = model.AtomsEnergy() + (heat - model.AtomsHeat()) / Model.EvToKcal;
			double gnorm = Model.Norm(model.Gradient(model.Heat, x));
			int homo = Math.Max(0, (model.Electrons + model.Unpaired) / 2 - 1);
			L("");
			L("          FINAL HEAT OF FORMATION =  {0,15:0.00000} KCAL/MOL = {1,15:0.00000} KJ/MOL", heat, heat * 4.184);
			if (Has("COSMO") || Has("EPS"))
				Cosmo();
			L("");
			L("          TOTAL ENERGY            =  {0,15:0.00000} EV", total);
			L("          ELECTRONIC ENERGY       =  {0,15:0.00000} EV", total - core);
			L("          CORE-CORE REPULSION     =  {0,15:0.00000} EV", core);
			L("          GRADIENT NORM           =  {0,15:0.00000}  <  {1:0.00000}", gnorm, Value("GNORM", 1.0));
			L("");
			L("          IONIZATION POTENTIAL    =  {0,15:0.00000} EV", -s.Eps[homo]);
			L("          NO. OF FILLED LEVELS    =  {0,9}", (model.Electrons - model.Unpaired) / 2);
			double mass = 0;
			foreach (Atom a in model.Atoms)
				mass += a.E.Mass;
			L("          MOLECULAR WEIGHT        =  {0,15:0.000}", mass);
			L("");
			if (optimize)
				Coordinates(false);
			Orbitals(s);
			Charges(s);
			if (Has("ESR") || Has("SPIN"))
				SpinDensity(s);
			if (Has("HYPERFINE"))
				Hyperfine(s);
			if (Has("POLAR"))
				Polar(s, homo);
			if (Has("FORCE"))
				Vibrations();
			if (Has("PKA"))
				PKa(s);
			if (Has("GRAPH"))
				Graph(s);
			if (Has("ESPGRID"))
				EspGrid(s, (int)Value("ESPGRID", 20));
			L("");
			L(" TOTAL JOB TIME: {0,12:0.00} SECONDS", (DateTime.Now - start).TotalSeconds);
			L("");
			L(" == MOPAC DONE ==");
		}

		/// <summary>
		/// Cartesian lines are "Sym x f y f z f"; any other shape is a Z-matrix line
		/// "Sym r f a f d f na nb nc". Dummy atoms (XX) and sparkles (+, -) only place others.
		/// </summary>
		void ReadGeometry(string[] lines, int first)
		{
			List<string[]> rows = new List<string[]>();
			for (int i = first; i < lines.Length && lines[i].Trim().Length > 0; i++)
				rows.Add(lines[i].Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries));
			bool cartesian = rows.TrueForAll(r => r.Length == 7);
			List<double[]> pos = new List<double[]>();
			for (int i = 0; i < rows.Count; i++)
			{
				string[] r = rows[i];
				double[] v = new double[9];
				for (int k = 1; k < r.Length && k < 10; k++)
					v[k - 1] = double.Parse(r[k], CultureInfo.InvariantCulture);
				double[] p;
				if (cartesian)
					p = new double[] { v[0], v[2], v[4] };
				else
				{
					int na = r.Length > 7 ? (int)v[6] - 1 : i - 1, nb = r.Length > 8 ? (int)v[7] - 1 : i - 2, nc = r.Length > 9 ? (int)v[8] - 1 : i - 3;
					p = Place(pos, i, na, nb, nc, v[0], v[2] * Math.PI / 180, v[4] * Math.PI / 180);
				}
				pos.Add(p);
				string symbol = r[0];
				// Sparkles here only serve as reference points for later Z-matrix lines and are
				// then dropped, so they add no charge; in MOPAC, "+" and "-" sparkles stay in the
				// calculation as point charges.
				if (symbol.StartsWith("+") || symbol.StartsWith("-") || symbol.ToUpper() == "XX")
					continue;
				Element e = Element.Get(symbol);
				if (e == null)
					throw new JobFailed("ELEMENT " + symbol + " IS NOT PARAMETERIZED IN THIS STAND-IN");
				// A single nonzero flag makes every coordinate of the atom movable, and three zero
				// flags freeze all of them, whereas MOPAC applies each coordinate's optimization
				// flag separately.
				bool moves = cartesian ? v[1] + v[3] + v[5] != 0 : r.Length < 3 || v[1] + v[3] + v[5] != 0;
				model.Atoms.Add(new Atom { E = e, Moves = moves });
			}
			if (model.Atoms.Count == 0)
				throw new JobFailed("NO ATOMS IN THE GEOMETRY");
			x = new double[3 * model.Atoms.Count];
			int n = 0;
			for (int i = 0; i < rows.Count; i++)
			{
				string symbol = rows[i][0];
				if (symbol.StartsWith("+") || symbol.StartsWith("-") || symbol.ToUpper() == "XX")
					continue;
				Array.Copy(pos[i], 0, x, 3 * n++, 3);
			}
		}

		/// <summary> Atom i at distance r from na, angle a with nb and dihedral d with nc. </summary>
		static double[] Place(List<double[]> pos, int i, int na, int nb, int nc, double r, double a, double d)
		{
			if (i == 0)
				return new double[3];
			double[] c = pos[na];
			if (i == 1)
				return new double[] { c[0] + r, c[1], c[2] };
			double[] b = pos[nb];
			double[] aa = i == 2 || nc < 0 ? new double[] { b[0], b[1] + 1, b[2] + 0.1 } : pos[nc];
			double[] bc = Unit(Sub(c, b)), n = Unit(Cross(Sub(b, aa), bc)), m = Cross(n, bc);
			double[] p = new double[3];
			for (int k = 0; k < 3; k++)
				p[k] = c[k] - r * Math.Cos(a) * bc[k] + r * Math.Sin(a) * Math.Cos(d) * m[k] + r * Math.Sin(a) * Math.Sin(d) * n[k];
			return p;
		}

		static double[] Sub(double[] p, double[] q)
		{
			return new double[] { p[0] - q[0], p[1] - q[1], p[2] - q[2] };
		}

		static double[] Cross(double[] p, double[] q)
		{
			return new double[] { p[1] * q[2] - p[2] * q[1], p[2] * q[0] - p[0] * q[2], p[0] * q[1] - p[1] * q[0] };
		}

		static double[] Unit(double[] p)
		{
			double n = Model.Norm(p);
			return new double[] { p[0] / n, p[1] / n, p[2] / n };
		}

		void Coordinates(bool input)
		{
			L("");
			L("                             CARTESIAN COORDINATES");
			L("");
			if (input)
			{
				L("    NO.       ATOM               X         Y         Z");
				L("");
			}
			for (int a = 0; a < model.Atoms.Count; a++)
				L("  {0,5}    {1,-3} {2,14:0.0000000} {3,14:0.0000000} {4,14:0.0000000}", a + 1, model.Atoms[a].E.Symbol, x[3 * a], x[3 * a + 1], x[3 * a + 2]);
			L("");
		}

		/// <summary> One optimization cycle: the status line the driver shows, and the .coord record. </summary>
		void Cycle(int cycle, double heat, double gnorm)
		{
			L(" CYCLE: {0,5} TIME: {1,8:0.000} TIME LEFT:  2.00D  GRAD.: {2,10:0.000} HEAT: {3,12:0.000000}", cycle, (DateTime.Now - start).TotalSeconds, gnorm, heat);
			int n = model.Atoms.Count;
			using (BinaryWriter w = new BinaryWriter(File.Create(job + ".coord")))
			{
				w.Write(8);
				w.Write(cycle);
				w.Write(n);
				w.Write(8);
				w.Write(n * 24);
				foreach (double d in x)
					w.Write(d);
				w.Write(n * 24);
			}
		}

		/// <summary>
		/// Only the cavity's area and volume are printed here: the EPS dielectric value is never
		/// read, and the heat of formation gets no solvation term, unlike MOPAC's COSMO, where the
		/// solvent changes the energy and the printed heat.
		/// </summary>
		void Cosmo()
		{
			// spheres of 1.2 x the van der Waals radii: the exposed part of each sphere, and the
			// volume they enclose counted on a grid
			int n = model.Atoms.Count;
			double[] r = new double[n];
			double[] lo = { 1e9, 1e9, 1e9 }, hi = { -1e9, -1e9, -1e9 };
			for (int a = 0; a < n; a++)
			{
				r[a] = 1.2 * model.Atoms[a].E.Rvdw;
				for (int k = 0; k < 3; k++)
				{
					lo[k] = Math.Min(lo[k], x[3 * a + k] - r[a]);
					hi[k] = Math.Max(hi[k], x[3 * a + k] + r[a]);
				}
			}
			double area = 0;
			const int points = 400;
			for (int a = 0; a < n; a++)
			{
				int exposed = 0;
				for (int p = 0; p < points; p++)
				{
					double z = 1 - (2 * p + 1.0) / points, rho = Math.Sqrt(1 - z * z), phi = p * Math.PI * (3 - Math.Sqrt(5));
					double[] q = { x[3 * a] + r[a] * rho * Math.Cos(phi), x[3 * a + 1] + r[a] * rho * Math.Sin(phi), x[3 * a + 2] + r[a] * z };
					if (!Inside(q, r, a))
						exposed++;
				}
				area += 4 * Math.PI * r[a] * r[a] * exposed / points;
			}
			const double h = 0.15;
			long inside = 0;
			for (double gx = lo[0]; gx < hi[0]; gx += h)
				for (double gy = lo[1]; gy < hi[1]; gy += h)
					for (double gz = lo[2]; gz < hi[2]; gz += h)
						if (Inside(new double[] { gx, gy, gz }, r, -1))
							inside++;
			L("          COSMO AREA              =  {0,15:0.00} SQUARE ANGSTROMS", area);
			L("          COSMO VOLUME            =  {0,15:0.00} CUBIC ANGSTROMS", inside * h * h * h);
		}

		bool Inside(double[] q, double[] r, int except)
		{
			for (int b = 0; b < r.Length; b++)
			{
				if (b == except)
					continue;
				double d = 0;
				for (int k = 0; k < 3; k++)
					d += (q[k] - x[3 * b + k]) * (q[k] - x[3 * b + k]);
				if (d < r[b] * r[b])
					return true;
			}
			return false;
		}

		string AOLabel(int ao, out int atom)
		{
			atom = model.Atoms.Count - 1;
			while (model.First[atom] > ao)
				atom--;
			return new string[] { "S", "PX", "PY", "PZ" }[ao - model.First[atom]];
		}

		void Orbitals(Solution s)
		{
			int n = model.NAO;
			L("");
			L("          EIGENVALUES");
			L("");
			for (int i = 0; i < n; i += 8)
			{
				StringBuilder sb = new StringBuilder();
				for (int j = i; j < Math.Min(n, i + 8); j++)
					sb.AppendFormat(" {0,9:0.0000}", s.Eps[j]);
				L(sb.ToString());
			}
			L("");
			if (!Has("ALLVEC") && !Has("VECTORS"))
				return;
			L("");
			L("                EIGENVECTORS  ");
			L("");
			for (int i = 0; i < n; i += 6)
			{
				int m = Math.Min(n, i + 6);
				StringBuilder root = new StringBuilder("      ROOT NO."), eig = new StringBuilder("            ");
				for (int j = i; j < m; j++)
				{
					root.AppendFormat(" {0,9}", j + 1);
					eig.AppendFormat(" {0,9:0.00000}", s.Eps[j]);
				}
				L("");
				L(root.ToString());
				L("");
				L("");
				L("");
				L(eig.ToString());
				L("");
				for (int ao = 0; ao < n; ao++)
				{
					int atom;
					string label = AOLabel(ao, out atom);
					StringBuilder row = new StringBuilder(string.Format("  {0,-3}{1,-3}{2,3}   ", label, model.Atoms[atom].E.Symbol, atom + 1).Substring(0, 12));
					for (int j = i; j < m; j++)
						row.AppendFormat(" {0,9:0.00000}", s.C[ao, j]);
					L(row.ToString());
				}
				L("");
			}
		}

		void Charges(Solution s)
		{
			L("");
			L("          NET ATOMIC CHARGES AND DIPOLE CONTRIBUTIONS");
			L("");
			L("  ATOM NO.   TYPE          CHARGE      No. of ELECS.   s-Pop       p-Pop");
			for (int a = 0; a < model.Atoms.Count; a++)
			{
				int f = model.First[a];
				double sp = s.P[f, f], pp = 0;
				for (int k = 1; k < model.Atoms[a].E.AOs; k++)
					pp += s.P[f + k, f + k];
				L("  {0,5}      {1,-3}    {2,14:0.000000} {3,12:0.0000} {4,12:0.00000} {5,12:0.00000}", a + 1, model.Atoms[a].E.Symbol, s.Charges[a], sp + pp, sp, pp);
			}
			L("");
			L(" DIPOLE           X         Y         Z       TOTAL");
			double[] hybrid = new double[3];
			for (int k = 0; k < 3; k++)
				hybrid[k] = s.Dipole[k] - s.PointDipole[k];
			DipoleLine(" POINT-CHG.", s.PointDipole);
			DipoleLine(" HYBRID    ", hybrid);
			DipoleLine(" SUM       ", s.Dipole);
			L("");
			if (Has("MULLIK") || Has("QPMEP"))
			{
				// the stand-in has no fit to the electrostatic potential: QPMEP prints the same
				// charges under the Wang-Ford heading
				L("");
				L(Has("QPMEP") ? "          WANG-FORD CHARGES (CONNOLLY SURFACES)" : "          MULLIKEN POPULATIONS AND CHARGES");
				L("");
				L("   ATOM NO.   TYPE      POPULATION      CHARGE");
				for (int a = 0; a < model.Atoms.Count; a++)
					L("  {0,5}      {1,-3} {2,14:0.000000} {3,14:0.000000}", a + 1, model.Atoms[a].E.Symbol, model.Atoms[a].E.Valence - s.Charges[a], s.Charges[a]);
				L("");
			}
		}

		void DipoleLine(string label, double[] d)
		{
			double t = Model.Norm(d) * Model.Debye;
			L("{0} {1,9:0.000} {2,9:0.000} {3,9:0.000} {4,9:0.000}", label, d[0] * Model.Debye, d[1] * Model.Debye, d[2] * Model.Debye, t);
		}

		/// <summary> Spin density of each orbital pair: the singly occupied orbitals' products. </summary>
		double[,] Spin(Solution s)
		{
			int n = model.NAO;
			double[,] sp = new double[n, n];
			for (int i = 0; i < n; i++)
				if (s.Occ[i] == 1)
					for (int m = 0; m < n; m++)
						for (int v = 0; v < n; v++)
							sp[m, v] += s.C[m, i] * s.C[v, i];
			return sp;
		}

		void SpinDensity(Solution s)
		{
			double[,] sp = Spin(s);
			int n = model.NAO;
			L("");
			L("          SPIN DENSITY MATRIX");
			for (int b = 0; b < n; b += 6)
			{
				int m = Math.Min(n, b + 6);
				StringBuilder cols = new StringBuilder("               "), labels = new StringBuilder("               ");
				for (int j = b; j < m; j++)
				{
					int atom;
					string label = AOLabel(j, out atom);
					cols.AppendFormat(" {0,9}", j + 1);
					labels.AppendFormat(" {0,3}{1,-3}{2,3}", label, model.Atoms[atom].E.Symbol, atom + 1);
				}
				L("");
				L(cols.ToString());
				L(labels.ToString());
				L("");
				for (int i = b; i < n; i++)
				{
					int atom;
					string label = AOLabel(i, out atom);
					StringBuilder row = new StringBuilder(string.Format(" {0,-3} {1,-3} {2,3}  ", label, model.Atoms[atom].E.Symbol, atom + 1));
					for (int j = b; j <= Math.Min(i, m - 1); j++)
						row.AppendFormat(" {0,9:0.00000}", sp[i, j]);
					L(row.ToString());
				}
			}
			L("");
			L("");
			L("");
			L("");
			L("");
		}

		void Hyperfine(Solution s)
		{
			double[,] sp = Spin(s);
			L("");
			L("          HYPERFINE COUPLING COEFFICIENTS (GAUSS)");
			L("  ATOM  COUPLING");
			StringBuilder line = new StringBuilder();
			for (int a = 0; a < model.Atoms.Count; a++)
			{
				int f = model.First[a];
				line.AppendFormat("  {0}{1,2} {2,8:0.000000}", model.Atoms[a].E.Symbol, a + 1, model.Atoms[a].E.Hyperfine * sp[f, f]);
				if (a % 5 == 4 || a == model.Atoms.Count - 1)
				{
					L(line.ToString());
					line.Clear();
				}
			}
			L("");
		}

		/// <summary> The dipole (e A) in a field (V/A). </summary>
		double[] FieldDipole(double fx, double fy, double fz)
		{
			return model.Solve(x, new double[] { fx, fy, fz }).Dipole;
		}

		void Polar(Solution s, int homo)
		{
			// finite field derivatives of the dipole (e A, V/A) in atomic units, and their
			// dispersion at three photon energies from the HOMO-LUMO gap (one-oscillator model)
			const double h = 0.05, alphaAU = 97.17, betaAU = 4996.4, gammaAU = 2.569e5;
			double[,] alpha = new double[3, 3];
			double[,,] beta = new double[3, 3, 3];
			double[] gamma = new double[3];
			double[] mu0 = s.Dipole;
			for (int k = 0; k < 3; k++)
			{
				double[] e = new double[3];
				e[k] = h;
				double[] p1 = FieldDipole(e[0], e[1], e[2]), m1 = FieldDipole(-e[0], -e[1], -e[2]);
				double[] p2 = FieldDipole(2 * e[0], 2 * e[1], 2 * e[2]), m2 = FieldDipole(-2 * e[0], -2 * e[1], -2 * e[2]);
				for (int a = 0; a < 3; a++)
				{
					alpha[a, k] = (p1[a] - m1[a]) / (2 * h) * alphaAU;
					beta[a, k, k] = (p1[a] - 2 * mu0[a] + m1[a]) / (h * h) * betaAU;
				}
				gamma[k] = (p2[k] - 2 * p1[k] + 2 * m1[k] - m2[k]) / (2 * h * h * h) * gammaAU;
				for (int l = k + 1; l < 3; l++)
				{
					double[] f = new double[3];
					f[l] = h;
					double[] pp = FieldDipole(e[0] + f[0], e[1] + f[1], e[2] + f[2]), pm = FieldDipole(e[0] - f[0], e[1] - f[1], e[2] - f[2]);
					double[] mp = FieldDipole(f[0] - e[0], f[1] - e[1], f[2] - e[2]), mm = FieldDipole(-e[0] - f[0], -e[1] - f[1], -e[2] - f[2]);
					for (int a = 0; a < 3; a++)
						beta[a, k, l] = (pp[a] - pm[a] - mp[a] + mm[a]) / (4 * h * h) * betaAU;
				}
			}
			double gap = homo + 1 < s.Eps.Length ? s.Eps[homo + 1] - s.Eps[homo] : 10;
			string[] axis = { "X", "Y", "Z" };
			L("");
			L("          CALCULATION OF STATIC FIELD QUANTITIES");
			foreach (double w in new double[] { 0, 0.5, 1.0 })
			{
				// The frequency dependence comes from one oscillator at the HOMO-LUMO gap, so
				// every element is scaled by the same factor; MOPAC's POLAR instead solves
				// time-dependent Hartree-Fock equations at each photon energy.
				double d = 1 / (1 - w * w / (gap * gap));
				L("");
				L(" +++++ ALPHA AT {0,9:0.000000} EV.", w);
				L("");
				L("          ALPHA TENSOR (A.U.)");
				L("");
				L("              X              Y              Z");
				for (int a = 0; a < 3; a++)
					L(" {0} {1,14:0.00000} {2,14:0.00000} {3,14:0.00000}", axis[a], alpha[a, 0] * d, alpha[a, 1] * d, alpha[a, 2] * d);
				L("");
				L("          ISOTROPIC AVERAGE ALPHA = {0,14:0.00000} A.U.", (alpha[0, 0] + alpha[1, 1] + alpha[2, 2]) / 3 * d);
				L("");
				L("          BETA TENSOR (A.U.), BETA(A,B,B)");
				L("");
				L("              XX             XY             YY             XZ             YZ             ZZ");
				L("");
				for (int a = 0; a < 3; a++)
					L(" {0} {1,14:0.0000} {2,14:0.0000} {3,14:0.0000} {4,14:0.0000} {5,14:0.0000} {6,14:0.0000}", axis[a],
						beta[a, 0, 0] * d * d, beta[a, 0, 1] * d * d, beta[a, 1, 1] * d * d, beta[a, 0, 2] * d * d, beta[a, 1, 2] * d * d, beta[a, 2, 2] * d * d);
				L("");
				for (int a = 0; a < 3; a++)
					L(" GAMMA({0},{0},{0},{0}) = {1:0.0000}", axis[a], gamma[a] * d * d * d);
			}
			L("");
		}

		void Vibrations()
		{
			int n = x.Length;
			const double h = 0.005;
			double[,] hess = new double[n, n];
			for (int i = 0; i < n; i++)
			{
				double keep = x[i];
				x[i] = keep + h;
				double[] gp = model.Gradient(model.Heat, x);
				x[i] = keep - h;
				double[] gm = model.Gradient(model.Heat, x);
				x[i] = keep;
				for (int j = 0; j < n; j++)
					hess[i, j] = (gp[j] - gm[j]) / (2 * h);
			}
			double[] mass = new double[n];
			for (int i = 0; i < n; i++)
				mass[i] = model.Atoms[i / 3].E.Mass;
			for (int i = 0; i < n; i++)
				for (int j = 0; j < n; j++)
					hess[i, j] = (hess[i, j] + hess[j, i]) / 2 / Math.Sqrt(mass[i] * mass[j]);
			double[] eig;
			double[,] v;
			Model.Jacobi(hess, out eig, out v);
			// kcal/mol/A^2/amu to cm-1
			double toWave = Math.Sqrt(4184.0 / 6.02214076e23 * 1e20 / 1.66053907e-27) / (2 * Math.PI * 2.99792458e10);
			// the translations and rotations have the eigenvalues closest to zero
			int trivial = Math.Min(n, model.Atoms.Count == 1 ? 3 : IsLinear() ? 5 : 6);
			List<int> modes = new List<int>();
			for (int i = 0; i < n; i++)
				modes.Add(i);
			modes.Sort((p, q) => Math.Abs(eig[p]).CompareTo(Math.Abs(eig[q])));
			modes.RemoveRange(0, trivial);
			modes.Sort((p, q) => eig[p].CompareTo(eig[q]));
			L("");
			L("          DESCRIPTION OF VIBRATIONS");
			L("");
			int number = 0;
			foreach (int m in modes)
			{
				double[] disp = new double[n];
				double norm2 = 0;
				for (int i = 0; i < n; i++)
				{
					disp[i] = v[i, m] / Math.Sqrt(mass[i]);
					norm2 += disp[i] * disp[i];
				}
				// dipole derivative along the mass-weighted mode (Debye per A amu^1/2)
				double[] xp = (double[])x.Clone(), xm = (double[])x.Clone();
				for (int i = 0; i < n; i++)
				{
					xp[i] += 0.01 * disp[i];
					xm[i] -= 0.01 * disp[i];
				}
				double[] dp = model.Solve(xp, null).Dipole, dm = model.Solve(xm, null).Dipole;
				double[] dmu = { (dp[0] - dm[0]) / 0.02, (dp[1] - dm[1]) / 0.02, (dp[2] - dm[2]) / 0.02 };
				double freq = Math.Sign(eig[m]) * Math.Sqrt(Math.Abs(eig[m])) * toWave;
				L("");
				L("   VIBRATION {0,5}", ++number);
				L("   FREQUENCY {0,12:0.00}", freq);
				L("   TRANSITION DIPOLE {0,10:0.0000}", Model.Norm(dmu) * Model.Debye);
				L("   TRAVEL (Ang.) {0,10:0.0000}", Math.Sqrt(norm2));
				// Reduced mass and effective mass are printed with the same value here, while
				// MOPAC reports them as two different quantities.
				L("   REDUCED MASS {0,10:0.0000}", 1 / norm2);
				L("   EFFECTIVE MASS {0,10:0.0000}", 1 / norm2);
			}
			L("");
		}

		bool IsLinear()
		{
			int n = model.Atoms.Count;
			if (n <= 2)
				return true;
			double[] u = Unit(Sub(new double[] { x[3], x[4], x[5] }, new double[] { x[0], x[1], x[2] }));
			for (int a = 2; a < n; a++)
			{
				double[] w = Cross(u, Sub(new double[] { x[3 * a], x[3 * a + 1], x[3 * a + 2] }, new double[] { x[0], x[1], x[2] }));
				if (Model.Norm(w) > 1e-3)
					return false;
			}
			return true;
		}

		void PKa(Solution s)
		{
			// hydrogens bonded to oxygen: the more positive the hydrogen, the stronger the acid
			L("");
			L("                          pKa for ionizable hydrogen atoms attached to oxygen atoms");
			L("");
			L("              Hydrogen           pKa");
			L("");
			int count = 0;
			for (int a = 0; a < model.Atoms.Count; a++)
			{
				if (model.Atoms[a].E.Symbol != "H")
					continue;
				for (int b = 0; b < model.Atoms.Count; b++)
					if (model.Atoms[b].E.Symbol == "O" && Model.Distance(x, a, b) < 1.2 * (model.Atoms[a].E.Rcov + model.Atoms[b].E.Rcov))
					{
						L("  {0,5}   H  {1,5}   {2,12:0.000}", ++count, a + 1, 31.1 - 60 * s.Charges[a]);
						break;
					}
			}
			L("");
		}

		/// <summary> The .gpt records: sizes and centres, orbital ranges, exponents, vectors, overlaps. </summary>
		void Graph(Solution s)
		{
			int n = model.Atoms.Count, norbs = model.NAO;
			using (BinaryWriter w = new BinaryWriter(File.Create(job + ".gpt")))
			{
				w.Write(12 + 24 * n);
				w.Write(n);
				w.Write(norbs);
				w.Write(model.Electrons);
				for (int k = 0; k < 3; k++)
					for (int a = 0; a < n; a++)
						w.Write(x[3 * a + k] / Model.Bohr);
				w.Write(12 + 24 * n);
				w.Write(8 * n);
				for (int a = 0; a < n; a++)
				{
					w.Write(model.First[a] + model.Atoms[a].E.AOs);
					w.Write(model.First[a] + 1);
				}
				w.Write(8 * n);
				w.Write(28 * n);
				for (int a = 0; a < n; a++)
					w.Write(model.Atoms[a].E.Zeta);
				for (int a = 0; a < n; a++)
					w.Write(model.Atoms[a].E.AOs > 1 ? model.Atoms[a].E.Zeta : 0.0);
				for (int a = 0; a < n; a++)
					w.Write(0.0);
				for (int a = 0; a < n; a++)
					w.Write(model.Atoms[a].E.Z);
				w.Write(28 * n);
				w.Write(8 * norbs * norbs);
				for (int mo = 0; mo < norbs; mo++)
					for (int ao = 0; ao < norbs; ao++)
						w.Write(s.C[ao, mo]);
				w.Write(8 * norbs * norbs);
				w.Write(8 * norbs * norbs);
				for (int i = 0; i < norbs; i++)
					for (int j = 0; j < norbs; j++)
						w.Write(i == j ? 1.0 : 0.0);	// the model's orbitals are orthonormal
				w.Write(8 * norbs * norbs);
			}
		}

		/// <summary> The electrostatic potential (kcal/mol) of the atomic charges on a cube of points. </summary>
		void EspGrid(Solution s, int points)
		{
			points = Math.Max(2, points);
			double[] lo = { 1e9, 1e9, 1e9 };
			double side = 0;
			for (int k = 0; k < 3; k++)
			{
				double hi = -1e9;
				for (int a = 0; a < model.Atoms.Count; a++)
				{
					lo[k] = Math.Min(lo[k], x[3 * a + k] - 3);
					hi = Math.Max(hi, x[3 * a + k] + 3);
				}
				side = Math.Max(side, hi - lo[k]);
			}
			double step = side / (points - 1);
			using (StreamWriter w = new StreamWriter(job + ".grd"))
			{
				w.WriteLine("{0:0.000000} {1:0.000000} {2:0.000000}", lo[0], lo[1], lo[2]);
				for (int k = 0; k < 3; k++)
					w.WriteLine("{0} {1:0.000000} 0.0 0.0", points, step);
				for (int i = 0; i < points; i++)
					for (int j = 0; j < points; j++)
						for (int k = 0; k < points; k++)
						{
							double[] q = { lo[0] + i * step, lo[1] + j * step, lo[2] + k * step };
							double v = 0;
							for (int a = 0; a < model.Atoms.Count; a++)
							{
								double d2 = 0;
								for (int c = 0; c < 3; c++)
									d2 += (q[c] - x[3 * a + c]) * (q[c] - x[3 * a + c]);
								v += s.Charges[a] / Math.Sqrt(d2 + 0.25);
							}
							w.WriteLine("{0:0.000000}", v * Model.CoulombEv * Model.EvToKcal);
						}
			}
		}
	}
}
