using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using LanveTec.EvneRex.GaussianDriver;
using Microsoft.Win32;
using Xunit;

namespace LanveTec.Tests
{
	/// <summary>
	/// The Gaussian driver (004) with the Gaussian stand-in (stubs/Gaussian) registered as
	/// Gaussian 16W. Gaussian never counts as installed (the licence stand-in is never activated),
	/// so the jobs are run from the steps that follow the licence check.
	/// </summary>
	public class GaussianTests
	{
		/// <summary>
		/// The tests rely on this order: carbon is atom 1 and oxygen atom 2, and the two start 1.20
		/// apart along z (0.67 - -0.53).
		/// </summary>
		const string kFormaldehyde = "<cexml title=\"formaldehyde\"><atom id=\"1\" symbol=\"C\" x=\"0\" y=\"0\" z=\"-0.53\"/>" +
			"<atom id=\"2\" symbol=\"O\" x=\"0\" y=\"0\" z=\"0.67\"/><atom id=\"3\" symbol=\"H\" x=\"0\" y=\"0.94\" z=\"-1.11\"/>" +
			"<atom id=\"4\" symbol=\"H\" x=\"0\" y=\"-0.94\" z=\"-1.11\"/><bond atom1=\"1\" atom2=\"2\" order=\"double\"/>" +
			"<bond atom1=\"1\" atom2=\"3\" order=\"single\"/><bond atom1=\"1\" atom2=\"4\" order=\"single\"/></cexml>";
		const string kSettingsKey = @"Software\GalleVanInformatics\EvneRex\COEA\Gaussian Interface\22.0";

		/// <summary>
		/// CodeBase rather than Location: under shadow copying Location can name a copy folder,
		/// while the driver DLL and the stubs path below are found from the build output.
		/// </summary>
		static readonly string binFolder = Path.GetDirectoryName(new Uri(typeof(GaussianTests).Assembly.CodeBase).LocalPath);

