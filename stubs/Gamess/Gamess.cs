// STAND-IN for the GAMESS program (gamess.VERNO.exe), which rungms.bat runs: "gamess JOB.inp OUTPUT".
// It is not GAMESS and does no quantum chemistry. It reads the input deck the GAMESS driver writes
// ($CONTRL RUNTYP/CITYP/TDDFT, $ELPOT, $ELDENS, $GRID, $HESS and the Cartesian atoms of $DATA) and
// writes the output file and the RESTARTDIR punch file (JOB.dat) with the sections the driver's
// readers look for. Every number is computed from the input atoms with simple point-charge and
// harmonic models: energies from atomic terms plus nuclear repulsion, charges from nuclear-charge
// differences of near atoms, frequencies from bond lengths and masses. A deck it cannot read (no
// atoms, a Z-matrix) ends with "GAMESS TERMINATED -ABNORMALLY-".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Stubs.Gamess
{
	/// <summary>
	/// Main reads the deck once into a shared string and builds the whole output in the shared
	/// builder o, which is written to disk only at the end. Key pulls keywords from that string,
	/// and ReadAtoms fills the shared atom list. Optimize moves those atoms in place and recomputes
	/// their charges, so every section printed after it uses the moved geometry. Basis has to run
	/// before Eigenvalues and PltOrb. Modes has to run before Frequencies, Thermochemistry and the
	/// $HESS group that Punch writes.
	/// </summary>
	class Atom
	{
		public string Label;
		public int Z;
		public double[] R = new double[3];	// angstrom
		public double Q;						// partial charge
	}

	/// <summary> An STO-3G shell: three Gaussians fitted to a Slater orbital of exponent Zeta. </summary>
	class Shell
	{
		public int Atom;
		public char Type;
		public double Zeta;
		public double[] Exp = new double[3], Coef = new double[3];
		public double Energy;
	}

	class Mode
	{
		public double Freq, IR, Raman;
		public double[,] V;
	}

	static class Program
	{
		const double Bohr = 0.52917721;
		static readonly CultureInfo C = CultureInfo.InvariantCulture;
		static List<Atom> atoms = new List<Atom>();
		static string deck;
		static StringBuilder o = new StringBuilder();

		static int Main(string[] args)
		{
			Console.WriteLine("GAMESS stand-in");
			if (args.Length < 2)
				return 1;
			string title = Path.GetFileNameWithoutExtension(args[0]);
			deck = File.ReadAllText(args[0]).Replace("\r", "");
			string restart = Param("RESTARTDIR");
			Line(" ******************************************************");
			Line(" * GAMESS STAND-IN: A PLACE HOLDER FOR THE GAMESS PROGRAM *");
			Line(" ******************************************************");
			Line("");
			foreach (string card in deck.Split('\n'))
				Line(" INPUT CARD>" + card);
			string runtyp = Key("RUNTYP", "ENERGY");
			if (!ReadAtoms())
			{
				Line(" *** ERROR: NO CARTESIAN ATOMS IN $DATA; THIS STAND-IN READS ONLY COORD=UNIQUE");
				for (int i = 0; i < 40; i++)
					Line("");
				Line(" EXECUTION OF GAMESS TERMINATED -ABNORMALLY-");
				File.WriteAllText(args[1], o.ToString());
				return 0;
			}
			Charges();
			int charge = (int)Num(Key("ICHARG", "0")), nel = -charge;
			foreach (Atom a in atoms)
				nel += a.Z;
			Line(" RUN TITLE");
			Line(" ---------");
			Line(" " + title);
			Line("");
			Line("     $CONTRL OPTIONS");
			Line("     SCFTYP=" + Key("SCFTYP", "RHF") + "  RUNTYP=" + runtyp);
			Line("");
			Line(" ATOM      ATOMIC                      COORDINATES (BOHR)");
			Line("           CHARGE         X                   Y                   Z");
			foreach (Atom a in atoms)
				Line(" " + a.Label.PadRight(10) + F(a.Z, 5, 1) + F(a.R[0] / Bohr, 20, 10) + F(a.R[1] / Bohr, 20, 10) + F(a.R[2] / Bohr, 20, 10));
			Line("");
			Line(" CHARGE OF MOLECULE                 =" + F(charge, 8, 0));
			Line(" SPIN MULTIPLICITY                  =" + F(Num(Key("MULT", "1")), 8, 0));
			Line(" NUMBER OF ELECTRONS                =" + F(nel, 8, 0));
			Line(" TOTAL NUMBER OF ATOMS              =" + F(atoms.Count, 8, 0));
			Line("");
			Line(F(nel / 2, 6, 0) + " ORBITALS ARE OCCUPIED");
			Line(" NUMBER OF OCCUPIED ORBITALS (ALPHA)          =" + F((nel + 1) / 2, 6, 0));
			Line(" NUMBER OF OCCUPIED ORBITALS (BETA )          =" + F(nel / 2, 6, 0));
			List<Shell> basis = Basis();
			int nbf = 0;
			foreach (Shell sh in basis)
				nbf += sh.Type == 'P' ? 3 : 1;
			Line(" NUMBER OF CARTESIAN GAUSSIAN BASIS FUNCTIONS =" + F(nbf, 6, 0));
			Line("");
			bool pltorb = Key("PLTORB", "") == ".TRUE.";
			if (pltorb)
				Eigenvalues(basis);
			if (runtyp == "OPTIMIZE" || runtyp == "SADPOINT")
				Optimize();
			double e = Energy();
			// The iteration count is fixed at 12 in this stub, while GAMESS prints the number of
			// SCF cycles it actually ran.
			Line("          FINAL " + Key("SCFTYP", "RHF") + " ENERGY IS" + F(e, 22, 10) + " AFTER  12 ITERATIONS");
			Line("");
			Line("          ENERGY COMPONENTS");
			Line("          -----------------");
			Line("                    NUCLEAR REPULSION ENERGY =" + F(Repulsion(), 20, 10));
			// The potential and kinetic energies come from the virial relation, V = 2E and T = -E,
			// applied to the model energy. GAMESS computes both components from its integrals.
			Line("               TOTAL POTENTIAL ENERGY =" + F(2 * e, 20, 10));
			Line("                 TOTAL KINETIC ENERGY =" + F(-e, 20, 10));
			Line("                         TOTAL ENERGY =" + F(e, 20, 10));
			Line("");
			Populations();
			if (deck.Contains("$ELDENS"))
				AtNuclei("ELECTRON DENSITY", "ELDENS (A.U.)", a => Math.Pow(a.Z, 3) / Math.PI);
			if (deck.Contains("$GRID") && Key("WHERE", "") == "GRID")
				Grid();
			else if (deck.Contains("$ELPOT"))
				AtNuclei("ELECTROSTATIC POTENTIAL", "(BOHR)       ELPOT (A.U.)", a => Potential(a.R, a));
			Moments();
			if (runtyp == "FFIELD")
				Polarizability();
			if (Key("CITYP", "") == "CIS" || Key("TDDFT", "") == "EXCITE")
				Excitations(nel / 2);
			if (runtyp == "NMR")
				Shieldings();
			List<Mode> modes = null;
			if (runtyp == "HESSIAN" || runtyp == "RAMAN")
			{
				modes = Modes();
				Frequencies(modes, runtyp == "RAMAN");
				Thermochemistry(modes);
			}
			Line("");
			Line(" EXECUTION OF GAMESS TERMINATED NORMALLY");
			File.WriteAllText(args[1], o.ToString());
			if (restart.Length > 0)
				File.WriteAllText(Path.Combine(restart, title + ".dat"), Punch(title, e, modes) + (pltorb ? PltOrb(basis, nbf) : ""));
			return 0;
		}

		static void Line(string s)
		{
			o.Append(s).Append('\n');
		}

		static string F(double v, int width, int decimals)
		{
			return v.ToString("F" + decimals, C).PadLeft(width);
		}

		static double Num(string s)
		{
			double v;
			return double.TryParse(s, NumberStyles.Float, C, out v) ? v : 0;
		}

		/// <summary> A KEY=VALUE of the deck's groups, or the default. </summary>
		static string Key(string key, string dflt)
		{
			// The first KEY= word found anywhere in the deck wins, whichever $ group holds it.
			// GAMESS instead reads each keyword inside its own group, so a name that appears in
			// two groups can resolve differently here.
			foreach (string line in deck.Split('\n'))
				foreach (string w in line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
					if (w.ToUpper().StartsWith(key + "="))
						return w.Substring(key.Length + 1).ToUpper();
			return dflt;
		}

		/// <summary> A setting of parameters.gms in the GAMESS folder. </summary>
		static string Param(string name)
		{
			if (File.Exists("parameters.gms"))
				foreach (string line in File.ReadAllLines("parameters.gms"))
					if (line.Trim().ToUpper().StartsWith(name + "="))
						return line.Substring(line.IndexOf('=') + 1).Trim().Trim('"');
			return "";
		}

		static bool ReadAtoms()
		{
			string[] lines = deck.Split('\n');
			int i = Array.FindIndex(lines, l => l.Trim().ToUpper() == "$DATA");
			if (i < 0 || Key("COORD", "UNIQUE") == "ZMT")
				return false;
			for (i += 3; i < lines.Length && lines[i].Trim().ToUpper() != "$END"; i++)
			{
				string[] w = lines[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length != 5)
					continue;
				Atom a = new Atom();
				a.Label = w[0];
				a.Z = (int)Math.Round(Num(w[1]));
				for (int k = 0; k < 3; k++)
					a.R[k] = Num(w[2 + k]);
				if (a.Z > 0)
					atoms.Add(a);
			}
			return atoms.Count > 0;
		}

		static double Dist(double[] a, double[] b)
		{
			return Math.Sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[1] - b[1]) * (a[1] - b[1]) + (a[2] - b[2]) * (a[2] - b[2]));
		}

		static double Radius(int z)
		{
			double[] r = { 0, 0.31, 0.28, 1.28, 0.96, 0.84, 0.76, 0.71, 0.66, 0.57, 0.58 };
			return z < r.Length ? r[z] : 1.0 + 0.01 * z;
		}

		static double Mass(int z)
		{
			return z == 1 ? 1.008 : 2.0 * z + (z > 20 ? 0.5 * (z - 20) : 0);
		}

		static bool Bonded(Atom a, Atom b)
		{
			return a != b && Dist(a.R, b.R) < 1.25 * (Radius(a.Z) + Radius(b.Z));
		}

		/// <summary> Charges flow to the atom of higher nuclear charge, fading with distance. </summary>
		static void Charges()
		{
			foreach (Atom a in atoms)
			{
				a.Q = 0;
				foreach (Atom b in atoms)
					if (a != b)
						a.Q += 0.3 * (b.Z - a.Z) / (double)(a.Z + b.Z) * Math.Exp(1.0 - Dist(a.R, b.R));
			}
		}

		static double Repulsion()
		{
			double v = 0;
			for (int i = 0; i < atoms.Count; i++)
				for (int j = i + 1; j < atoms.Count; j++)
					v += atoms[i].Z * atoms[j].Z / (Dist(atoms[i].R, atoms[j].R) / Bohr);
			return v;
		}

		/// <summary> Thomas-Fermi atomic energies, lowered by each bond's strain from its ideal length. </summary>
		static double Energy()
		{
			double e = 0;
			foreach (Atom a in atoms)
				e -= 0.7687 * Math.Pow(a.Z, 7.0 / 3.0);
			for (int i = 0; i < atoms.Count; i++)
				for (int j = i + 1; j < atoms.Count; j++)
					if (Bonded(atoms[i], atoms[j]))
					{
						double d = Dist(atoms[i].R, atoms[j].R) - Radius(atoms[i].Z) - Radius(atoms[j].Z);
						e += -0.15 + 0.5 * d * d;
					}
			return e;
		}

		static void Coordinates()
		{
			Line(" COORDINATES OF ALL ATOMS ARE (ANGS)");
			Line("   ATOM   CHARGE       X              Y              Z");
			Line(" ------------------------------------------------------------");
			foreach (Atom a in atoms)
				Line(" " + a.Label.PadRight(10) + F(a.Z, 5, 1) + F(a.R[0], 15, 10) + F(a.R[1], 15, 10) + F(a.R[2], 15, 10));
			Line("");
		}

		/// <summary> Each step moves every bond half way to its ideal length. </summary>
		static void Optimize()
		{
			for (int step = 0; step < 4; step++)
			{
				Line(" BEGINNING GEOMETRY SEARCH POINT NSERCH=" + F(step, 4, 0) + " ...");
				Coordinates();
				Line(" NSERCH=" + F(step, 4, 0) + "   ENERGY=" + F(Energy(), 18, 10));
				Line("");
				double[][] shift = new double[atoms.Count][];
				for (int i = 0; i < atoms.Count; i++)
				{
					shift[i] = new double[3];
					for (int j = 0; j < atoms.Count; j++)
						if (Bonded(atoms[i], atoms[j]))
						{
							double r = Dist(atoms[i].R, atoms[j].R);
							double d = (r - Radius(atoms[i].Z) - Radius(atoms[j].Z)) * 0.5 * Mass(atoms[j].Z) / (Mass(atoms[i].Z) + Mass(atoms[j].Z));
							for (int k = 0; k < 3; k++)
								shift[i][k] += d * (atoms[j].R[k] - atoms[i].R[k]) / r;
						}
				}
				for (int i = 0; i < atoms.Count; i++)
					for (int k = 0; k < 3; k++)
						atoms[i].R[k] += shift[i][k];
			}
			Line("      ***** EQUILIBRIUM GEOMETRY LOCATED *****");
			Coordinates();
			Charges();
		}

		static void Populations()
		{
			Line("          TOTAL MULLIKEN AND LOWDIN ATOMIC POPULATIONS");
			Line("       ATOM         MULL.POP.    CHARGE          LOW.POP.     CHARGE");
			for (int i = 0; i < atoms.Count; i++)
			{
				Atom a = atoms[i];
				Line(F(i + 1, 5, 0) + " " + a.Label.PadRight(10) + F(a.Z - a.Q, 12, 6) + F(a.Q, 12, 6) + F(a.Z - 0.8 * a.Q, 15, 6) + F(0.8 * a.Q, 12, 6));
			}
			Line("");
		}

		/// <summary> The potential of the other atoms' charges, or of all atoms at a grid point. </summary>
		static double Potential(double[] r, Atom self)
		{
			double v = self == null ? 0 : -2.0 * self.Z;
			foreach (Atom a in atoms)
				if (a != self)
				{
					double d = Math.Max(Dist(r, a.R) / Bohr, 0.1);
					v += (self == null ? a.Z * Math.Exp(-2 * d) + a.Q : a.Q) / d;
				}
			return v;
		}

		static void AtNuclei(string title, string unit, Func<Atom, double> value)
		{
			Line("          ---------------------------------");
			Line("          " + title);
			Line("          ---------------------------------");
			Line("            X              Y              Z       " + unit);
			for (int i = 0; i < atoms.Count; i++)
				Line(F(i + 1, 5, 0) + F(atoms[i].R[0] / Bohr, 15, 6) + F(atoms[i].R[1] / Bohr, 15, 6) + F(atoms[i].R[2] / Bohr, 15, 6) + F(value(atoms[i]), 16, 6));
			Line("");
		}

		/// <summary> The potential on the $GRID plane: ORIGIN(1), the XVEC(1) diagonal and SIZE (angstrom). </summary>
		static void Grid()
		{
			double[] origin = new double[3], n = new double[3];
			string[] ow = deck.Substring(deck.IndexOf("ORIGIN(1)=") + 10).Split('\n')[0].Split(' ');
			string[] dw = deck.Substring(deck.IndexOf("XVEC(1)=") + 8).Split('\n')[0].Split(' ');
			double size = Math.Max(Num(Key("SIZE", "0.5")), 0.05);
			for (int k = 0; k < 3; k++)
			{
				origin[k] = Num(ow[k]);
				n[k] = Math.Min(Math.Round(Math.Abs(Num(dw[k])) / size) + 1, 12);
			}
			Line(" INPUT DEFINING PLOTTING GRID3D");
			Line(" ------------------------------");
			Line(" ORIGIN " + F(origin[0] / Bohr, 12, 6) + F(origin[1] / Bohr, 12, 6) + F(origin[2] / Bohr, 12, 6));
			Line(" SIZE " + F(size / Bohr, 12, 6));
			Line(" POINTS " + F(n[0], 5, 0) + F(n[1], 5, 0) + F(n[2], 5, 0));
			Line("");
			Line("          ELECTROSTATIC POTENTIAL");
			Line("          -----------------------");
			Line("          ON THE GRID");
			Line("");
			Line("            X              Y              Z       (BOHR)       ELPOT (A.U.)");
			int p = 0;
			for (int i = 0; i < n[0]; i++)
				for (int j = 0; j < n[1]; j++)
					for (int k = 0; k < n[2]; k++)
					{
						double[] r = { origin[0] + i * size, origin[1] + j * size, origin[2] + k * size };
						Line(F(++p, 8, 0) + F(r[0] / Bohr, 15, 6) + F(r[1] / Bohr, 15, 6) + F(r[2] / Bohr, 15, 6) + F(Potential(r, null), 18, 8));
					}
			Line("");
		}

		static double[] Dipole()
		{
			double[] mu = new double[3];
			foreach (Atom a in atoms)
				for (int k = 0; k < 3; k++)
					mu[k] += a.Q * a.R[k] * 4.80320;
			return mu;
		}

		static void Moments()
		{
			double[] mu = Dipole();
			Line("          ---------------------");
			Line("          ELECTROSTATIC MOMENTS");
			Line("          ---------------------");
			Line("");
			Line("         DX          DY          DZ         /D/  (DEBYE)");
			Line(F(mu[0], 13, 6) + F(mu[1], 12, 6) + F(mu[2], 12, 6) + F(Math.Sqrt(mu[0] * mu[0] + mu[1] * mu[1] + mu[2] * mu[2]), 12, 6));
			Line("");
		}

		/// <summary> Atomic polarizabilities plus the spread of the atoms about their centre. </summary>
		static void Polarizability()
		{
			double[] c = new double[3];
			foreach (Atom a in atoms)
				for (int k = 0; k < 3; k++)
					c[k] += a.R[k] / atoms.Count;
			double[,] alpha = new double[3, 3];
			foreach (Atom a in atoms)
				for (int k = 0; k < 3; k++)
				{
					alpha[k, k] += 0.4 * a.Z;
					for (int l = 0; l < 3; l++)
						alpha[k, l] += 0.5 * (a.R[k] - c[k]) * (a.R[l] - c[l]) / Bohr / Bohr;
				}
			foreach (string based in new string[] { "ENERGY BASED", "DIPOLE BASED" })
			{
				Line("          " + based + " RESULTS");
				Line("          --------------------");
				Line(" ALPHA #     (A.U.)");
				Line("                  X              Y              Z");
				string[] xyz = { "X", "Y", "Z" };
				for (int k = 0; k < 3; k++)
					Line("        " + xyz[k] + F(alpha[k, 0], 15, 6) + F(alpha[k, 1], 15, 6) + F(alpha[k, 2], 15, 6));
				Line("");
			}
		}

		/// <summary> Singly excited states above a HOMO-LUMO gap that grows with the charge separation. </summary>
		static void Excitations(int homo)
		{
			double spread = 0;
			foreach (Atom a in atoms)
				spread += Math.Abs(a.Q);
			Line("          CI-SINGLES EXCITATION ENERGIES");
			Line("          STATE       HARTREE        EV        CM-1   NANOMETER");
			Line("          -----------------------------------------------------------------");
			int n = Math.Max(1, Math.Min(3, homo));
			for (int s = 1; s <= n; s++)
			{
				double ev = 5.0 + 1.3 * s + 2.0 * spread / atoms.Count;
				Line(F(s, 6, 0) + "  A" + F(ev / 27.2114, 14, 6) + F(ev, 10, 3) + F(ev * 8065.54, 12, 1) + F(1239.84 / ev, 10, 2));
			}
			Line("");
			for (int s = 1; s <= n; s++)
				Line("  OSCILLATOR STRENGTH = " + F(0.02 * s + 0.01 * spread, 10, 6) + " (STATE " + s + ")");
			Line("");
			Line("          PRINTING CIS COEFFICIENTS LARGER THAN  0.050000");
			for (int s = 1; s <= n; s++)
			{
				Line("          EXCITED STATE " + s);
				Line("                   FROM MO     TO MO          COEFFICIENT");
				Line("                  ------------------------------------");
				Line(F(homo, 20, 0) + F(homo + s, 10, 0) + F(0.9 - 0.05 * s, 20, 8));
				Line(F(Math.Max(1, homo - 1), 20, 0) + F(homo + 1, 10, 0) + F(-0.2, 20, 8));
				Line("                  ------------------------------------");
			}
			Line("");
		}

		/// <summary> Isotropic shieldings: an atomic value, deshielded by the atom's positive charge. </summary>
		static void Shieldings()
		{
			Line("          GIAO CHEMICAL SHIELDING TENSOR (PPM):");
			Line("");
			Line("                                       ISOTROPIC");
			Line("          X             Y             Z      SHIELDING");
			Line("                                      ANISOTROPY");
			Line("");
			for (int i = 0; i < atoms.Count; i++)
			{
				Atom a = atoms[i];
				double iso = (a.Z == 1 ? 31.0 : 30.0 * a.Z) - (a.Z == 1 ? 12.0 : 90.0) * a.Q;
				Line(F(i + 1, 5, 0) + "  " + a.Label);
				for (int k = 0; k < 3; k++)
					Line("     " + F(k == 0 ? iso : 0, 14, 4) + F(k == 1 ? iso : 0, 14, 4) + F(k == 2 ? iso : 0, 14, 4));
				Line("    EIGENVALS: " + F(iso, 14, 4) + F(iso, 14, 4) + F(iso, 14, 4));
				Line("       (" + F(iso, 12, 4) + " )");
				Line(i + 1 < atoms.Count ? "     " : "");
			}
			Line("");
		}

		/// <summary>
		/// Three translations and three rotations, then a stretch for every bond (from its length
		/// and reduced mass) and bends to fill 3N-6 modes.
		/// </summary>
		static List<Mode> Modes()
		{
			int n = atoms.Count;
			List<Mode> modes = new List<Mode>();
			for (int t = 0; t < Math.Min(6, 3 * n); t++)
			{
				// Translations and rotations get fixed frequencies of 1.0, 1.7, and so on up to
				// 4.5, and no intensities. GAMESS computes these from the Hessian, so its values
				// are small but not fixed.
				Mode m = new Mode { Freq = 1.0 + 0.7 * t, V = new double[n, 3] };
				for (int i = 0; i < n; i++)
					m.V[i, t % 3] = (t < 3 ? 1.0 : (i % 2 == 0 ? 1.0 : -1.0)) / Math.Sqrt(n);
				modes.Add(m);
			}
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
					if (Bonded(atoms[i], atoms[j]) && modes.Count < 3 * n)
					{
						double mu = Mass(atoms[i].Z) * Mass(atoms[j].Z) / (Mass(atoms[i].Z) + Mass(atoms[j].Z));
						double r = Dist(atoms[i].R, atoms[j].R);
						Mode m = new Mode { Freq = 3700.0 / Math.Sqrt(mu) / r, V = new double[n, 3] };
						for (int k = 0; k < 3; k++)
						{
							double u = (atoms[j].R[k] - atoms[i].R[k]) / r;
							m.V[i, k] = -u * Math.Sqrt(Mass(atoms[j].Z) / (Mass(atoms[i].Z) + Mass(atoms[j].Z)));
							m.V[j, k] = u * Math.Sqrt(Mass(atoms[i].Z) / (Mass(atoms[i].Z) + Mass(atoms[j].Z)));
						}
						double dq = atoms[i].Q - atoms[j].Q;
						m.IR = 10.0 * dq * dq + 0.01;
						m.Raman = 2.0 * (atoms[i].Z + atoms[j].Z) / r;
						modes.Add(m);
					}
			for (int b = 1; modes.Count < 3 * n; b++)
			{
				Mode m = new Mode { Freq = 1600.0 * Math.Sqrt(2.0 / (1.0 + b)) + 10 * b, V = new double[n, 3] };
				m.V[b % n, b % 3] = 1.0;
				m.IR = 0.5 / b;
				m.Raman = 1.0 / b;
				modes.Add(m);
			}
			return modes;
		}

		static void Frequencies(List<Mode> modes, bool raman)
		{
			Line("          FREQUENCIES IN CM**-1, IR INTENSITIES IN DEBYE**2/AMU-ANGSTROM**2,");
			Line("          REDUCED MASSES IN AMU.");
			Line("");
			string[] xyz = { "X", "Y", "Z" };
			for (int first = 0; first < modes.Count; first += 5)
			{
				int last = Math.Min(first + 5, modes.Count);
				StringBuilder head = new StringBuilder("                 "), freq = new StringBuilder("       FREQUENCY:  "),
					sym = new StringBuilder("        SYMMETRY:  "), mass = new StringBuilder("    REDUCED MASS:  "),
					ir = new StringBuilder("    IR INTENSITY:  "), ram = new StringBuilder("  RAMAN ACTIVITY:  "), dep = new StringBuilder("  DEPOLARIZATION:  ");
				for (int m = first; m < last; m++)
				{
					head.Append(F(m + 1, 12, 0));
					freq.Append(F(modes[m].Freq, 12, 2));
					sym.Append("           A");
					// The reduced mass is always 1.0 and the depolarization always 0.75 in this
					// stub. GAMESS derives both from each normal mode.
					mass.Append(F(1.0, 12, 5));
					ir.Append(F(modes[m].IR, 12, 5));
					ram.Append(F(modes[m].Raman, 12, 3));
					dep.Append(F(0.75, 12, 3));
				}
				Line(head.ToString());
				Line(freq.ToString());
				Line(sym.ToString());
				Line(mass.ToString());
				Line(ir.ToString());
				if (raman)
				{
					Line(ram.ToString());
					Line(dep.ToString());
				}
				Line("");
				for (int i = 0; i < atoms.Count; i++)
					for (int k = 0; k < 3; k++)
					{
						StringBuilder row = new StringBuilder(k == 0 ? F(i + 1, 5, 0) + "   " + atoms[i].Label.PadRight(12) + " X" : "                     " + xyz[k]);
						for (int m = first; m < last; m++)
							row.Append(F(modes[m].V[i, k], 12, 8));
						Line(row.ToString());
					}
				Line("");
				Line("");
			}
		}

		/// <summary> Ideal-gas thermochemistry at 298.15 K from the vibrations (rigid rotor, translations). </summary>
		static void Thermochemistry(List<Mode> modes)
		{
			// Thermochemistry is done only at 298.15 K here. GAMESS can also use temperatures
			// given in its input.
			const double T = 298.15, R = 1.98720425864e-3, cm = 1.4387769;	// kcal/mol-K; cm-1 to K
			double zpe = 0, evib = 0, svib = 0, cvib = 0, mass = 0;
			foreach (Mode m in modes)
				if (m.Freq > 20)
				{
					double x = cm * m.Freq / T;
					zpe += 0.5 * R * T * x;
					evib += R * T * (0.5 * x + x / (Math.Exp(x) - 1));
					cvib += R * x * x * Math.Exp(x) / Math.Pow(Math.Exp(x) - 1, 2);
					svib += R * (x / (Math.Exp(x) - 1) - Math.Log(1 - Math.Exp(-x)));
				}
			foreach (Atom a in atoms)
				mass += Mass(a.Z);
			double strans = R * (1.5 * Math.Log(mass) + 2.5 * Math.Log(T) - 1.1517), srot = atoms.Count > 1 ? R * (1.5 * Math.Log(T) + 0.5 * Math.Log(mass)) : 0;
			double e = evib + 3.0 * R * T, h = e + R * T, cv = cvib + 3.0 * R, cp = cv + R, s = svib + strans + srot;
			Line("     THE HARMONIC ZERO POINT ENERGY IS (SCALED BY   1.000)");
			Line(F(zpe / 627.5095, 24, 6) + " HARTREE/MOLECULE" + F(zpe / 2.8591e-3, 14, 3) + " CM**-1/MOLECULE");
			Line(F(zpe, 24, 6) + " KCAL/MOL" + F(zpe * 4.184, 22, 6) + " KJ/MOL");
			Line("");
			Line("     THERMOCHEMISTRY AT T=  298.15 K");
			Line("              E         H         G         CV        CP        S");
			Line("           KCAL/MOL  KCAL/MOL  KCAL/MOL CAL/MOL-K CAL/MOL-K CAL/MOL-K");
			Line(" TOTAL " + F(e, 10, 3) + F(h, 10, 3) + F(h - T * s, 10, 3) + F(cv * 1000, 10, 3) + F(cp * 1000, 10, 3) + F(s * 1000, 10, 3));
			Line("");
		}

		/// <summary>
		/// A minimal basis: 1s on every atom, 2s and 2p from lithium on, their Slater exponents from
		/// Slater's rules, each fitted by the STO-3G Gaussians.
		/// </summary>
		static List<Shell> Basis()
		{
			List<Shell> basis = new List<Shell>();
			double[] s1 = { 0.109818, 0.405771, 2.22766 }, c1 = { 0.444635, 0.535328, 0.154329 };
			double[] s2 = { 0.0751386, 0.231031, 0.994203 }, c2s = { 0.700115, 0.399513, -0.0999672 }, c2p = { 0.391957, 0.607684, 0.155916 };
			for (int i = 0; i < atoms.Count; i++)
			{
				int z = atoms[i].Z;
				double z1 = z == 1 ? 1.24 : z - 0.30, z2 = (z - 1.7 - 0.35 * (Math.Min(z, 10) - 3)) / 2.0;
				basis.Add(MakeShell(i, 'S', z1, s1, c1, 1));
				if (z > 2)
				{
					basis.Add(MakeShell(i, 'S', z2, s2, c2s, 2));
					basis.Add(MakeShell(i, 'P', z2, s2, c2p, 2));
				}
			}
			return basis;
		}

		static Shell MakeShell(int atom, char type, double zeta, double[] scale, double[] coef, int n)
		{
			Shell sh = new Shell { Atom = atom, Type = type, Zeta = zeta, Energy = -zeta * zeta / (2.0 * n * n) };
			for (int k = 0; k < 3; k++)
			{
				sh.Exp[k] = zeta * zeta * scale[k];
				sh.Coef[k] = coef[k];
			}
			return sh;
		}

		/// <summary> The orbitals: each basis function on its own, lowest energy first. </summary>
		static List<KeyValuePair<double, int>> Orbitals(List<Shell> basis)
		{
			List<KeyValuePair<double, int>> mos = new List<KeyValuePair<double, int>>();
			int f = 0;
			foreach (Shell sh in basis)
				for (int k = 0; k < (sh.Type == 'P' ? 3 : 1); k++)
					mos.Add(new KeyValuePair<double, int>(sh.Energy, f++));
			mos.Sort((a, b) => a.Key.CompareTo(b.Key));
			return mos;
		}

		static void Eigenvalues(List<Shell> basis)
		{
			List<KeyValuePair<double, int>> mos = Orbitals(basis);
			Line("          EIGENVALUES");
			Line("");
			for (int first = 0; first < mos.Count; first += 5)
			{
				StringBuilder index = new StringBuilder("               "), sym = new StringBuilder("               "), ev = new StringBuilder("               ");
				for (int m = first; m < Math.Min(first + 5, mos.Count); m++)
				{
					index.Append(F(m + 1, 11, 0));
					sym.Append("          A");
					ev.Append(F(mos[m].Key, 11, 4));
				}
				Line(index.ToString());
				Line(sym.ToString());
				Line(ev.ToString());
			}
			Line("");
			Line("");
		}

		/// <summary> The -PLTORB- part of the punch file: atoms, basis shells and the $VEC orbitals. </summary>
		static string PltOrb(List<Shell> basis, int nbf)
		{
			StringBuilder p = new StringBuilder(" --- START OF -PLTORB- INPUT FILE ---\n NATOMS " + atoms.Count + " NBASIS " + nbf + " NMOS " + nbf + "\n ATOM X Y Z (ANGS)\n");
			foreach (Atom a in atoms)
				p.Append(" " + a.Label + F(a.R[0], 15, 8) + F(a.R[1], 15, 8) + F(a.R[2], 15, 8) + "\n");
			p.Append(" PLOTMOS\n");
			for (int i = 0; i < atoms.Count; i++)
			{
				List<Shell> mine = basis.FindAll(sh => sh.Atom == i);
				p.Append(" " + atoms[i].Label + " " + mine.Count + "\n");
				foreach (Shell sh in mine)
					p.Append(" " + sh.Type + " 3 1\n" + F(sh.Exp[0], 16, 8) + F(sh.Exp[1], 16, 8) + F(sh.Exp[2], 16, 8) + "\n" +
						F(sh.Coef[0], 16, 8) + F(sh.Coef[1], 16, 8) + F(sh.Coef[2], 16, 8) + "\n");
			}
			p.Append(" $VEC\n");
			List<KeyValuePair<double, int>> mos = Orbitals(basis);
			for (int m = 0; m < mos.Count; m++)
				for (int line = 0; line * 5 < nbf; line++)
				{
					p.Append(((m + 1) % 100).ToString().PadLeft(2) + (line + 1).ToString().PadLeft(3));
					for (int f = line * 5; f < Math.Min(line * 5 + 5, nbf); f++)
						p.Append((f == mos[m].Value ? 1.0 : 0.0).ToString("0.00000000E+00", C).PadLeft(15));
					p.Append("\n");
				}
			p.Append(" $END\n");
			return p.ToString();
		}

		/// <summary> The punch file: the geometry, and the Hessian for a later RUNTYP=RAMAN run. </summary>
		static string Punch(string title, double e, List<Mode> modes)
		{
			StringBuilder p = new StringBuilder(" $DATA\n" + title + "\nC1\n");
			foreach (Atom a in atoms)
				p.Append(a.Label.PadRight(10) + F(a.Z, 5, 1) + F(a.R[0], 15, 10) + F(a.R[1], 15, 10) + F(a.R[2], 15, 10) + "\n");
			p.Append(" $END\n");
			if (modes != null)
			{
				p.Append(" $HESS\nENERGY IS" + F(e, 20, 10) + " E(NUC) IS" + F(Repulsion(), 20, 10) + "\n");
				foreach (Mode m in modes)
					p.Append(F(m.Freq * m.Freq * 1e-7, 15, 8) + "\n");
				p.Append(" $END\n");
			}
			return p.ToString();
		}
	}
}
