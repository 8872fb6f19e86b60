using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using Microsoft.Win32;
using Xunit;
using MopacDriver = LanveTec.EvneRex.MopacDriver.Driver;

namespace LanveTec.Tests
{
	/// <summary>
	/// The MOPAC driver (008) with the stand-in MOPAC (stubs/Mopac). The licence stand-in never
	/// activates, so the jobs are run from the steps after the licence check.
	/// </summary>
	public class MopacTests : IDisposable
	{
		/// <summary>
		/// Only the oxygen is selected, which the input deck test relies on when moving the
		/// selected atoms.
		/// </summary>
		const string kWater = "<cexml title=\"water\">" +
			"<atom id=\"1\" symbol=\"O\" x=\"0\" y=\"0\" z=\"0.1173\" selected=\"true\"/>" +
			"<atom id=\"2\" symbol=\"H\" x=\"0\" y=\"0.7572\" z=\"-0.4692\"/>" +
			"<atom id=\"3\" symbol=\"H\" x=\"0\" y=\"-0.7572\" z=\"-0.4692\"/>" +
			"<bond atom1=\"1\" atom2=\"2\" order=\"single\"/><bond atom1=\"1\" atom2=\"3\" order=\"single\"/></cexml>";
		/// <summary>
		/// These are open-shell structures. The hydroxyl's spin density on oxygen is expected to be
		/// 1, and the formyl's hyperfine constants are read.
		/// </summary>
		const string kHydroxyl = "<cexml title=\"hydroxyl\"><atom id=\"1\" symbol=\"O\" x=\"0\" y=\"0\" z=\"0\"/>" +
			"<atom id=\"2\" symbol=\"H\" x=\"0.97\" y=\"0\" z=\"0\"/><bond atom1=\"1\" atom2=\"2\" order=\"single\"/></cexml>";
		const string kFormyl = "<cexml title=\"formyl\"><atom id=\"1\" symbol=\"C\" x=\"0\" y=\"0\" z=\"0\"/>" +
			"<atom id=\"2\" symbol=\"O\" x=\"1.18\" y=\"0\" z=\"0\"/><atom id=\"3\" symbol=\"H\" x=\"-0.62\" y=\"0.93\" z=\"0\"/></cexml>";
		/// <summary>
		/// The failed-run test expects the engine to report CALCULATION FAILED for this structure.
		/// </summary>
		const string kXenonFluoride = "<cexml title=\"xenon fluoride\"><atom id=\"1\" symbol=\"Xe\" x=\"0\" y=\"0\" z=\"0\"/>" +
			"<atom id=\"2\" symbol=\"F\" x=\"1.98\" y=\"0\" z=\"0\"/></cexml>";

		/// <summary>
		/// xUnit makes a new instance per test, so each test gets its own folder, which Dispose
		/// removes.
		/// </summary>
		readonly string work = Path.Combine(Path.GetTempPath(), "mopac-test-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// The variable is changed for the whole test process and is not put back.
		/// </summary>
		public MopacTests()
		{
			// where the driver looks for MOPAC<year>.exe: <ProgramW6432>\MOPAC\ (the stand-in's build output)
			Environment.SetEnvironmentVariable("ProgramW6432", Path.Combine(Root(), "stubs", "Mopac", "bin", "ProgramFiles"));
		}

		public void Dispose()
		{
			if (Directory.Exists(work))
				Directory.Delete(work, true);
		}

		/// <summary>
		/// CallerFilePath is the path of this source file at build time, so two folders up from
		/// tests/LanveTec.Tests is the repository root. This holds only while the sources stay at
		/// that path.
		/// </summary>
		internal static string Root([CallerFilePath] string source = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
		}

		[Fact]
		public void LoadsAndListsTheCommandsOfAnUnlicensedDriver()
		{
			// This is the driver's own registry path, so the setting lands where the driver reads
			// it.
			string path = new RegControl("Mopac Interface").GetRegPath();
			object saved = Registry.CurrentUser.CreateSubKey(path).GetValue("AlwaysShowMenus");
			try
			{
				// With the setting off, an unlicensed driver lists only the purchase command.
				Registry.CurrentUser.CreateSubKey(path).SetValue("AlwaysShowMenus", "False");
				Adapter adapter = new Adapter();
				adapter.SetAppProxy(new Proxy());
				Assert.True(adapter.LoadDriver(typeof(MopacDriver).Assembly.Location));
				IDriverAgent mopac = adapter.WhichDriver("Mopac Interface");
				Assert.Equal("<cexml version=\"1.0\"><command name=\"Buy Online or Learn More\"/></cexml>", mopac.Commands());
				Assert.Equal(19, mopac.Properties().Count);
				Assert.False(mopac.CanCompute);

				// the user's setting keeps the input and output commands
				Registry.CurrentUser.CreateSubKey(path).SetValue("AlwaysShowMenus", "True");
				Assert.Equal("<cexml version=\"1.0\"><command name=\"Creating input file ...\"/><command name=\"Parsing output file ...\"/>" +
					"<command name=\"-\"/><command name=\"Buy Online or Learn More\"/></cexml>", new MopacDriver().Commands());
			}
			finally
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
				{
					// SetValue rejects null, so a value that did not exist before is deleted.
					if (saved == null)
						key.DeleteValue("AlwaysShowMenus");
					else
						key.SetValue("AlwaysShowMenus", saved);
				}
			}
		}