		/// <summary>
		/// Runs once before any test here. Writing under HKLM needs administrator rights, and if it
		/// throws, every test in the class fails to initialise.
		/// </summary>
		static GaussianTests()
		{
			// The stand-in's build output sits where the test's does, under stubs/Gaussian.
			DirectoryInfo tfm = new DirectoryInfo(binFolder);
			// Five parents up from tests/LanveTec.Tests/bin/<configuration>/<framework> is the
			// repository root. The same two folder names are reused under stubs/Gaussian/bin.
			string standIn = Path.Combine(tfm.Parent.Parent.Parent.Parent.Parent.FullName, "stubs", "Gaussian", "bin", tfm.Parent.Name, tfm.Name, "g16w.exe");
			// The default value of this App Paths key holds the full path of the executable
			// registered as G16W.EXE.
			using (RegistryKey app = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\G16W.EXE"))
				app.SetValue("", standIn);
		}

		[Fact]
		public void AdapterLoadsTheDriverWithTheCommandsOfAMissingGaussian()
		{
			RegistryKey settings = Registry.CurrentUser.CreateSubKey(kSettingsKey);
			// Null when the value does not exist. It is kept so the user's setting is put back
			// afterwards.
			object saved = settings.GetValue("AlwaysShowMenus");
			// With this set, the input and output commands are listed although the driver cannot
			// compute.
			settings.SetValue("AlwaysShowMenus", "True");
			try
			{
				Adapter adapter = new Adapter();
				adapter.SetAppProxy(new Proxy());
				Assert.True(adapter.LoadDriver(Path.Combine(binFolder, "LanveTec.EvneRex.GaussianDriver.dll")));
				IDriverAgent driver = adapter.WhichDriver("Gaussian Interface");

				Assert.Equal("<cexml version=\"1.0\"><command name=\"Creating input file ...\"/><command name=\"Parsing output file ...\"/>" +
					"<command name=\"-\"/><command name=\"Buy Online or Learn More\"/></cexml>", driver.Commands());
				Assert.False(driver.CanCompute);
				Assert.Equal(25, driver.Properties().Count);
			}
			finally
			{
				// SetValue rejects null, so a value that did not exist before is deleted instead.
				if (saved == null)
					settings.DeleteValue("AlwaysShowMenus");
				else
					settings.SetValue("AlwaysShowMenus", saved);
				settings.Close();
			}
		}

		[Fact]
		public void JobDialogWritesTheDeckForTheStructure()
		{
			Gated driver = new Gated();
			Gaussian dialog = new Gaussian(driver);
			dialog.SetJobType(TDriver.kMinimization);

			string deck = driver.WriteInput(dialog.Keywords, new Agent(kFormaldehyde));
			dialog.Dispose();

			// %NProcShared comes from driver.maxCPU, so the test does not depend on the machine's
			// processor count. Lines end in \n only, the route line keeps its trailing space, and
			// 0 1 is charge and multiplicity.
			Assert.StartsWith("%Chk=formaldehyde.chk\n%Mem=100MW\n%NProcShared=" + driver.maxCPU + "\n# HF/6-31G Opt Test \n\nformaldehyde\n\n0   1\n", deck);
			Assert.Contains("O  0          0.0000         0.0000         0.6700\n", deck);
			// Multiline lets ^ match at each line start, so this asks for exactly one coordinate
			// line per atom.
			Assert.Equal(4, Regex.Matches(deck, @"^[CHO]  0 ", RegexOptions.Multiline).Count);
		}

		[Fact]
		public void ParsedOutputGivesThePropertiesAndTheModel()
		{
			Gated driver = new Gated();
			CEXML run = driver.Run(new Agent(kFormaldehyde), "SCF Energy");
			Assert.NotNull(run);

			// Reads the output file the run above left behind, so Run has to come first.
			string xml = driver.Parse(driver.OutputFile(), "SCF Energy", "Mulliken Charges", "Dipole").Xml();

			Assert.Matches("<property name=\"Gaussian Interface: SCF Energy\" unit=\"Kcal/Mol\">-[0-9.]+</property>", xml);
			// The structure lies in the x = 0 plane and is symmetric in y, so only the z component
			// may be non-zero.
			Assert.Matches("<property name=\"Gaussian Interface: Dipole\" unit=\"Debye\">\\(0.0000, 0.0000, -?[0-9.]+\\) [0-9.]+</property>", xml);
			Assert.Equal(4, Regex.Matches(xml, "<atom id=\"[1-4]\" value=\"-?[0-9.]+\"").Count);
			// Without Minimization among the chosen properties, the model keeps its input
			// coordinates.
			Assert.Contains("<atom id=\"2\" symbol=\"O\" x=\"0\" y=\"0\" z=\"0.67\"/>", xml);
		}

		/// <summary>
		/// The UV/Visible pattern needs (?s) so .* crosses line breaks. The Mulliken pattern
		/// expects carbon positive and oxygen negative.
		/// </summary>
		[Theory]
		[InlineData("SCF Energy", "<property name=\"Gaussian Interface: SCF Energy\" unit=\"Kcal/Mol\">-[0-9.]+</property>")]
		[InlineData("Mulliken Charges", "<block name=\"Charges\" description=\"Mulliken Charges\"><atom id=\"1\" value=\"0\\.[0-9]+\"/><atom id=\"2\" value=\"-0\\.[0-9]+\"/>")]
		[InlineData("Thermodynamic Energy", "<property name=\"Gaussian Interface: Thermodynamic Energy\" unit=\"Kcal/Mol\">[1-9][0-9.]+</property>")]
		[InlineData("13C NMR Spectrum", "<block name=\"Gaussian Interface: 13C NMR Spectrum\"><atom id=\"1\" value=\"1[0-9]{2}\\.[0-9]+\"/></block><spectrum ")]
		[InlineData("UV/Visible Spectrum", "(?s)<spectrum name=\"UVVis\">.*<property name=\"UV/Visible Spectrum Species\">Oscillator Strength")]
		public void PropertyJobRunsGaussianAndReadsTheResult(string property, string expected)
		{
			CEXML results = new Gated().Run(new Agent(kFormaldehyde), property);

			Assert.NotNull(results);
			Assert.Matches(expected, results.Xml());
		}

		[Fact]
		public void MinimizationMovesTheAtomsToTheirBondLengths()
		{
			string xml = new Gated().Run(new Agent(kFormaldehyde), "Minimization").Xml();

			// Groups 2 to 4 are x, y and z, and atoms come in id order. atoms[0] is carbon and
			// atoms[1] oxygen, so the C=O length is their z difference while both stay on the z
			// axis.
			MatchCollection atoms = Regex.Matches(xml, "<atom id=\"(\\d)\" x=\"([-0-9.E]+)\" y=\"([-0-9.E]+)\" z=\"([-0-9.E]+)\"");
			Assert.Equal(4, atoms.Count);
			Assert.Matches("<message>Finished @ Energy = -[0-9.]+ Kcal/Mol", xml);
			// C=O ends near the sum of the covalent radii the stand-in bonds to (1.42 A), from 1.20.
			double co = double.Parse(atoms[1].Groups[4].Value) - double.Parse(atoms[0].Groups[4].Value);
			Assert.InRange(co, 1.35, 1.45);
		}

		[Fact]
		public void CubeGenWritesTheGridOfTheCheckpoint()
		{
			Gated driver = new Gated();
			// The SCF run leaves the checkpoint that MapFileName(".fchk") names for the job.
			driver.Run(new Agent(kFormaldehyde), "SCF Energy");
			string fchk = driver.MapFileName(".fchk"), cube = Path.Combine(Path.GetTempPath(), "gaussian-test.cube");
			Assert.True(File.Exists(fchk));
			IProperty cubegen = driver.Properties().Which("CUBEGEN");
			cubegen.Parameters.Which("checkpoint").Value = fchk;
			cubegen.Parameters.Which("output").Value = cube;
			cubegen.Parameters.Which("kind").Value = "density=scf";
			cubegen.Parameters.Which("flag").Value = "12";

			// ComputeValue reports success as SUCCEED: followed by the cube path.
			Assert.Equal("SUCCEED:" + cube, cubegen.ComputeValue(null));
			string[] lines = File.ReadAllLines(cube);
			// The atom count opens the third line in a five-wide field.
			Assert.Equal("    4", lines[2].Substring(0, 5));
			// The parts are 2 title lines, the origin line and three axis lines, and 4 atom lines.
			// A 12 x 12 x 12 grid follows, written six values per line: 12 * 12 * 2 = 288 lines,
			// 298 in all.
			Assert.Equal(2 + 4 + 4 + 12 * 12 * 2, lines.Length);
			File.Delete(cube);
		}

		[Fact]
		public void FailedRunIsReportedAsAnError()
		{
			Gated driver = new Gated();
			Proxy proxy = new Proxy();

			// A structure with no atoms makes the job fail. The error reaches the proxy through
			// the Messager.
			CEXML results = driver.Run(new Agent("<cexml title=\"nothing\"></cexml>"), "SCF Energy", new Messager(null, proxy));

			Assert.Null(results);
			Assert.Contains("<error level=\"error\">Gaussian Interface: the job did not succeed.", proxy.Received);
		}

		/// <summary> The driver with the steps that follow its licence check opened to the tests. </summary>
		class Gated : Driver
		{
			public string WriteInput(string template, IAppAgent agent)
			{
				Assert.True(MakeInput(template, agent, true));
				return File.ReadAllText(InputFile());
			}

			/// <summary> What ComputeProperty does once CanCompute has let it through. </summary>
			public CEXML Run(IAppAgent agent, string property, Messager m = null)
			{
				TProperty prop = (TProperty)properties.Which(property);
				KeywordGroups kgs = new KeywordGroups();
				prop.AddPropKeywords(kgs);
				messager = m;
				showOutput = sendBackOutput = false;
				killInputFile = true;
				selectedProperties = new TProperty[] { prop };
				CEXML results = null;
				// OnCompute only runs when the input was written. If either step fails, results
				// stay null, which the failed-run test relies on.
				if (MakeInput(InputTemplate(kgs, null), agent, true) && OnCompute())
					OnComputeResults(out results);
				return results;
			}

			public CEXML Parse(string file, params string[] names)
			{
				List<TProperty> props = new List<TProperty>();
				foreach (string name in names)
					props.Add((TProperty)properties.Which(name));
				// The parse reads the properties set here.
				selectedProperties = props.ToArray();
				return ParseOutputResults(file);
			}
		}

		class Proxy : IAppProxy
		{
			/// <summary>
			/// Collects every message the driver sends, for the failed-run test.
			/// </summary>
			public string Received = "";
			public string Name { get { return "test"; } }
			public void OnStarted(IDriverAgent driver) { }
			public void OnEnded(IDriverAgent driver) { }
			public string OnSendStructure(IDriverAgent driver) { return kFormaldehyde; }
			public bool IsBlankModel(IDriverAgent driver) { return false; }
			public void OnReceiveMessage(IDriverAgent driver, string message) { Received += message; }
		}
	}
}
