/*
 * Each class here declares one molecular property: its run keywords, its display metadata, and how
 * to pull its value out of the calculation's text output (args.OutStream) into the CEXML results.
 * Scalars go in as a molecule property, and per-atom data goes in as a numbered block. Before the
 * run, AddKeywords writes the property's keywords into a group. After the run, the generic
 * Reader(TReaderArgs) passes control to the typed Reader(ReaderArgs). All readers read through the
 * same OutStream and move it forward, so any line a reader skips or consumes is no longer
 * available to later reads of that stream. MolecularSurface also reads a binary stream
 * (args.GptStream) made of framed records.
 */
using System;
using System.IO;

using TReaderArgs = LanveTec.EvneRex.DriverShared.TReaderArgs;
using TextParser = LanveTec.EvneRex.DriverShared.TextParser;

namespace LanveTec.EvneRex.MopacDriver
{
	internal abstract class MopacProperty : MpcProperty
	{
		public const string kEV = "eV";
		public const string kDescriptionOfVibrations = "DESCRIPTION OF VIBRATIONS";
		public const string kVibration = "VIBRATION";
		public const string kFrequency = "FREQUENCY";
		public const string kTransitionDipole = "TRANSITION DIPOLE";
		public const string kTravelAng = "TRAVEL (Ang.)";
		public const string kReducedMass = "REDUCED MASS";
		public const string kEffectiveMass = "EFFECTIVE MASS";

		public MopacProperty(Driver _driver) : base(_driver)
		{
		}
		/// <summary>
		/// Typed reader each subclass implements; it returns whether its section was found in the
		/// output.
		/// </summary>
		public abstract bool Reader(ReaderArgs args, COEA.CEXML results);

		public override void AddKeywords(DriverShared.KeywordGroup kg)
		{
			// The driver passed to the constructor must be this namespace's Driver, or these casts
			// throw.
			bool bUse1SCF = ((Driver)driver).Use1SCF();
			bool bExtraKeywords = ((Driver)driver).UseExtraKeywords();

			base.AddKeywords(kg);
			if (bUse1SCF)
				kg.Create("1SCF");
			// MMOK and GEO-OK are added as a pair, only when the driver asks for extra keywords.
			if (bExtraKeywords) {
				kg.Create("MMOK");
				kg.Create("GEO-OK");
			}
		}
		#region TProperty Members

		public override bool Reader(TReaderArgs args, COEA.CEXML results)
		{
			// Other TReaderArgs types are rejected with false rather than an exception, so the
			// caller sees "not read".
			ReaderArgs iargs = args as ReaderArgs;
			if (iargs == null)
				return false;
			return Reader(iargs, results);
		}

		/// <summary>
		/// Reads the labelled value once with flag true and then once more with flag false. The
		/// second result wins when present: if the first gives "-12.5" and the second "-13.1",
		/// "-13.1" is stored. Success depends only on the first read, and when it is null the
		/// second is never tried.
		/// </summary>
		protected bool ReaderPreferring2ndOccurrence(ReaderArgs args, COEA.CEXML results, string keyword, string unit)
		{
			string s = TextParser.ReadEqualValue(args.OutStream, keyword, true);
			if (s != null) {
				string s2 = TextParser.ReadEqualValue(args.OutStream, keyword, false);
				if (s2 != null)
					results.AddMolProperty(TagName, s2, unit);
				else
					results.AddMolProperty(TagName, s, unit);
			}
			return (s != null);
		}
		#endregion
	}

	#region ezPropClasses

	internal class HeatOfFormation : MopacProperty, COEA.IProperty
	{
		public HeatOfFormation(Driver driver) : base(driver) { }

