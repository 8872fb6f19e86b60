// STAND-IN support for the Gaussian stand-in (Program.cs): writes one job's output and its
// checkpoint in the layouts the Gaussian driver's readers search (SCF Done, Standard orientation,
// GradGradGrad, Cartesian Forces, Optimization completed., Mulliken charges, Condensed to atoms,
// Dipole moment, Molar volume, Frequencies --, thermochemistry, GIAO shielding, NAE=, Excited
// State; fchk arrays Current cartesian coordinates, Total Energy, Polarizability, ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GaussianStandIn
{
	static class Report
	{
		const string Line = " ---------------------------------------------------------------------";

		public static void Write(TextWriter w, Section s, Model m)
		{
			string shell = s.Multiplicity == 1 ? "R" : "U";
			w.WriteLine(" " + s.Title);
			w.WriteLine(" Charge = {0,2} Multiplicity = {1}", s.Charge, s.Multiplicity);
			if (m.Steps.Count > 0)
				for (int k = 0; k < m.Steps.Count; k++)
				{
					w.WriteLine(" GradGradGradGradGradGradGradGradGradGradGradGradGradGradGradGradGradGrad");
					w.WriteLine(" Berny optimization, step {0}.", k + 1);
					Orientation(w, m, m.Steps[k]);
					// The cycle count is always 8 here, whereas Gaussian reports how many cycles
					// its SCF actually took.
					w.WriteLine(" SCF Done:  E({0}{1}) = {2,16:F9}     A.U. after {3,4} cycles", shell, s.Method, m.StepEnergies[k], 8);
				}
			else
			{
				double[][] coords = new double[m.Atoms.Count][];
				for (int i = 0; i < m.Atoms.Count; i++)
					coords[i] = m.Atoms[i].R;
				Orientation(w, m, coords);
			}
			w.WriteLine(" NBasis= {0,5} NAE= {1,5} NBE= {2,5} NFC= {3,5} NFV= {3,5}", BasisFunctions(m), m.Alpha, m.Beta, 0);
			w.WriteLine(" SCF Done:  E({0}{1}) = {2,16:F9}     A.U. after {3,4} cycles", shell, s.Method, m.Energy, 8);
			if (s.Keyword("force") != null || s.Keyword("opt") != null || s.Keyword("freq") != null)
				Forces(w, m);
			if (s.Keyword("opt") != null)
			{
				w.WriteLine(" Optimization completed.");
				// This is printed whenever opt is in the route, after the last step, whereas
				// Gaussian prints it only once the optimization has converged.
				w.WriteLine("    -- Stationary point found.");
			}
			if (s.Keyword("td") != null)
				Excitations(w, s, m);
			if (s.Keyword("nmr") != null)
				Shieldings(w, s, m);
			Population(w, s, m);
			double[] mu = m.Dipole();
			w.WriteLine(" Dipole moment (field-independent basis, Debye):");
			w.WriteLine("    X={0,20:F4}    Y={1,20:F4}    Z={2,20:F4}  Tot={3,20:F4}", mu[0], mu[1], mu[2], Math.Sqrt(mu[0] * mu[0] + mu[1] * mu[1] + mu[2] * mu[2]));
			if (s.Keyword("volume") != null)
				w.WriteLine(" Molar volume = {0,10:F3} bohr**3/mol ({1,8:F3} cm**3/mol)", m.Volume(), m.Volume() * 0.0892389);
			if (s.Keyword("freq") != null)
				Frequencies(w, s, m);
			w.WriteLine(" Normal termination of Gaussian (stand-in).");
		}

		static int BasisFunctions(Model m)
		{
			int n = 0;
			foreach (Atom a in m.Atoms)
				n += a.E.Z <= 2 ? 2 : a.E.Z <= 10 ? 9 : 13;
			return n;
		}

		static void Orientation(TextWriter w, Model m, double[][] coords)
		{
			w.WriteLine("                         Standard orientation:");
			w.WriteLine(Line);
			w.WriteLine(" Center     Atomic      Atomic             Coordinates (Angstroms)");
			w.WriteLine(" Number     Number       Type             X           Y           Z");
			w.WriteLine(Line);
			for (int i = 0; i < coords.Length; i++)
				w.WriteLine(" {0,6} {1,10} {2,11}    {3,12:F6}{4,12:F6}{5,12:F6}", i + 1, m.Atoms[i].E.Z, 0, coords[i][0], coords[i][1], coords[i][2]);
			w.WriteLine(Line);
		}

		static void Forces(TextWriter w, Model m)
		{
			w.WriteLine(" Center     Atomic                   Forces (Hartrees/Bohr)");
			double max = 0, sum = 0;
			for (int i = 0; i < m.Atoms.Count; i++)
			{
				double[] f = new double[3];
				for (int k = 0; k < 3; k++)
				{
					f[k] = -m.Gradient[3 * i + k] * Model.Bohr;
					max = Math.Max(max, Math.Abs(f[k]));
					sum += f[k] * f[k];
				}
				w.WriteLine(" {0,6} {1,8}      {2,15:F9}{3,15:F9}{4,15:F9}", i + 1, m.Atoms[i].E.Z, f[0], f[1], f[2]);
			}
			w.WriteLine(" Cartesian Forces:  Max {0,15:F9} RMS {1,15:F9}", max, Math.Sqrt(sum / m.Gradient.Length));
		}

		/// <summary> Excited states above a gap that narrows as heavy atoms bond to each other. </summary>
		static void Excitations(TextWriter w, Section s, Model m)
		{
			int heavy = 0;
			foreach (int[] b in m.Bonds)
				if (m.Atoms[b[0]].E.Z > 1 && m.Atoms[b[1]].E.Z > 1)
					heavy++;
			double gap = 3.0 + 9.0 / Math.Sqrt(1 + heavy);
			double[] mu = m.Dipole();
			double dipole = Math.Sqrt(mu[0] * mu[0] + mu[1] * mu[1] + mu[2] * mu[2]);
			int homo = Math.Max(m.Alpha, m.Beta);
			w.WriteLine(" Excitation energies and oscillator strengths:");
			w.WriteLine();
			int states = (int)s.Option("td", "nstates", 3);
			for (int k = 1; k <= states; k++)
			{
				double ev = gap * (1 + 0.12 * (k - 1));
				double f = 0.02 + 0.3 * dipole / (1 + dipole) / k;
				// <S**2> is always written as 0.000 here, whereas Gaussian reports the value
				// computed for each state.
				w.WriteLine(" Excited State {0,3}:      {1}-A {2,10:F4} eV {3,7:F2} nm  f={4:F4}  <S**2>=0.000",
					k, s.Multiplicity == 1 ? "Singlet" : "Doublet", ev, 1239.842 / ev, f);
				w.WriteLine("     {0,4} ->{1,4}        {2,8:F5}", Math.Max(1, homo - (k - 1) / 2), homo + 1 + (k - 1) % 2, 0.70711 - 0.01 * k);
				w.WriteLine();
			}
			w.WriteLine(" SavETr:  write IOETrn=   770 NScale= 10 NData=  16 NLR=1 NState={0,5}", states);
		}

		static void Shieldings(TextWriter w, Section s, Model m)
		{
			string method = s.Keyword("nmr");
			w.WriteLine(method == "nmr" || method.Contains("giao") ? " SCF GIAO Magnetic shielding tensor (ppm):" : " Magnetic shielding (ppm):");
			for (int i = 0; i < m.Atoms.Count; i++)
			{
				double aniso;
				double[] t = m.Shielding(i, out aniso);
				w.WriteLine(" {0,6}  {1,-2}   Isotropic = {2,12:F4}   Anisotropy = {3,12:F4}", i + 1, m.Atoms[i].E.Symbol, (t[0] + t[1] + t[2]) / 3, aniso);
				// The off-diagonal elements are always written as zero here, whereas Gaussian
				// prints the full shielding tensor.
				w.WriteLine("   XX={0,12:F4}   YX={1,12:F4}   ZX={1,12:F4}", t[0], 0.0);
				w.WriteLine("   XY={0,12:F4}   YY={1,12:F4}   ZY={0,12:F4}", 0.0, t[1]);
				w.WriteLine("   XZ={0,12:F4}   YZ={0,12:F4}   ZZ={1,12:F4}", 0.0, t[2]);
				w.WriteLine("   Eigenvalues: {0,12:F4}{1,12:F4}{2,12:F4}", t[0], t[1], t[2]);
			}
			w.WriteLine(" End of Minotr F.D. properties file.");
		}

		static void Population(TextWriter w, Section s, Model m)
		{
			int n = m.Atoms.Count;
			double[,] p = m.Populations();
			w.WriteLine(" Condensed to atoms (all electrons):");
			for (int first = 0; first < n; first += 6)
			{
				StringBuilder head = new StringBuilder("          ");
				for (int j = first; j < Math.Min(n, first + 6); j++)
					head.AppendFormat("{0,11}", j + 1);
				w.WriteLine(head);
				for (int i = 0; i < n; i++)
				{
					StringBuilder row = new StringBuilder(string.Format(" {0,5}  {1,-2} ", i + 1, m.Atoms[i].E.Symbol));
					for (int j = first; j < Math.Min(n, first + 6); j++)
						row.AppendFormat("{0,11:F6}", p[i, j]);
					w.WriteLine(row);
				}
			}
			bool open = s.Multiplicity > 1;
			w.WriteLine(open ? " Mulliken charges and spin densities:" : " Mulliken charges:");
			w.WriteLine(open ? "               1          2" : "               1");
			for (int i = 0; i < n; i++)
				w.WriteLine(open ? " {0,5}  {1,-2} {2,10:F6} {3,10:F6}" : " {0,5}  {1,-2} {2,10:F6}", i + 1, m.Atoms[i].E.Symbol, m.Charges[i], m.Spins[i]);
			w.WriteLine(" Sum of Mulliken charges = {0,10:F5}", (double)s.Charge);
		}

		static void Frequencies(TextWriter w, Section s, Model m)
		{
			List<double[]> modes = m.Modes();
			bool raman = s.Keyword("freq").Contains("raman");
			w.WriteLine(" Harmonic frequencies (cm**-1), IR intensities (KM/Mole), Raman scattering");
			w.WriteLine(" activities (A**4/AMU), reduced masses (AMU), force constants (mDyne/A):");
			string[] labels = { " Frequencies --", " Red. masses --", " Frc consts  --", " IR Inten    --", " Raman Activ --" };
			for (int first = 0; first < modes.Count; first += 3)
			{
				int last = Math.Min(modes.Count, first + 3);
				StringBuilder numbers = new StringBuilder("                 "), symmetry = new StringBuilder("                 ");
				for (int j = first; j < last; j++)
				{
					numbers.AppendFormat("{0,-23}", j + 1);
					// Every mode is labelled A here, whereas Gaussian labels each mode by its
					// symmetry species in the molecule's point group.
					symmetry.AppendFormat("{0,-23}", "A");
				}
				w.WriteLine(numbers.ToString().TrimEnd());
				w.WriteLine(symmetry.ToString().TrimEnd());
				for (int row = 0; row < (raman ? 5 : 4); row++)
				{
					StringBuilder line = new StringBuilder(labels[row]);
					for (int j = first; j < last; j++)
						line.AppendFormat("{0,12:F4}           ", modes[j][row]);
					w.WriteLine(line.ToString().TrimEnd());
				}
			}
			double t = s.Option("freq", "temperature", 298.15), atm = s.Option("freq", "pressure", 1.0);
			double mass = 0, zpe = 0;
			foreach (Atom a in m.Atoms)
				mass += a.E.Mass;
			foreach (double[] mode in modes)
				zpe += 0.5 * mode[0] * 4.556335e-6;
			double[] thermo = m.Thermo(modes, t, atm);
			w.WriteLine(" - Thermochemistry -");
			w.WriteLine(" Temperature {0,9:F3} Kelvin.  Pressure {1,9:F5} Atm.", t, atm);
			w.WriteLine(" Molecular mass: {0,11:F5} amu.", mass);
			w.WriteLine(" Zero-point correction=                    {0,14:F6} (Hartree/Particle)", zpe);
			w.WriteLine(" Sum of electronic and zero-point Energies=   {0,14:F6}", m.Energy + zpe);
			w.WriteLine("                     E (Thermal)             CV                S");
			w.WriteLine("                      KCal/Mol        Cal/Mol-Kelvin    Cal/Mol-Kelvin");
			w.WriteLine(" Total              {0,11:F3}        {1,11:F3}        {2,11:F3}", thermo[0], thermo[1], thermo[2]);
		}

		/// <summary> The checkpoint, already in the formatted-checkpoint layout. </summary>
		public static string Checkpoint(Section s, Model m)
		{
			StringBuilder sb = new StringBuilder(Program.ChkHeader + "\n" + s.Title + "\n" + s.Route + "\n");
			int n = m.Atoms.Count;
			Scalar(sb, "Number of atoms", "I", n.ToString());
			Scalar(sb, "Charge", "I", s.Charge.ToString());
			Scalar(sb, "Multiplicity", "I", s.Multiplicity.ToString());
			Scalar(sb, "Number of electrons", "I", m.Electrons.ToString());
			double[] z = new double[n], xyz = new double[3 * n];
			for (int i = 0; i < n; i++)
			{
				z[i] = m.Atoms[i].E.Z;
				for (int k = 0; k < 3; k++)
					xyz[3 * i + k] = m.Atoms[i].R[k] / Model.Bohr;
			}
			Vector(sb, "Atomic numbers", "I", z);
			Vector(sb, "Current cartesian coordinates", "R", xyz);
			Scalar(sb, "Total Energy", "R", Real(m.Energy));
			Vector(sb, "Mulliken Charges", "R", m.Charges);
			if (s.Keyword("polar") != null)
			{
				Vector(sb, "Polarizability", "R", m.Polarizability());
				Vector(sb, "HyperPolarizability", "R", m.HyperPolarizability());
			}
			string prop = s.Keyword("prop");
			if (prop != null && prop.Contains("epr"))
			{
				double[] a = new double[n];
				for (int i = 0; i < n; i++)
					a[i] = 0.1 * m.Spins[i] * (z[i] == 1 ? 5.5857 : z[i] == 6 ? 1.4048 : z[i] == 7 ? 0.4038 : z[i] == 8 ? -0.7575 : 1.0);
				Vector(sb, "Isotropic Hyperfine splittings", "R", a);
			}
			Vector(sb, "Dipole Moment", "R", m.Dipole());
			return sb.ToString();
		}

		static string Real(double v)
		{
			return v.ToString("0.00000000E+00;-0.00000000E+00").PadLeft(16);
		}

		static void Scalar(StringBuilder sb, string name, string type, string value)
		{
			sb.Append(name.PadRight(43)).Append(type).Append(value.PadLeft(type == "I" ? 17 : 22)).Append('\n');
		}

		static void Vector(StringBuilder sb, string name, string type, double[] values)
		{
			sb.Append(name.PadRight(43)).Append(type).Append("   N=").Append(values.Length.ToString().PadLeft(12)).Append('\n');
			int perLine = type == "I" ? 6 : 5;
			for (int i = 0; i < values.Length; i++)
				sb.Append(type == "I" ? ((int)values[i]).ToString().PadLeft(12) : Real(values[i])).Append(i % perLine == perLine - 1 || i == values.Length - 1 ? "\n" : "");
		}
	}
}