		[Fact]
		public void InputDeckHoldsTheDialogsKeywordsAndTheAtomsToMove()
		{
			Mopac driver = new Mopac(work);
			LanveTec.EvneRex.MopacDriver.Mopac dialog = new LanveTec.EvneRex.MopacDriver.Mopac(driver);
			dialog.SetJobType(TDriver.kCreateInputFile);
			dialog.MoveWhich = MoveAtoms.kSelected;
			// The choice is set on the driver as well before the deck is written.
			driver.Move(dialog.MoveWhich);
			string[] deck = driver.Write(dialog.Keywords, kWater).Split('\n');
			dialog.Dispose();

			// Words sorts the keywords, so their order and spacing do not matter.
			Assert.Equal(new string[] { "EF", "GNORM=0.1", "PM7" }, Words(deck[0]));
			Assert.Equal("water", deck[1]);
			Assert.Equal("", deck[2]);
			// Each coordinate is followed by its flag: 1 for the selected oxygen, 0 for the
			// unselected hydrogens.
			Assert.Equal("O           0.0000 1         0.0000 1         0.1173 1", deck[3]);
			Assert.Equal("H           0.0000 0         0.7572 0        -0.4692 0", deck[4]);
		}

		[Fact]
		public void ParsesTheModelAndPropertiesOfAnOutput()
		{
			Mopac driver = new Mopac(work);
			string deck = Path.Combine(work, "parsed.mop");
			File.WriteAllText(deck, "PM7 EF GNORM=0.1 MULLIK\nwater\n\nO 0 1 0 1 0.1173 1\nH 0 1 0.7572 1 -0.4692 1\nH 0 1 -0.7572 1 -0.4692 1\n");
			// The engine runs directly on a hand-written deck. WaitForExit makes sure the .out
			// file is complete before it is parsed.
			Process engine = Process.Start(new ProcessStartInfo(Path.Combine(Root(), "stubs", "Mopac", "bin", "ProgramFiles", "MOPAC", "MOPAC2016.exe"), "\"" + deck + "\"") { UseShellExecute = false });
			engine.WaitForExit();

			string xml = driver.Parse(Path.ChangeExtension(deck, ".out"), "Heat of Formation", "Charges", "Dipole", TDriver.kMinimization).Xml();
			Assert.Contains("name=\"Mopac Interface: Heat of Formation\" unit=\"Kcal/Mol\">-", xml);
			Assert.Contains("<block name=\"Charges\" description=\"Mulliken Charges\"><atom id=\"1\" value=\"-", xml);
			Assert.Contains("name=\"Mopac Interface: Dipole\" unit=\"Debye\">(0, 0, -", xml);
			Assert.Contains("Finished @ RMS Gradient = ", xml);
			// the model as read first, then moved to the optimized coordinates (as Minimization also reads them)
			Assert.StartsWith("<cexml version=\"1.0\"><atom id=\"1\" symbol=\"O\" x=\"0\" y=\"0\" z=\"0.1173\"", xml);
			// Split yields one part more than there are matches. So the result has three oxygen
			// atoms, and the oxygen's input z appears exactly once, meaning the moved copy has new
			// coordinates.
			Assert.Equal(3, xml.Split(new string[] { "symbol=\"O\"" }, StringSplitOptions.None).Length - 1);
			Assert.Equal(2, xml.Split(new string[] { "z=\"0.1173\"" }, StringSplitOptions.None).Length);
		}

		[Fact]
		public void RunInputFileRewritesTheKeywordsOverTheOldInput()
		{
			Mopac driver = new Mopac(work);
			string original = Path.Combine(work, "user.dat");
			File.WriteAllText(original, "PM7 NOXYZ 1SCF\nmine\n\nO 0 1 0 1 0 1\n");
			// An older, longer input (200 characters) must be replaced, not overwritten in place.
			// The result is exactly the user's four lines plus the empty part after the last \n.
			File.WriteAllText(driver.InputFile(), new string('x', 200));

			Assert.True(driver.CopyInput(original, driver.InputFile()));
			string[] deck = File.ReadAllText(driver.InputFile()).Split('\n');
			// NOXYZ does not survive the rewrite and XYZ is among the keywords instead. The other
			// lines are copied unchanged.
			Assert.Equal(new string[] { "1SCF", "PM7", "XYZ" }, Words(deck[0]));
			Assert.Equal(new string[] { "mine", "", "O 0 1 0 1 0 1", "" }, new string[] { deck[1], deck[2], deck[3], deck[4] });
			Assert.Equal(5, deck.Length);
		}