		public override string Name
		{
			get { return "Heat of Formation"; }
		}
		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.Scalar; }
		}
		public override string Unit
		{
			get { return "Kcal/Mol"; }
		}
		public string HelpString
		{
			get { return "Heat of formation of a molecule."; }
		}
		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{
			// The value text goes in unparsed. When the label is not found, nothing is added and
			// false is returned.
			string s = TextParser.ReadEqualValue(args.OutStream, "FINAL HEAT OF FORMATION", true);
			if (s != null)
				results.AddMolProperty(TagName, s, Unit);
			return (s != null);
		}
		#region IProperty Members

		/// <summary>
		/// Each class exposes the base parameter set through an explicit IProperty implementation,
		/// so the interface and TProperty see the same parameters.
		/// </summary>
		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}

	internal class CosmoArea : MopacProperty, COEA.IProperty
	{
		public const string kCOSMO = "COSMO";
		public CosmoArea(Driver driver) : base(driver) { }

		public override string Name
		{
			get { return "COSMO Area"; }
		}
		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.Scalar; }
		}
		public override string Unit
		{
			get { return "A^2"; }
		}
		public string HelpString
		{
			get { return "COSMO Area of a molecule."; }
		}
		public override void AddKeywords(DriverShared.KeywordGroup kg)
		{
			base.AddKeywords(kg);
			// COSMO is added after the shared method/UHF/1SCF keywords; CosmoVolume below does the
			// same with the literal.
			kg.Create(kCOSMO);
		}
		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{
			string s = TextParser.ReadEqualValue(args.OutStream, "COSMO AREA", true);
			if (s != null)
				results.AddMolProperty(TagName, s, Unit);
			return (s != null);
		}

		#region IProperty Members

		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}

		#endregion
	}

	internal class CosmoVolume : MopacProperty, COEA.IProperty
	{
		public CosmoVolume(Driver driver) : base(driver) { }

		public override string Name
		{
			get { return "COSMO Volume"; }
		}
		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.Scalar; }
		}
		public override string Unit
		{
			get { return "A^3"; }
		}
		public string HelpString
		{
			get { return "COSMO Volume of a molecule."; }
		}
		public override void AddKeywords(DriverShared.KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("COSMO");
		}
		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{
			string s = TextParser.ReadEqualValue(args.OutStream, "COSMO VOLUME", true);
			if (s != null)
				results.AddMolProperty(TagName, s, Unit);
			return (s != null);
		}

		#region IProperty Members

		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}

		#endregion
	}

	internal class TotalEnergy : MopacProperty, COEA.IProperty
	{
		public TotalEnergy(Driver driver) : base(driver) { }
		public override string Name
		{
			get { return "Total Energy"; }
		}
		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.Scalar; }
		}
		public override string Unit
		{
			get { return kEV; }
		}
		public string HelpString
		{
			get { return "Total energy of a molecule."; }
		}
		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{
			// Uses the second-occurrence rule; see ReaderPreferring2ndOccurrence.
			return ReaderPreferring2ndOccurrence(args, results, "TOTAL ENERGY", Unit); 
		}
		#region IProperty Members

		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}

		#endregion
	}

	internal class ElectronicEnergy : MopacProperty, COEA.IProperty
	{
		public ElectronicEnergy(Driver driver) : base(driver) {}
		public override string Name
		{
			get { return "Electronic Energy"; }
		}
		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.Scalar; }
		}
		public override string Unit
		{
			get { return kEV; }
		}
		public string HelpString
		{
			get { return "Electronic energy of a molecule."; }
		}
		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{
			return ReaderPreferring2ndOccurrence(args, results, "ELECTRONIC ENERGY", Unit);
		}
		#region IProperty Members

		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}

	internal class CCRepulsion : MopacProperty, COEA.IProperty
	{
		public CCRepulsion(Driver driver) : base(driver) {}
		public override string Name
		{
			get { return "Core-Core Repulsion"; }
		}
		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.Scalar; }
		}
		public override string Unit
		{
			get { return kEV; }
		}
		public string HelpString
		{
			get { return "Core-Core repulsion energy of a molecule."; }
		}
		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{
			return ReaderPreferring2ndOccurrence(args, results, "CORE-CORE REPULSION", Unit);
		}
		#region IProperty Members

		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}

	internal class IonizationPotential : MopacProperty, COEA.IProperty
	{
		public IonizationPotential(Driver driver) : base(driver) {}
		public override string Name
		{
			get { return "Ionization Potential"; }
		}
		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.Scalar; }
		}
		public override string Unit
		{
			get { return kEV; }
		}
		public string HelpString
		{
			get { return "Ionization potential energy of a molecule."; }
		}
		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{
			// Unlike the other scalar readers, this uses the two-argument ReadEqualValue overload.
			string s = TextParser.ReadEqualValue(args.OutStream, "IONIZATION POTENTIAL");
			if (s != null)
				results.AddMolProperty(TagName, s, Unit);
			return (s != null);
		}
		#region IProperty Members

		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}

	internal class MolWeight : MopacProperty, COEA.IProperty
	{
		public MolWeight(Driver driver) : base(driver) {}
		public override string Name
		{
			get { return "Molecular Weight"; }
		}
		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.Scalar; }
		}
		public string HelpString
		{
			get { return "Molecular weight energy of a molecule."; }
		}
		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{
			string s = TextParser.ReadEqualValue(args.OutStream, "MOLECULAR WEIGHT", true);
			if (s != null)
				results.AddMolProperty(TagName, s, "");
			return (s != null);
		}
		#region IProperty Members

		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}

	internal class Dipole : MopacProperty, COEA.IProperty
	{
		public Dipole(Driver driver) : base(driver) {}
		public override string Name
		{
			get { return "Dipole"; }
		}
		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.Scalar; }
		}
		public override string Unit
		{
			get { return "Debye"; }
		}
		public string HelpString
		{
			get { return "Dipole of a molecule."; }
		}
		/// <summary>
		/// The stored text has the form "(x, y, z) total", so the value is the token after the last
		/// space: "(0.1, 0.2, 0.3) 0.374" gives 0.374. Missing text or no space gives 0.0, and an
		/// unparsable token gives null.
		/// </summary>
		public override object ComputeValue(COEA.IAppAgent appAgent)
		{
			double value = 0;
			string s = base.GetInnerText(appAgent);
			if (s == null)
				return 0.0;
			int p = s.LastIndexOf(' ');
			if (p < 0)
				return 0.0;
			s = s.Substring(p + 1);
			try {
				value = Convert.ToDouble(s);
			} catch {
				return null;
			}
			return value;
		}
		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{			
			string s = "", s2 = "";
			// The header line must be found first; only then is the SUM line searched, from where
			// the header search stopped.
			bool bFound = 
				TextParser.SearchLine(args.OutStream, "DIPOLE           X         Y         Z", ref s, true) && 
				TextParser.SearchLine(args.OutStream, "SUM", ref s2);
			if (bFound) {
				s2 = s2.Trim();
				double[] values;
				// The SUM line must give exactly four numbers (X, Y, Z and the total). With any
				// other count nothing is stored, but the method still returns true because both
				// lines were found.
				if (TextParser.ParseDoubles(s2, out values) == 4) {
					// Builds the form ComputeValue expects, e.g. "(1.2, 0, -0.5) 1.3".
					s2 = "(" + values[0].ToString() + ", " + values[1].ToString() + ", " + values[2].ToString() + ") " + values[3].ToString();
					results.AddMolProperty(TagName, s2, Unit);
				}
			}
			return bFound;
		}
		#region IProperty Members

		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}

	internal class Charges : MopacProperty, COEA.IProperty
	{
		public Charges(Driver driver) : base(driver)
		{
			// Adds a charge-type choice on top of the base Method/UHF parameters. Its value is
			// written verbatim as a run keyword.
			this.parameters.Add(new DriverShared.Parameter("Type", "MULLIK", "What charge will be got?").SetChoices(new string[]{"MULLIK", "QPMEP"}));
		}

		public override string Name
		{
			get { return "Charges"; }
		}

		protected override string TagName
		{
			get { return "Charges"; }
		}

		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.XYGraph; }
		}

		public string HelpString
		{
			get { return "Atomic partial charge of a molecule."; }
		}

		public override void AddKeywords(DriverShared.KeywordGroup kg)
		{
			base.AddKeywords(kg);
			COEA.IParameter p = parameters.Which("Type");
			// Falls back to MULLIK when the parameter is absent.
			kg.Create((p == null)?"MULLIK":p.Value.ToString());
		}

		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{
			// Tries the Mulliken section first. Only if that reports failure is the second header
			// searched, from the stream's current position.
			return SearchCharges(args.OutStream, "MULLIKEN POPULATIONS AND CHARGES", "Mulliken Charges", results) 
				|| SearchCharges(args.OutStream, "(CONNOLLY SURFACES)", "Wang-Ford Charges", results);
		}

		/// <summary>
		/// Finds the keyword line, skips two header lines, and then reads one row per atom until a
		/// blank line or end of stream. Each row's last word is its charge, numbered 1, 2, 3… in
		/// read order.
		/// </summary>
		public static bool SearchCharges(StreamReader sr, string keyword, string type, COEA.CEXML results)
		{
			string s = "";
			bool result = TextParser.SearchLine(sr, keyword, ref s, true);
			if (!result)
				return false;
			// The block is added as soon as the header is found, so a section with no parsable
			// rows still leaves an empty block behind.
			COEA.CEXML.IBlock block = results.AddBlock("Charges", type);
			sr.ReadLine();
			sr.ReadLine();
			int i = 0;
			while (sr.Peek() != -1) {
				s = sr.ReadLine();
				if (s == null || s.Length == 0)
					break;
				s = s.TrimEnd(new char[]{' '});
				// Trailing spaces were trimmed just above, so the last word is the charge and not
				// an empty token.
				string t = TextParser.GetLastWord(s, ' ');
				try {
					double value = Convert.ToDouble(t);
					++i;
					block.AddProperty(i, value.ToString());
				} catch {
					// The first non-numeric row ends the table. It counts as success only if at
					// least one charge was stored.
					if (i > 0)
						return true;
					else
						return false;
				}
			}
			return result;
		}
		#region IProperty Members

		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion

	}

	internal class MolecularSurface : MopacProperty, COEA.IProperty
	{
		public MolecularSurface(Driver driver) : base(driver) {}

		public override string Name
		{
			get { return "Molecular Surface"; }
		}
		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.ColorArrays; }
		}
		public string HelpString
		{
			get { return "The orbital surface of a molecule."; }
		}
		/// <summary>
		/// Combines the binary stream (geometry, basis data, eigenvectors, overlaps) with
		/// eigenvalues from the text output and hands them all to AddSurface. Without a GptStream,
		/// or if its records don't parse, nothing is added.
		/// </summary>
		public static bool ReadSurface(ReaderArgs args, COEA.CEXML results)
		{
			if (args.GptStream == null)
				return false;
			int numat, norbs_loc, nelecs;
			int[] nat;
			double[,] zetas;
			double[] overlaps, eigenVectors;
			if (!ReadSurfaceFromGptFile(args.GptStream, out numat, out norbs_loc, out nelecs, out nat, out zetas, out overlaps, out eigenVectors))
				return false;
			int alphaElectrons, betaElectrons;
			double[] alphaEigens, alpaEigenVectors, betaEigens, betaEigenVectors;
			// A failed text read is not fatal; all eigen data is reset to zero or null and the
			// surface is still built.
			if (!ReadSurfaceFromOutFile(args.OutStream, out alphaElectrons, out alphaEigens, out alpaEigenVectors, out betaElectrons, out betaEigens, out betaEigenVectors)) {
				alphaElectrons = 0;
				betaElectrons = 0;
				alphaEigens = null;
				alpaEigenVectors = null;
				betaEigens = null;
				betaEigenVectors = null;
			}
			// for green grids, alpha eigen values need to be got for MOS construction.
			if (alphaEigens == null)
				ReadEigens(args.OutStream, out alphaEigens);
			// The eigenvector array passed here is the one from the binary stream.
			results.AddSurface(numat, norbs_loc, nelecs, ref nat, ref zetas, ref overlaps, 
				alphaElectrons, ref alphaEigens, ref eigenVectors, betaElectrons, ref betaEigens, ref betaEigenVectors);
			return true;
		}

		public override void AddKeywords(DriverShared.KeywordGroup kg)
		{
			base.AddKeywords(kg);
			// GRAPH and ALLVEC are requested in addition to the shared keywords.
			kg.Create("GRAPH");
			kg.Create("ALLVEC");
		}
		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{
			return ReadSurface(args, results);
		}
		/// <summary>
		/// Collects every number on the lines after an EIGENVALUES header into one array, in order.
		/// The array stays null if the header is missing or no numbers follow.
		/// </summary>
		private static void ReadEigens(System.IO.StreamReader sr, out double[] eigens)
		{
			eigens = null;
			string s = string.Empty;
			if (TextParser.SearchLine(sr, "EIGENVALUES", ref s, true)) {
				// The line right after the header is discarded before parsing begins.
				s = sr.ReadLine();
				System.Collections.Generic.List<double> values = new System.Collections.Generic.List<double>();
				while (s != null) {
					s = sr.ReadLine();
					if (s != null)
						s = s.Trim();
					double[] rg;
					int n = TextParser.ParseDoubles(s, out rg);
					// The first line that yields no numbers, such as a blank line, ends the list.
					if (n <= 0)
						break;
					values.AddRange(rg);
				}
				if (values.Count > 0) {
					eigens = new double[values.Count];
					values.CopyTo(eigens);
				}
			}
		}
		/// <summary>
		/// Only the alpha set is read; the beta outputs always stay 0/null.
		/// </summary>
		private static bool ReadSurfaceFromOutFile(System.IO.StreamReader sr, out int alphaElectrons, 
			out double[] alphaEigens, out double[] alpaEigenVectors,
			out int betaElectrons, out double[] betaEigens, out double[] betaEigenVectors)
		{
			alphaElectrons = 0;
			betaElectrons = 0;
			alpaEigenVectors = null;
			alphaEigens = null;
			betaEigenVectors = null;
			betaEigens = null;
			string s = string.Empty;
			// The leading spaces are part of the search text, so only a line containing them
			// matches.
			if (!TextParser.SearchLine(sr, "                EIGENVECTORS  ", ref s))
				return false;
			if (!ReadEigen(sr, out alphaEigens, out alpaEigenVectors))
				return false;
			return true;
		}
		/// <summary>
		/// Reads eigenvalues and eigenvectors printed in column blocks. Each block has five skipped
		/// lines, then a line of n eigenvalues starting at column 12, one more skipped line, and a
		/// matrix of n columns starting at column 12. The matrix size is taken from the first
		/// block, and blocks are read until all columns are filled.
		/// </summary>
		private static bool ReadEigen(System.IO.StreamReader sr, out double[] eigens, out double[] eigenVectors)
		{
			eigenVectors = null;
			eigens = null;
			int numofelements = 0;
			int nTotal = 0;
			double[] eigei;
			int n;
			double[] vectors;
			sr.ReadLine();
			// Runs until the column count set by the first block is reached; a malformed block
			// returns false instead.
			while (numofelements == 0 || numofelements > nTotal) {
				for (int i = 0; i < 5; i++)
					sr.ReadLine();
				string line = sr.ReadLine();
				if (line == null || line.Length < 12)
					return false;
				n = TextParser.ParseDoubles(line.Substring(12), out eigei);
				if (n <= 0 || eigei == null)
					return false;
				sr.ReadLine();
				vectors = TextParser.ReadMatrix(sr, 12, n);
				if (vectors == null)
					return false;
				if (numofelements == 0) {
					// Rows = values / columns. With 10 orbitals printed 8 columns then 2, the
					// first block gives 80 / 8 = 10, so 10 eigenvalues and 100 vector entries are
					// allocated.
					numofelements = vectors.Length / n;
					eigenVectors = new double[numofelements * numofelements];
					eigens = new double[numofelements];
				}
				// A block that would overflow the allocated columns aborts the read.
				if (numofelements < nTotal + n)
					return false;
				eigei.CopyTo(eigens, nTotal);
				for (int i = 0; i < numofelements; ++i) {
					for (int j = 0; j < n; ++j)
						eigenVectors[(j + nTotal) * numofelements + i] = vectors[i * n + j];
				}
				nTotal += n;
			}
			return numofelements > 0;
		}		
		/// <summary>
		/// Reads a binary file of records, each framed by a leading and a trailing int32 that must
		/// match. The records are: atom count, orbital count, electron count and atom centres;
		/// per-atom index pairs; three zeta columns and an atom number per atom; the norbs×norbs
		/// eigenvectors; and the norbs×norbs overlaps. A frame mismatch or any read error gives
		/// false.
		/// </summary>
		private static bool ReadSurfaceFromGptFile(System.IO.BinaryReader br, out int numat, out int norbs_loc, out int nelecs, out int[] nat, out double[,] zetas,
			out double[] overlaps, out double[] eigenVectors)
		{
			numat = 0;
			norbs_loc = 0;
			nelecs = 0;
			nat = null;
			zetas = null;
			overlaps = null;
			eigenVectors = null;
			try {
				// Always starts from the beginning, so a stream already read by an earlier
				// property is read again in full.
				br.BaseStream.Seek(0, SeekOrigin.Begin);
				int t;
				t = br.ReadInt32();
				numat = br.ReadInt32();
				norbs_loc = br.ReadInt32();
				nelecs = br.ReadInt32();
				double[,] centers = new double[numat, 3];
				// Centres are stored coordinate by coordinate: every x first, then every y, then
				// every z.
				for (int i = 0; i < 3; ++i) {
					for (int j = 0; j < numat; ++j)
						centers[j, i] = br.ReadDouble();
				}
				// The trailing marker must equal the leading one, or the stream is taken as
				// misaligned.
				if (t != br.ReadInt32())
					return false;
				t = br.ReadInt32();
				int[] nfirst;
				nfirst = new int[numat];
				int[] nlast;
				nlast = new int[numat];
				for (int i = 0; i < numat; ++i) {
					nlast[i] = br.ReadInt32();
					nfirst[i] = br.ReadInt32();
				}
				if (t != br.ReadInt32())
					return false;
				t = br.ReadInt32();
				zetas = new double[numat, 3];
				nat = new int[numat];
				for (int i = 0; i < numat; ++i) {
					zetas[i, 0] = br.ReadDouble();
				}
				for (int i = 0; i < numat; ++i) {
					zetas[i, 1] = br.ReadDouble();
				}
				for (int i = 0; i < numat; ++i) {
					// The third zeta column, the eigenvectors and the overlaps are rounded to six
					// decimal places; the first two zeta columns are not.
					zetas[i, 2] = System.Math.Round(br.ReadDouble(), 6);
				}
				for (int i = 0; i < numat; ++i) {
					nat[i] = br.ReadInt32();
				}
				if (t != br.ReadInt32())
					return false;
				t = br.ReadInt32();
				// Both square arrays hold norbs_loc² doubles; for 10 orbitals that is 100 each.
				int n = norbs_loc * norbs_loc;
				eigenVectors = new double[n];
				for (int i = 0; i < n; ++i) {
					eigenVectors[i] = System.Math.Round(br.ReadDouble(), 6);
				}
				if (t != br.ReadInt32())
					return false;
				t = br.ReadInt32();
				overlaps = new double[n];
				for (int i = 0; i < n; ++i) {
					overlaps[i] = System.Math.Round(br.ReadDouble(), 6);
				}
				if (t != br.ReadInt32())
					return false;
			} catch {
				// Also covers end of stream and negative counts that make array allocation throw.
				return false;
			}
			return true;
		}
		#region IProperty Members

		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}

	internal class SpinDensity : MopacProperty, COEA.IProperty
	{
		/// <summary>
		/// Sets UHF on and Method to PM3 as the defaults for this property, overriding the base
		/// defaults.
		/// </summary>
		public SpinDensity(Driver driver) : base(driver)
		{
			COEA.IParameter pUHF = parameters.Which("UHF");
			if (pUHF != null)
				pUHF.Value = true;
			COEA.IParameter pMethod = parameters.Which("Method");
			if (pMethod != null)
				pMethod.Value = "PM3";
		}

		public override string Name
		{
			get { return "Spin Density"; }
		}
		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.XYGraph; }
		}
		public string HelpString
		{
			get { return "A report of spin density of a molecule."; }
		}
		public override void AddKeywords(DriverShared.KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("ESR");
			kg.Create("SPIN");
			kg.Create("ALLVEC");
		}		   

		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{
			// Its result is ignored, but it moves OutStream forward, so the spin-density search
			// begins after whatever the surface read consumed.
			MolecularSurface.ReadSurface(args, results);
			string s = "";
			if (!TextParser.SearchLine(args.OutStream, "SPIN DENSITY MATRIX", ref s, true))
				return false;
			// Four header lines after the title are skipped before the rows.
			for (int i = 0; i < 4; i++)
				args.OutStream.ReadLine();
			// The block is created before any rows are read and stays, possibly partial, if
			// parsing later throws.
			COEA.CEXML.IBlock block = results.AddBlock(TagName, Name);

			string strRTF = null;
			double dAtomSpinDensity = 0.0;
			// Atom totals are accumulated starting from atom 1; each total is written when the
			// atom index changes or a blank line ends the table.
			int nAtom = 1;

			int nNumOfTake = 0;
			try {
				while (args.OutStream.Peek() != -1) {
					s = args.OutStream.ReadLine();
					if (s == null || s.Length == 0) {
						// A blank line flushes the atom still being summed.
						block.AddProperty(nAtom, dAtomSpinDensity.ToString());
						break;
					}
					string[] rgs = TextParser.Split(s, ' ');
					// A four-token row starts a run of orbital rows. While a run is going, every
					// row is taken whatever its token count.
					if (nNumOfTake != 0 || rgs.Length == 4) {
						//  2 N  2  2         S      0.11567   0.00000
						//  3 O  3  3         S      0.46728   0.00000
						// in case:
						//55 O 58 58         S     -0.08113   0.00000
						// 8 O  8  8         S      0.05924   0.00000
						string mo = rgs[rgs.Length - 1];
						// Adds one line to the text table: tokens 1 and 2, token 0 in lower case,
						// and the density, with a space in front of it when it is not negative so
						// that signs line up.
						strRTF += "\r\n" + rgs[1] + rgs[2].PadRight(3) + " " + rgs[0].PadRight(3).ToLower() + "    " + ((mo[0] == '-')? mo : " " + mo);
						double value = Convert.ToDouble(mo);
						int nAtomIndex = Convert.ToInt32(rgs[2]);
						// Rows for the same atom add up. If atom 2 has rows 0.1 and 0.2 and then
						// an atom 3 row arrives, 0.3 is written for atom 2 and summing restarts at
						// atom 3's value.
						if (nAtom == nAtomIndex) {
							dAtomSpinDensity += value;
						} else {
							block.AddProperty(nAtom, dAtomSpinDensity.ToString("0.####"));
							dAtomSpinDensity = value;
							nAtom = nAtomIndex;
						}
						++nNumOfTake;
					} else {
						// incase of LI format,
						// . LI   3 0.12409 -0.01224 0.00000 0.00000 0.00000 0.00000 0.00000 0.00000 0.00000 0.82020 0.01364 0.01431
						// . BE   4 0.00
						// .  1.00
						// incase of BE,
						// .  BE   4   0.00  0.00  0.00  0.00  0.00  0.00  1.00  0.00  0.00  0.00  0.00  0.00
						//                                                                                  1.00
						//  .        1            2            3
						//        -1.124275     0.00000      0.00000      0.00000      0.49251      0.00000      0.00000      0.00000      0.00000      0.00000
						//         0.00000      0.00000      0.00000      0.00000      0.00000      0.00000      0.00000      0.00000      0.00000      0.00000
						//         0.00000      0.00000      0.00000      0.00000      0.00000      0.00000
						nNumOfTake = 6;
					}
					// After six rows, or after a row that doesn't start a run, the rest of the
					// block up to a blank line is skipped, then three more lines, and the count
					// restarts.
					if (nNumOfTake >= 6) {
						// to read atom continues lines, incase there are two atoms
						do {
							s = args.OutStream.ReadLine();
						} while (s != null && s.Length > 0);
						// and 3 lines blank
						for (int i = 0; i < 3; i++)
							args.OutStream.ReadLine();
						// incase meets next surface block insertion, or atoms have been taken, start over.
						nNumOfTake = 0;
					}
				}
			} catch {
				// Any parse failure inside the table discards the text table but leaves the
				// numeric block as filled so far.
				return false;
			}
			// The text table is stored only if at least one orbital row was read, with a fixed
			// two-line header in front.
			if (strRTF != null) {
				strRTF = "A. O.        Density\r\n--------    -----------" + strRTF;
				results.AddMolProperty("Atomic Orbital Spin Density", strRTF, null);
			}
			return true;
		}
		#region IProperty Members

		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}

	internal class Hyperfine : MopacProperty, COEA.IProperty
	{
		/// <summary>
		/// Same UHF and PM3 defaults as SpinDensity.
		/// </summary>
		public Hyperfine(Driver driver) : base(driver)
		{
			COEA.IParameter pUHF = parameters.Which("UHF");
			if (pUHF != null)
				pUHF.Value = true;
			COEA.IParameter pMethod = parameters.Which("Method");
			if (pMethod != null)
				pMethod.Value = "PM3";
		}

		public override string Name
		{
			get { return "Hyperfine Coupling Constants"; }
		}
		public override COEA.PropertyClass Class
		{
			get { return COEA.PropertyClass.XYGraph; }
		}
		public string HelpString
		{
			get { return "A report of hyperfine coupling constants of a molecule."; }
		}
		public override void AddKeywords(DriverShared.KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("HYPERFINE");
		}

		/// <summary>
		/// Parses the concatenated table into per-atom values. Spaces are skipped; then a
		/// 12-character field is taken and extended up to the next space. "H 3  0.01234" gives atom
		/// " 3" → 3 and value " 0.01234". In "CL12 -4.5678", the letter at position 1 shifts the
		/// field by one, giving atom 12 and value -4.5678. A bad index or value returns false and
		/// keeps the values already added.
		/// </summary>
		private bool HyperfineCoupling(string hyperfineBuffer, COEA.CEXML results)
		{
			COEA.CEXML.IBlock block = results.AddBlock(TagName, Name);
			int cur = 0, step = 12;
			while (cur < hyperfineBuffer.Length) {
				if (hyperfineBuffer[cur] == ' ') {
					++cur;
					continue;
				}
				// A leftover shorter than one field ends parsing and still counts as success.
				if (hyperfineBuffer.Length - cur < step)
					break;
				string s = hyperfineBuffer.Substring(cur, step);
				cur += step;
				// The field runs on past 12 characters until the next space, so long numbers are
				// kept whole.
				while (cur < hyperfineBuffer.Length && hyperfineBuffer[cur] != ' ') {
					s += hyperfineBuffer[cur].ToString();
					++cur;
				}
				// >> atom index
				int offset = 0;
				// A non-digit at position 1 is read as the second letter of a two-letter symbol
				// and shifts all later offsets by one.
				if (s[1] != ' ' && !Char.IsDigit(s[1]))
					++offset;
				int nAtom;
				if (!int.TryParse(s.Substring(1 + offset, 2), out nAtom))
					return false;
				// << atom index
				// >> value
				double dValue;
				if (!double.TryParse(s.Substring(4 + offset), out dValue))
					return false;
				block.AddProperty(nAtom, dValue.ToString());
				// << value
			}
			return true;
		}
		public override bool Reader(ReaderArgs args, COEA.CEXML results)
		{
			string s = "";
			if (!TextParser.SearchLine(args.OutStream, "HYPERFINE COUPLING COEFFICIENTS", ref s, true))
				return false;
			string hyperfineBuffer = "";
			args.OutStream.ReadLine();
			while (args.OutStream.Peek() != -1) {
				s = args.OutStream.ReadLine();
				if (s == null || s.Length == 0)
					break;
				// Lines are joined with no separator, so fields rely on their own spacing; a field
				// running to the end of one line joins the start of the next.
				hyperfineBuffer += s;
			}
			return HyperfineCoupling(hyperfineBuffer, results);
		}
		#region IProperty Members

		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}
		#endregion
	}
	#endregion
}
