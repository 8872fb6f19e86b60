/*
 * End-to-end tests of the GAMESS driver. It runs against the gamess.exe and cmd.exe found in the
 * test's output folder, copied into a temporary folder, with Uninstall registry entries that point
 * at that folder. The StandIn fixture builds the folder and registry once for the class and
 * removes them afterwards. Installed calls the driver's private install lookup directly. Answer
 * must be scheduled before the call that opens a modal dialog, since it polls for that dialog with
 * a timer. RunCommand follows the prepare, compute and results order, and Host collects every
 * message the driver sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using LanveTec.EvneRex.GamessDriver;
using Microsoft.Win32;
using Xunit;

namespace LanveTec.Tests
{
	/// <summary>
	/// The GAMESS driver as the Adapter loads it, and its jobs run on the stand-in GAMESS
	/// (stubs/Gamess) installed in a temporary folder and registered as register-gamess.sh does.
	/// Jobs behind the licence check start after it: the driver's install lookup that follows the
	/// check is called directly.
	/// </summary>
	public class GamessTests : IClassFixture<GamessTests.StandIn>
	{
		/// <summary>
		/// The hydrogens' y values of ±0.7572 are checked back in the written deck.
		/// </summary>
		const string kWater = "<cexml title=\"water\">" +
			"<atom id=\"1\" symbol=\"O\" x=\"0\" y=\"0\" z=\"0.1173\"/>" +
			"<atom id=\"2\" symbol=\"H\" x=\"0\" y=\"0.7572\" z=\"-0.4692\"/>" +
			"<atom id=\"3\" symbol=\"H\" x=\"0\" y=\"-0.7572\" z=\"-0.4692\"/>" +
			"<bond atom1=\"1\" atom2=\"2\" order=\"single\"/><bond atom1=\"1\" atom2=\"3\" order=\"single\"/></cexml>";

		/// <summary> The stand-in GAMESS folder and its Uninstall entries, removed after the tests. </summary>
		public class StandIn : IDisposable
		{
			const string kUninstall = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\";
			/// <summary>
			/// A fixed path, so a folder left by an earlier run is reused; Dispose deletes it.
			/// </summary>
			readonly string dir = Path.Combine(Path.GetTempPath(), "gamess-test");

			public StandIn()
			{
				// Mono keeps its registry in files under this path, so it must be set before the
				// first RegistryKey call. An existing value is left as it is.
				if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
					Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "gamess-test-registry"));
				foreach (string sub in new string[] { "auxdata", "tmp", "scr" })
					Directory.CreateDirectory(Path.Combine(dir, sub));
				string bin = Path.GetDirectoryName(new Uri(typeof(GamessTests).Assembly.CodeBase).LocalPath);
				// Copied under a name carrying the registered version 2022.2; true overwrites a
				// copy left from an earlier run.
				File.Copy(Path.Combine(bin, "gamess.exe"), Path.Combine(dir, "gamess.2022.2.exe"), true);
				File.Copy(Path.Combine(bin, "cmd.exe"), Path.Combine(dir, "cmd.exe"), true);
				// The auxiliary and scratch paths are written with backslashes, while the restart
				// path uses Path.Combine.
				File.WriteAllText(Path.Combine(dir, "parameters.gms"), "GAMESSDIR=" + dir + "\nAUXDATADIR=" + dir + "\\auxdata\nSCRATCHDIR=" +
					dir + "\\tmp\nRESTARTDIR=" + Path.Combine(dir, "scr") + "\n");
				Register("gamess", "GAMESS 64-bit 2022 R2", "2022.2", 2022, 2);
				Register("msmpi", "Microsoft MPI", "10.1.12498.18", 10, 1);
				// The driver starts "cmd.exe" by name: the stand-in is found on the PATH, once executable.
				System.Diagnostics.Process.Start("chmod", "+x \"" + dir + "/cmd.exe\" \"" + dir + "/gamess.2022.2.exe\"").WaitForExit();
				// Prepended, so this folder is searched before the rest of the PATH.
				Environment.SetEnvironmentVariable("PATH", dir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			}

			void Register(string name, string display, string version, int major, int minor)
			{
				// Uses the 64-bit view of HKLM. The version parts are stored as DWORDs, alongside
				// the display strings.
				using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(kUninstall + name))
				{
					key.SetValue("DisplayName", display);
					key.SetValue("InstallLocation", dir);
					key.SetValue("DisplayVersion", version);
					key.SetValue("VersionMajor", major, RegistryValueKind.DWord);
					key.SetValue("VersionMinor", minor, RegistryValueKind.DWord);
				}
			}

			public void Dispose()
			{
				RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
				// With false, a key that is already missing throws no exception.
				hklm.DeleteSubKeyTree(kUninstall + "gamess", false);
				hklm.DeleteSubKeyTree(kUninstall + "msmpi", false);
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// Asking for the fixture makes xUnit build StandIn once before the first test and dispose
		/// it after the last.
		/// </summary>
		public GamessTests(StandIn gamess)
		{
		}

		/// <summary> A driver past the licence check: it has looked GAMESS and MPI up. </summary>
		static Driver Installed()
		{
			Driver d = new Driver();
			// Invoked by reflection on the non-public instance method, without the licence check
			// that normally comes first.
			typeof(Driver).GetMethod("FindGamessAndMPI", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(d, null);
			return d;
		}

		/// <summary> Answers the next modal dialog of type T (named typeName, if given) once it shows. </summary>
		static void Answer<T>(Action<T> answer, string typeName = null) where T : Form
		{
			// A WinForms timer ticks on the UI thread's message loop, which the modal dialog keeps
			// running. Every 50 ms it scans the open forms until a visible one of the right type,
			// and name if given, appears.
			Timer t = new Timer { Interval = 50 };
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f is T && f.Visible && (typeName == null || f.GetType().Name == typeName))
					{
						// Stopped and disposed before the answer runs, so each call answers only
						// one dialog.
						t.Stop();
						t.Dispose();
						answer((T)f);
						return;
					}
			};
			t.Start();
		}

		/// <summary>
		/// Reads a non-public instance field of the object's runtime type, such as a form's
		/// designer control.
		/// </summary>
		static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		/// <summary> Runs a command the way DoCommand does, its dialog answered with its defaults. </summary>
		static List<string> RunCommand(Driver d, string cmd, string structure, out bool ran, string check = null)
		{
			Host host = new Host();
			// Queued before OnComputePrepare, which shows the Gamess dialog modally. The named
			// property is checked, if one is given, and Run is clicked.
			Answer<Gamess>(g =>
			{
				CheckedListBox list = (CheckedListBox)Field(g, "chklstProperties");
				if (check != null)
					list.SetItemChecked(list.Items.IndexOf(check), true);
				((Button)Field(g, "btnRun")).PerformClick();
			});
			IDriver id = d;
			// OnCompute runs only when the preparation succeeded.
			ran = id.OnComputePrepare(cmd, new Agent(structure), new Messager(null, host)) && id.OnCompute();
			CEXML results;
			// Called even when the job failed. The results XML goes last, so tests read it as
			// sent[sent.Count - 1].
			id.OnComputeResults(out results);
			host.Messages.Add(results.Xml());
			return host.Messages;
		}

		[Fact]
		public void AdapterLoadsTheDriverWhichOffersInstallWithoutALicence()
		{
			Adapter adapter = new Adapter();
			adapter.SetAppProxy(new Host());
			adapter.LoadDriver(typeof(Driver).Assembly.Location);
			IDriverAgent driver = adapter.WhichDriver("GAMESS Interface");

			// Without a licence the only command is the install one, while all 30 properties are
			// still listed.
			Assert.Equal("<cexml version=\"1.0\"><command name=\"Install GAMESS\"/></cexml>", driver.Commands());
			Assert.Equal(30, driver.Properties().Count);
			Assert.NotNull(driver.Properties().Which("CUBEGEN-GAMESS"));
			string shown = null;
			// The captured text is the dialog's title, ": ", and its first control's text.
			Answer<GamessInstall>(f => { shown = f.Text + ": " + f.Controls[0].Text; f.Close(); });
			Assert.False(driver.DoCommand("Install GAMESS"));
			Assert.StartsWith("Install GAMESS: GAMESS: not found", shown);
		}

		[Fact]
		public void MinimizationWritesTheDeckAndSendsTheOptimizedModel()
		{
			Driver d = Installed();
			Assert.Contains("<command name=\"Minimization\"/><command name=\"Opt. to Transition State\"/>", d.Commands());
			Assert.Contains("<command name=\"Parsing output file ...\"/><command name=\"Install GAMESS\"/>", d.Commands());
			d.workSubFolder = null;
			bool ran;
			List<string> sent = RunCommand(d, TDriver.kMinimization, kWater, out ran);

			Assert.True(ran);
			string deck = File.ReadAllText(d.InputFile());
			Assert.StartsWith("! Minimization RHF/3-21G\n $CONTRL \n", deck);
			Assert.Contains("\nRUNTYP=OPTIMIZE\nSCFTYP=RHF\n", deck);
			Assert.Contains(" $BASIS \nGBASIS=N21\nNGAUSS=3\n", deck);
			Assert.Contains(" $DATA\nwater\nC1\nO           8.0", deck);
			Assert.EndsWith("\n $END", deck);
			// Finds the first line starting with "H " and takes the line after it, the third atom.
			// Its fourth token, after the symbol, nuclear charge and x, is y, -0.7572.
			string[] h = deck.Split('\n')[Array.FindIndex(deck.Split('\n'), l => l.StartsWith("H ")) + 1].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			Assert.Equal(-0.7572, double.Parse(h[3]), 1);
			string last = sent[sent.Count - 1];
			Assert.Contains("<atom id=\"3\" symbol=\"H\"", last);
			Assert.Contains("Finish @ energy = -", last);
		}

		[Theory]
		[InlineData("Opt. to Transition State", "RUNTYP=SADPOINT", "Finish @ energy")]
		[InlineData("Frequency", "RUNTYP=HESSIAN", "name=\"GAMESS Interface: Frequencies\"")]
		[InlineData("Predict IR&Raman", "RUNTYP=RAMAN", "GAMESS Interface: Raman Spectrum")]
		[InlineData("Predict UV Vis", "CITYP=CIS", "UV/Visible Spectrum Species")]
		[InlineData("Predict NMR", "RUNTYP=NMR", "GAMESS Interface: 1H NMR Spectrum")]
		public void DialogJobsRunGamessAndReadTheirResults(string cmd, string keyword, string result)
		{
			Driver d = Installed();
			bool ran;
			List<string> sent = RunCommand(d, cmd, kWater, out ran);

			// On failure every message is shown.
			Assert.True(ran, string.Join("\n", sent));
			Assert.Contains(keyword, File.ReadAllText(d.InputFile()));
			Assert.Contains(result, sent[sent.Count - 1]);
		}

		[Theory]
		[InlineData("Total Energy", "-")]
		[InlineData("Dipole", "")]
		[InlineData("Harmonic Zero Point Energy", "")]
		[InlineData("Enthalpy", "")]
		[InlineData("Mulliken Charges", "<atom id=\"1\"")]
		[InlineData("Electrostatic Potential", "<atom id=\"3\"")]
		[InlineData("Electron Density", "<atom id=\"2\"")]
		[InlineData("Polarizibility", "DIPOLE BASED POLARIZABILITY")]
		[InlineData("IR Spectrum", ":False,1,")]
		[InlineData("Raman Spectrum", "<spectrum")]
		[InlineData("13C NMR Spectrum", null)]
		[InlineData("MEPSurface", "<cubesurface kind=\"GAMESS Interface: MEPSurface\"")]
		public void EachPropertyFamilyRunsGamessAndReturnsItsValue(string name, string expected)
		{
			Driver d = Installed();
			IProperty prop = d.Properties().Which(name);
			// Grid properties get a box from -1 to 1 on each axis at resolution 8.
			if (prop.Parameters.Which("Bounds") != null)
			{
				prop.Parameters.Which("Bounds").Value = "-1,-1,-1~1,1,1";
				prop.Parameters.Which("Resolution").Value = "8";
			}
			object value = prop.ComputeValue(new Agent(kWater));

			// A null expectation needs a null value. A double must be non-zero and begin with the
			// expected text, where "-" means negative and "" accepts any value. Any other value is
			// a string that must contain the text.
			if (expected == null)
				Assert.Null(value);
			else if (value is double)
				Assert.True((double)value != 0 && value.ToString().StartsWith(expected), name + " = " + value);
			else
				Assert.Contains(expected, (string)value);
		}

		[Fact]
		public void MolecularSurfacesGiveTheOrbitalsThatCubeGenEvaluates()
		{
			Driver d = Installed();
			bool ran;
			List<string> sent = RunCommand(d, TDriver.kComputeProperties, kWater, out ran, "Molecular Surfaces");
			Assert.True(ran, string.Join("\n", sent));
			// The result names the orbital file written by the job; group 1 holds its path.
			System.Text.RegularExpressions.Match fchk = System.Text.RegularExpressions.Regex.Match(sent[sent.Count - 1],
				"<gamess_fchk kind=\"orbitalsuface\" filename=\"([^\"]+)\"");
			Assert.True(fchk.Success, sent[sent.Count - 1]);
			Assert.Contains("Alpha MO coefficients", File.ReadAllText(fchk.Groups[1].Value));

			IProperty cube = d.Properties().Which("CUBEGEN-GAMESS");
			cube.Parameters.Which("checkpoint").Value = fchk.Groups[1].Value;
			cube.Parameters.Which("kind").Value = "MO=5";
			cube.Parameters.Which("flag").Value = "4";
			cube.Parameters.Which("Bounds").Value = "-2,-2,-2~2,2,2";
			string made = (string)cube.ComputeValue(new Agent(kWater));
			Assert.StartsWith("SUCCEED:", made);
			// Substring(8) removes the "SUCCEED:" prefix, leaving the cube file's path.
			string[] lines = File.ReadAllLines(made.Substring(8));
			// The fourth header line gives 4 points along x with a step of 1.889725989, the number
			// of bohr in one ångström.
			Assert.Equal("4 1.889725989 0 0", lines[3]);
			// Ten header lines plus 64 values, 4 × 4 × 4, one per line.
			Assert.Equal(10 + 64, lines.Length);
			Assert.Contains(lines, l => l.Length > 0 && !l.Contains(" ") && Math.Abs(double.Parse(l)) > 1e-3);
		}

		[Fact]
		public void ParseOutputReadsTheModelAndTheChosenProperties()
		{
			Driver d = Installed();
			// Runs a minimization only to get a real output file, which is then copied to its own
			// temporary path.
			d.Properties().Which("Minimization").ComputeValue(new Agent(kWater));
			string output = Path.GetTempFileName();
			File.Copy(d.OutputFile(), output, true);
			Host host = new Host();
			// Names the copied file, checks Mulliken Charges and sets OK, which closes the modal
			// dialog.
			Answer<ParseOutput>(p =>
			{
				((TextBox)Field(p, "txtFilename")).Text = output;
				CheckedListBox list = (CheckedListBox)Field(p, "chklstProperties");
				list.SetItemChecked(list.Items.IndexOf("Mulliken Charges"), true);
				p.DialogResult = DialogResult.OK;
			});

			// Parsing happens inside the preparation step, which returns false, so the model and
			// the charges block arrive as host messages.
			Assert.False(((IDriver)d).OnComputePrepare(TDriver.kParseOutputFile, new Agent(kWater), new Messager(null, host)));
			string parsed = string.Join("", host.Messages);
			Assert.Contains("<atom id=\"2\" symbol=\"H\"", parsed);
			Assert.Contains("<block name=\"Charges\" description=\"Mulliken Charges\"", parsed);
			File.Delete(output);
		}

		[Fact]
		public void AnInputFileThatGamessEndsAbnormallyIsReportedAsAnError()
		{
			Driver d = Installed();
			string deck = Path.Combine(Path.GetTempPath(), "noatoms.inp");
			File.WriteAllText(deck, "! a deck without atoms\n $CONTRL RUNTYP=ENERGY $END\n $DATA\nnoatoms\nC1\n $END\n");
			Host host = new Host();
			// RunFile is matched by type name, since the test answers it as a plain Form. Its
			// preview box takes the deck path.
			Answer<Form>(f => { ((TextBox)Field(f, "sePreviewname")).Text = deck; f.DialogResult = DialogResult.OK; }, "RunFile");
			IDriver id = d;

			Assert.True(id.OnComputePrepare(TDriver.kRunInputFile, new Agent(kWater), new Messager(null, host)));
			Assert.False(id.OnCompute());
			Assert.Contains("GAMESS TERMINATED -ABNORMALLY-", File.ReadAllText(d.OutputFile()));
			Assert.Contains(host.Messages, m => m.Contains("<error level=\"error\">GAMESS Interface: the job did not succeed"));
			File.Delete(deck);
		}

		class Host : IAppProxy
		{
			public List<string> Messages = new List<string>();
			public string Name { get { return "test"; } }
			public void OnStarted(IDriverAgent driver) { }
			public void OnEnded(IDriverAgent driver) { }
			/// <summary>
			/// Every request for the structure gets the water model.
			/// </summary>
			public string OnSendStructure(IDriverAgent driver) { return kWater; }
			public bool IsBlankModel(IDriverAgent driver) { return false; }
			public void OnReceiveMessage(IDriverAgent driver, string message) { Messages.Add(message); }
		}
	}
}