		[Theory]
		[InlineData(kWater, "Heat of Formation", "name=\"Mopac Interface: Heat of Formation\" unit=\"Kcal/Mol\">-")]
		[InlineData(kWater, "COSMO Area", "name=\"Mopac Interface: COSMO Area\" unit=\"A^2\">")]
		[InlineData(kWater, "Dipole", "name=\"Mopac Interface: Dipole\" unit=\"Debye\">(")]
		[InlineData(kWater, "Charges", "<block name=\"Charges\" description=\"Mulliken Charges\"><atom id=\"1\"")]
		[InlineData(kHydroxyl, "Spin Density", "<block name=\"Mopac Interface: Spin Density\" description=\"Spin Density\"><atom id=\"1\" value=\"1\"/>")]
		[InlineData(kWater, "Molecular Surface", "<mopac_surface")]
		[InlineData(kFormyl, "Hyperfine Coupling Constants", "description=\"Hyperfine Coupling Constants\"><atom id=\"1\" value=\"1.")]
		[InlineData(kWater, "Polarizability", "Alpha(X,X) = ")]
		[InlineData(kWater, "Minimization", "Finished @ RMS Gradient = ")]
		[InlineData(kWater, "ESPSurface", "<mopac_gridsurface")]
		[InlineData(kWater, "IR Spectrum", "<spectrum")]
		[InlineData(kWater, "pKa", "name=\"pKa Species\"")]
		public void EachPropertyFamilyRunsTheEngineAndReadsItsResult(string structure, string property, string expected)
		{
			Mopac driver = new Mopac(work);
			// Compute still runs although the driver cannot compute, since it starts after the
			// licence check.
			Assert.False(driver.CanCompute);

			CEXML results = driver.Compute(property, structure, null);

			Assert.NotNull(results);
			// The XML is passed as the failure message, so a mismatch shows what was returned.
			Assert.True(results.Xml().Contains(expected), results.Xml());
		}

		[Fact]
		public void TransitionStateJobRunsFromItsDialog()
		{
			Mopac driver = new Mopac(work);
			Assert.False(driver.CanCompute);
			Proxy proxy = new Proxy();
			// A Forms timer ticks on this thread's message loop, which the dialog opened by
			// OnComputePrepare runs. The first tick that finds the dialog stops the timer and
			// clicks its accept button once.
			Timer accept = new Timer { Interval = 100 };
			accept.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f is LanveTec.EvneRex.MopacDriver.Mopac)
					{
						accept.Stop();
						((Button)f.AcceptButton).PerformClick();
						return;
					}
			};
			accept.Start();

