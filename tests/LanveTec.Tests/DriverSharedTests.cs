/*
 * Tests of the shared driver library. They cover keyword decks and route editing, molecules and
 * Z-matrices built from CEXML, element lookup, spectrum simulation, and forward and backward
 * output readers. They also cover process lookup and the dialogs' layouts. FakeDriver, Args and
 * Energy work together as a whole property job. Energy adds the SP keyword, FakeDriver fills its
 * template and writes an output file that starts with an energy line, and Energy's reader parses
 * that file through the Args stream.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using Xunit;

namespace LanveTec.Tests
{
	public class DriverSharedTests
	{
		/// <summary>
		/// The oxygen's charge of -1 and selected flag are read back as the molecule's formal
		/// charge and first atom's selection. The hydrogens give O–H lengths of 0.9572 and an H–O–H
		/// angle of 104.52 degrees.
		/// </summary>
		const string kWater = "<cexml title=\"water\">" +
			"<atom id=\"1\" symbol=\"O\" x=\"0\" y=\"0\" z=\"0\" charge=\"-1\" selected=\"true\"/>" +
			"<atom id=\"2\" symbol=\"H\" x=\"0.9572\" y=\"0\" z=\"0\"/>" +
			"<atom id=\"3\" symbol=\"H\" x=\"-0.2399872\" y=\"0.9266272\" z=\"0\"/>" +
			"<bond atom1=\"1\" atom2=\"2\" order=\"single\"/><bond atom1=\"1\" atom2=\"3\" order=\"single\"/></cexml>";

		[Fact]
		public void KeywordDecksPrintAndEditKeyValues()
		{
			KeywordGroups kgs = new KeywordGroups();
			// Create(prefix, end, separator) makes a group, and Create(key, value) adds a
			// key=value entry to it.
			kgs.Create("#", "\n", " ").Create("Opt", "Tight");
			kgs["#"].Create("SP");
			kgs.Create(" $CONTRL", " $END\n", " ").Create("RUNTYP", "ENERGY");
			// Each entry is preceded by the separator, and one more separator comes before the
			// group's end. That gives "# Opt=Tight SP \n", and two spaces before " $END\n".
			Assert.Equal("# Opt=Tight SP \n $CONTRL RUNTYP=ENERGY  $END\n", kgs.ToString());

			string route = "# opt=tight freq";
			Assert.Equal("tight", KeywordGroups.GetKeyValue(route, "opt"));
			Assert.Equal("", KeywordGroups.GetKeyValue("# freq opt", "opt"));
			Assert.True(KeywordGroups.SetKeyValue(ref route, "opt", "loose"));
			// Replacing the value leaves one more space before the key.
			Assert.Equal("#  opt=loose freq", route);
			Assert.False(KeywordGroups.SetKeyValue(ref route, "nmr", "giao"));
			// The false call above left the route as "#  opt=loose freq", so removing "opt=loose"
			// leaves three spaces before "freq".
			Assert.Equal("#   freq", KeywordGroups.RemoveKeyword(route, "opt"));
			// "opt" inside "optimize" is not a match, so only whole keys are found.
			Assert.Equal(-1, KeywordGroups.FindKey("# optimize", "opt"));
		}

		[Fact]
		public void MoleculeAndZMatrixComeFromTheStructure()
		{
			Molecule mol = new Molecule(new CEXML(kWater));
			Assert.Equal(3, mol.AtomCount);
			Assert.Equal("water", mol.Title);
			// Read from the oxygen's charge attribute, since it is the only charged atom.
			Assert.Equal(-1.0, mol.FormalCharge);
			Assert.True(mol.NthAtom(0).Selected);
			Assert.False(mol.NthAtom(1).Selected);
			Assert.Equal(2, mol.BondCount);

			ZMatrix zm = new ZMatrix(mol);
			Assert.Equal(3, zm.NodeCount);
			// The second atom lies 0.9572 along x from the oxygen at the origin. Assert.Equal with
			// a precision compares the values rounded to that many decimals.
			Assert.Equal(0.9572, zm.NthNode(1).BondLength, 3);
			// The second hydrogen is placed on the oxygen it is bonded to.
			Assert.Equal(0.9572, zm.NthNode(2).BondLength, 3);
			// The dot product of the two O–H vectors is 0.9572 × -0.24 ≈ -0.2297. Divided by
			// 0.9572² this gives a cosine of about -0.2507, which is 104.52 degrees.
			Assert.Equal(104.52, zm.NthNode(2).Angle, 1);

			// Ammonia's last hydrogen: bond to N, angle and dihedral to the two other hydrogens.
			zm = new ZMatrix(new Molecule(new CEXML("<cexml><atom id=\"1\" symbol=\"N\" x=\"0\" y=\"0\" z=\"0.1\"/>" +
				"<atom id=\"2\" symbol=\"H\" x=\"0.94\" y=\"0\" z=\"-0.28\"/><atom id=\"3\" symbol=\"H\" x=\"-0.47\" y=\"0.81\" z=\"-0.28\"/>" +
				"<atom id=\"4\" symbol=\"H\" x=\"-0.47\" y=\"-0.81\" z=\"-0.28\"/><bond atom1=\"1\" atom2=\"2\" order=\"single\"/>" +
				"<bond atom1=\"1\" atom2=\"3\" order=\"single\"/><bond atom1=\"1\" atom2=\"4\" order=\"single\"/></cexml>")));
			ZMatrix.ZNode last = zm.NthNode(3);
			// The fourth atom, hydrogen ID 4, takes its bond from nitrogen 1, its angle from
			// hydrogen 2 and its dihedral from hydrogen 3.
			Assert.Equal(new[] { 1, 2, 3 }, new[] { last.BondAtom.ID, last.AngleAtom.ID, last.DihedralAtom.ID });
			Assert.Equal(113.76, last.Dihedral, 1);
		}

		[Fact]
		public void PeriodTableFindsElementsBySymbolAndNumber()
		{
			Assert.Equal(6, PeriodTable.GetElement("C").AtomicNumber);
			Assert.Equal("Oxygen", PeriodTable.GetElement("O").Name);
			Assert.Equal("Og", PeriodTable.GetElement(118).Symbol);
			// Symbols are case-sensitive, and numbers stop at 118.
			Assert.Null(PeriodTable.GetElement("c"));
			Assert.Null(PeriodTable.GetElement(119));
		}

		[Fact]
		public void SpectrumSimulationKeepsItsSettingsAndNormalizesToTheSurface()
		{
			SpectrumSimulator simulator = new SpectrumSimulator(SpectrumSimulationSpType.kIR);
			// The settings given here are the ones the panel must keep; the function type is
			// checked after the panel is disposed.
			simulator.SetParams(80, SpectrumSimulationFunctionType.kGaussian, SpectrumSimulationEnergyUnits.kWaveNumber, SpectrumSimulationNormalizeTo.kSurface);
			// The panel opens on the stored settings; OK writes them back.
			using (SpectrumSimulationPanel panel = new SpectrumSimulationPanel(simulator))
				panel.OnHide();
			Assert.Equal(SpectrumSimulationFunctionType.kGaussian, simulator.functionType);

			double resolution = 0, start = -1;
			// Two peaks, at 1000 and 1600 wavenumbers, are convolved; resolution and start are
			// passed by reference.
			double[] y = simulator.CreatePlotConv(new SortedDictionary<double, double> { { 1000, 50 }, { 1600, 30 } },
				SpectrumSimulationEnergyUnits.kWaveNumber, ref resolution, ref start, 0, 0);
			// With kSurface the points sum to 1, checked to two decimals.
			Assert.Equal(1, y.Sum(), 2);
		}

		[Fact]
		public void OutputReadersFindFirstLastAndFollowingLines()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, " SCF Done:  E = -1.0\n Step 2\n SCF Done:  E = -2.0\n Dipole moment\n X= 1 Y= 2\n\n Total\n");
			using (FileStream fs = HalfFileStream.OpenSharedFile(file))
			{
				string line = null;
				LineReader lr = new LineReader(fs);
				// The forward reader stops at the first match, the -1.0 line.
				Assert.True(lr.SearchLine("SCF Done", ref line));
				Assert.Equal(" SCF Done:  E = -1.0", line);
				// With true, the next ReadLine gives the line after the match.
				Assert.True(lr.SearchLine("Dipole", ref line, true));
				Assert.Equal(" X= 1 Y= 2", lr.ReadLine());
				// False although " Total" lies two lines on, past the empty line.
				Assert.False(lr.SearchLine("Total", ref line, 1));

				// Built on the same stream after the forward reader has used it, yet it reads from
				// the end, so its first match is the last -2.0 line. ReadLine then goes upward to
				// " Step 2".
				RLineReader rl = new RLineReader(fs);
				Assert.True(rl.SearchLine("SCF Done", ref line));
				Assert.Equal(" SCF Done:  E = -2.0", line);
				Assert.Equal(" Step 2", rl.ReadLine());

				StreamReader sr = TReaderArgs.GetTextStream(fs);
				Assert.True(TextParser.SearchLast(sr, "SCF Done"));
				// After SearchLast the stream sits at the match itself, so the line comes back
				// without its leading space.
				Assert.Equal("SCF Done:  E = -2.0", sr.ReadLine());
				Assert.Equal("-1.0", TextParser.ReadEqualValue(sr, "SCF Done"));
			}
			// Read backwards, a last line longer than half the reader's buffer.
			File.WriteAllText(file, new string('a', 2047) + "\n" + new string('b', 2049));
			using (FileStream fs = HalfFileStream.OpenSharedFile(file))
			{
				RLineReader rl = new RLineReader(fs);
				// The 2049-character last line comes back whole, and then the line before it.
				Assert.Equal(new string('b', 2049), rl.ReadLine());
				Assert.Equal(new string('a', 2047), rl.ReadLine());
			}
			File.Delete(file);

			// A buffer's lines: the last one without a newline, an empty first one, an empty one after "\r".
			string buffer = "a\nbc", read = null;
			// The return value is the index just past the newline that was consumed, or -1 when
			// the line ran to the end. From index 2 of "a\nbc" the text "bc" has no newline, so
			// the result is -1.
			Assert.Equal(-1, TextParser.ReadALine(ref buffer, 2, ref read));
			Assert.Equal("bc", read);
			buffer = "\nx";
			Assert.Equal(1, TextParser.ReadALine(ref buffer, 0, ref read));
			Assert.Equal("", read);
			buffer = "a\r\n\nb";
			// Index 2 is the "\n" of "\r\n", so an empty line is read and the result is 3.
			Assert.Equal(3, TextParser.ReadALine(ref buffer, 2, ref read));
			Assert.Equal("", read);

			// Matrix lines with a word after their numbers.
			using (StreamReader sr = new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("1 2 x\n3 4 y\n"))))
				Assert.Equal(new double[] { 1, 2, 3, 4 }, TextParser.ReadMatrix(sr, 0, 2));
		}

		[Fact]
		public void RunningProcessesAreFoundByName()
		{
			// Two processes match the pattern; both are killed in finally, so none outlives the
			// test.
			Process[] sleeps = { Process.Start("sleep", "30"), Process.Start("sleep", "30") };
			try
			{
				// The key is looked up as "SLEEP", in upper case.
				Assert.Contains("SLEEP", TRuntimeMonitor.GetProcesses(new[] { "^sleep$" }).Keys);
			}
			finally
			{
				foreach (Process sleep in sleeps)
					sleep.Kill();
			}
		}

		[Fact]
		public void CommandsListWhatTheDriverAdds()
		{
			// The commands come in AddCommands' order inside the cexml root that the base class
			// writes, and "-" is kept as an entry.
			Assert.Equal("<cexml version=\"1.0\"><command name=\"Minimization\"/><command name=\"-\"/>" +
				"<command name=\"Run input file ...\"/></cexml>", new FakeDriver().Commands());
		}

		[Fact]
		public void PropertyJobWritesInputRunsAndReadsTheValue()
		{
			FakeDriver driver = new FakeDriver();
			// Runs the whole job: it writes the input, calls OnCompute and parses the output with
			// Energy's reader.
			object value = driver.Properties().Which("Energy").ComputeValue(new Agent(kWater));

			Assert.Equal(-1.5, value);
			string output = File.ReadAllText(driver.OutputFile());
			// The output echoes the input deck. Energy's keyword gives "# SP \n", the placeholders
			// become the title and the charge of -1, and each atom gives its symbol and X to two
			// decimals: 0.9572 becomes 0.96 and -0.2399872 becomes -0.24.
			Assert.Contains("# SP \nwater\n-1\nO 0.00\nH 0.96\nH -0.24", output);
			Assert.False(File.Exists(driver.InputFile()));
		}

		[Fact]
		public void DialogsLoadTheirLayouts()
		{
			Assembly asm = typeof(TDriver).Assembly;
			// RunFile, RunKeywords and AboutBox are reached through reflection with non-public
			// binding. CreateInstance(type, true) also accepts a non-public default constructor.
			Form[] forms = {
				(Form)Activator.CreateInstance(asm.GetType("LanveTec.EvneRex.DriverShared.RunFile"), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { "Fake Interface", "*.inp|*.inp", true }, null),
				(Form)Activator.CreateInstance(asm.GetType("LanveTec.EvneRex.DriverShared.RunKeywords"), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { "Fake Interface", "# SP", true }, null),
				(Form)Activator.CreateInstance(asm.GetType("LanveTec.EvneRex.DriverShared.AboutBox"), true),
				new ParseOutput(new FakeDriver().Properties(), "*.out|*.out"),
				new NMRRef(new FakeDriver()) };
			foreach (Form f in forms)
			{
				// Each form must have a title, be wider than 300 pixels and hold more than one
				// control; the form's name is shown if one fails.
				Assert.True(f.Text.Length > 0 && f.ClientSize.Width > 300 && f.Controls.Count > 1, f.Name);
				f.Dispose();
			}
		}

		/// <summary> A driver whose "engine" writes the energy and echoes the input it was given. </summary>
		class FakeDriver : TDriver
		{
			public override string Name { get { return "Fake Interface"; } }
			protected override void AddCommands(CEXML cexml)
			{
				cexml.AddCommand(kMinimization);
				cexml.AddCommand("-");
				cexml.AddCommand(kRunInputFile);
			}
			/// <summary>
			/// The tokens in brackets are left for the base class to fill, which the echoed deck in
			/// PropertyJobWritesInputRunsAndReadsTheValue bears out.
			/// </summary>
			public override string InputTemplate(KeywordGroups kgs, string title)
			{
				return kgs.ToString() + "[No Title]\n[FormalCharge]\n[MolSpecific]";
			}
			protected override string InputZMatrix(ZMatrix zm) { return null; }
			/// <summary>
			/// String concatenation treats the starting null as empty, so a molecule with no atoms
			/// gives null.
			/// </summary>
			protected override string InputCartesian(Molecule mol)
			{
				string s = null;
				for (int i = 0; i < mol.AtomCount; i++)
					s += mol.NthAtom(i).Symbol + " " + mol.NthAtom(i).Coordinate.X.ToString("0.00") + "\n";
				return s;
			}
			protected override TReaderArgs OpenOutputReader(string file) { return new Args(file); }
			protected override void InitProperties() { properties.Add(new Energy(this)); }
			public override bool OnCompute()
			{
				base.OnCompute();
				// The energy line comes first so that ReadEqualValue finds it. The input file is
				// read here, while it still exists, because it is gone once the job ends.
				File.WriteAllText(OutputFile(), " Energy = -1.5\n" + File.ReadAllText(InputFile()));
				return true;
			}
		}

		/// <summary>
		/// Energy's reader casts its arguments to this type, which works because OpenOutputReader
		/// always returns Args. Out is a text reader over the one shared file stream.
		/// </summary>
		class Args : TReaderArgs
		{
			public StreamReader Out;
			public Args(string file)
			{
				streams = new Stream[] { HalfFileStream.OpenSharedFile(file) };
				Out = GetTextStream(streams[0]);
			}
		}

		class Energy : TProperty, IProperty
		{
			public Energy(TDriver driver) : base(driver) { }
			public override string Name { get { return "Energy"; } }
			public string HelpString { get { return "Energy of the structure."; } }
			public override PropertyClass Class { get { return PropertyClass.kReal; } }
			public override bool AddPropKeywords(KeywordGroups kgs)
			{
				// Uses the same prefix, end and separator as the deck test, giving the "# SP \n"
				// line.
				kgs.Create("#", "\n", " ").Create("SP");
				return true;
			}
			public override bool Reader(TReaderArgs args, CEXML results)
			{
				// Reads the text after "=" on the first line containing "Energy", which is -1.5.
				results.AddMolProperty(TagName, TextParser.ReadEqualValue(((Args)args).Out, "Energy"));
				return true;
			}
		}
	}
}