			Assert.True(driver.OnComputePrepare(TDriver.kOptimizeToTransitionState, new Agent(kWater), new Messager(null, proxy)));
			accept.Dispose();
			// The deck written from the dialog starts with AUX and asks for TS.
			Assert.StartsWith("AUX ", File.ReadAllText(driver.InputFile()));
			Assert.Contains(" TS", File.ReadAllText(driver.InputFile()));
			Assert.True(driver.OnCompute());
			CEXML results;
			driver.OnComputeResults(out results);
			Assert.Contains("Finished @ RMS Gradient = ", results.Xml());
		}

		[Fact]
		public void FailedCalculationIsReportedAsAnError()
		{
			Mopac driver = new Mopac(work);
			Assert.False(driver.CanCompute);
			Proxy proxy = new Proxy();

			// Xe-F makes the engine fail. The result is null, the output file carries the failure,
			// and the proxy gets the error.
			Assert.Null(driver.Compute("Heat of Formation", kXenonFluoride, new Messager(null, proxy)));
			Assert.Contains("CALCULATION FAILED", File.ReadAllText(driver.OutputFile()));
			Assert.Contains("<error level=\"error\">Mopac Interface: the job did not succeed.", proxy.Messages.ToString());
		}

		[Fact]
		public void CubeIsComputedFromTheOrbitalFile()
		{
			Directory.CreateDirectory(work);
			string orbitals = Path.Combine(work, "h2.fchk"), cube = Path.Combine(work, "h2.cube");
			// Two hydrogen atoms sit 1.4 bohr apart on z, with one s shell each and two orbitals.
			File.WriteAllText(orbitals, "Current cartesian coordinates R N= 6\n 0 0 0 0 0 1.4\nShell types I N= 2\n 0 0\n" +
				"Number of primitives per shell I N= 2\n 1 1\nPrimitive exponents R N= 2\n 1.2 1.2\nContraction coefficients R N= 2\n 1 1\n" +
				"P(S=P) Contraction coefficients R N= 2\n 0 0\nCoordinates of each shell R N= 6\n 0 0 0 0 0 1.4\nAtomic numbers I N= 2\n 1 1\n" +
				"Shell to atom map I N= 2\n 1 2\nAlpha Orbital Energies R N= 2\n -0.6 0.3\nAlpha MO coefficients R N= 4\n 0.6 0.6 0.9 -0.9\n");
			IProperty cubegen = new MopacDriver().Properties().Which("CUBEGEN-MOPAC");
			cubegen.Parameters.Which("checkpoint").Value = orbitals;
			cubegen.Parameters.Which("output").Value = cube;
			cubegen.Parameters.Which("kind").Value = "MO=1";
			cubegen.Parameters.Which("flag").Value = "4";
			// Bounds are the lower and upper corners in angstrom, separated by ~.
			cubegen.Parameters.Which("Bounds").Value = "-1,-1,-1~1,1,1.8";

			Assert.Equal("SUCCEED:" + cube, cubegen.ComputeValue(null));
			// The header is two title lines, the count-and-origin line, three axis lines, two atom
			// lines and the orbital line: 9 in all. One value per line follows.
			string[] lines = File.ReadAllLines(cube);
			// A negative atom count marks an orbital cube. The origin is the lower corner: -1
			// angstrom = -1.889725989 bohr.
			Assert.Equal("-2 -1.889725989 -1.889725989 -1.889725989", lines[2]);
			// 4 x 4 x 6 points from the corner; the orbital is largest at the atoms
			Assert.Equal(9 + 4 * 4 * 6, lines.Length);
			Assert.True(double.Parse(lines[9 + (2 * 4 + 2) * 6 + 2]) > 2 * double.Parse(lines[9]));
		}

		static string[] Words(string s)
		{
			// Ordinal sort, so the expected arrays must be written in ordinal order.
			string[] w = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			Array.Sort(w, StringComparer.Ordinal);
			return w;
		}

		/// <summary> The driver, with the job steps that follow the licence check opened to the tests. </summary>
		class Mopac : MopacDriver
		{
			public Mopac(string folder)
			{
				// The work folder is kept with a trailing separator.
				workFolder = TDriver.PathAppendSlash(folder);
				Directory.CreateDirectory(folder);
			}

			public void Move(MoveAtoms which)
			{
				moveWhich = which;
			}

			public bool CopyInput(string original, string input)
			{
				return RunFileCopyInput(original, input);
			}

			public string Write(string template, string structure)
			{
				MakeInput(template, new Agent(structure), true);
				return File.ReadAllText(InputFile());
			}

			/// <summary> TDriver.ComputeProperty after its CanCompute check: null when the run fails. </summary>
			public CEXML Compute(string property, string structure, Messager m)
			{
				messager = m;
				TProperty prop = properties.Which(property) as TProperty;
				KeywordGroups kgs = new KeywordGroups();
				prop.AddPropKeywords(kgs);
				selectedProperties = new TProperty[] { prop };
				CEXML results = null;
				// OnCompute only runs when the input was written. If either step fails, the result
				// is null, which the failed-run test expects.
				if (MakeInput(InputTemplate(kgs, null), new Agent(structure), true) && OnCompute())
					OnComputeResults(out results);
				return results;
			}

			/// <summary> Parse output file after its dialog: the model, then the chosen properties. </summary>
			public CEXML Parse(string file, params string[] chosen)
			{
				selectedProperties = Array.ConvertAll(chosen, name => properties.Which(name) as TProperty);
				// Makes the parse return the model and, when Minimization is chosen, the optimized
				// coordinates too.
				SetReParseAndloadMinimizedModel(true);
				return ParseOutputResults(file);
			}
		}

		class Proxy : IAppProxy
		{
			/// <summary>
			/// Everything the driver sends, for the failed-run test.
			/// </summary>
			public StringBuilder Messages = new StringBuilder();
			public string Name { get { return "test"; } }
			public void OnStarted(IDriverAgent driver) { }
			public void OnEnded(IDriverAgent driver) { }
			public string OnSendStructure(IDriverAgent driver) { return kWater; }
			public bool IsBlankModel(IDriverAgent driver) { return false; }
			public void OnReceiveMessage(IDriverAgent driver, string message) { Messages.Append(message); }
		}
	}
}
