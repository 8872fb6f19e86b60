using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace LanveTec.Tests
{
	/// <summary>
	/// The docking window (001) driven the way its buttons and its host drive it. The outside
	/// scripts cannot run here (Mono starts no .bat file), so where a step runs one, the test reads
	/// the .bat it wrote, then lays down the files the script would write and lets the window's
	/// own completion step read them.
	/// </summary>
	public class AutoDockTests : IDisposable
	{
		private readonly string root = Path.Combine(Path.GetTempPath(), "autodock-test-" + Guid.NewGuid().ToString("N"));
		private readonly string wd;
		private readonly string scripts;

		static AutoDockTests()
		{
			// The window closes at start without a Python install in the registry (Mono keeps it in
			// files): register one in a store of the test's own when the registry is not yet in use.
			if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
				Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "autodock-test-registry"));
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Python\\PythonCore\\2.5\\InstallPath"))
			{
				if (key.GetValue(null) == null)
					key.SetValue(null, "C:\\Python25\\");
			}
		}

		public AutoDockTests()
		{
			wd = Path.Combine(root, "wd") + "\\";
			scripts = Path.Combine(root, "MGLTools", "MGLToolsPckgs", "AutoDockTools", "Utilities24");
			Directory.CreateDirectory(wd);
			Directory.CreateDirectory(scripts);
			foreach (string script in new[] { "prepare_ligand4.py", "prepare_receptor4.py", "prepare_gpf4.py", "prepare_dpf4.py" })
				File.WriteAllText(Path.Combine(scripts, script), "");
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		private static string Data(string name, [CallerFilePath] string source = "")
		{
			return Path.Combine(Path.GetDirectoryName(source), "data", "autodock", name);
		}

		private static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
		}

		private static T Field<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
		}

		/// <summary> Lets the window's workers run out and their completion steps post back. </summary>
		private static void Settle(AutoDockUI ui)
		{
			string[] workers = { "backgroundWorker_PrepareLigand", "backgroundWorker_PreparePreReceptor" };
			for (int i = 0; i < 3000 && workers.Any(w => Field<System.ComponentModel.BackgroundWorker>(ui, w).IsBusy); i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Application.DoEvents();
		}

		private AutoDockUI NewWindow()
		{
			AutoDockUI ui = new AutoDockUI();
			ui.WorkingDIR = wd;
			ui.AutoDockTools_PATH = Path.Combine(root, "MGLTools");
			return ui;
		}

		private string Log(AutoDockUI ui)
		{
			return Field<RichTextBox>(ui, "statusTxtBox").Text;
		}

		[Fact]
		public void ReceptorAndLigandStepsWriteTheirScriptsAndReadTheToolsOutput()
		{
			string py = "\"" + scripts.Replace('/', '\\');
			AutoDockUI ui = NewWindow();

			ui.ProcessReceptorPDB(Data("rec.pdb"));
			Settle(ui);
			Assert.True(File.Exists(wd + "rec_adv_DockedReceptor.pdb"));
			string receptorBat = File.ReadAllText(wd + "\\receptorPrePrepration.bat");
			Assert.Contains("python.exe " + py, receptorBat.Replace('/', '\\'));
			Assert.Contains("prepare_receptor4.py\" -r \"" + Data("rec.pdb") + "\" -o \"rec_gen.pdbqt\"", receptorBat);
			Assert.Contains("Generation of rec_gen.pdbqt failed", Log(ui));

			// The template makes the atom names unique: C, C, O, H, H become C1, C2, O, H1, H2.
			ui.AddLigand(Data("lig.mol2"), "lig");
			ui.UpdateLigandListView();
			string[] atoms = File.ReadAllLines(wd + "lig.mol2").SkipWhile(l => l != "@<TRIPOS>ATOM").Skip(1).TakeWhile(l => !l.StartsWith("@")).ToArray();
			Assert.Equal(new[] { "C1", "C2", "O", "H1", "H2" }, atoms.Select(l => l.Split('\t')[1]));
			Assert.Equal("1\tC1\t-0.7480\t0.0150\t0.0240\tC.3\t1\tLIG1\t-0.0420", atoms[0]);

			Call(ui, "button_RunPrepareLigandScript_Click", null, EventArgs.Empty);
			Settle(ui);
			string ligandBat = File.ReadAllText(wd + "\\prepareLigand.bat");
			Assert.Contains("prepare_ligand4.py\" -l \"" + wd + "lig.mol2\" -o \"lig.pdbqt\" -d ligand_dict.py", ligandBat);
			Mol2LigandTemplates saved = (Mol2LigandTemplates)ui.createJSONObjectBy<Mol2LigandTemplates>(wd + "Mol2Template.json");
			Assert.Equal("lig", saved.mol2Template.Single().ligNm);
			Assert.Equal(new[] { "C1", "C2", "O", "H1", "H2" }, saved.mol2Template[0].mTmp.Select(a => a.uAtNm));

			// What prepare_ligand4.py leaves behind, read by the step's completion.
			File.WriteAllText(wd + "lig.pdbqt", "ROOT\nENDROOT\nTORSDOF 1\n");
			File.WriteAllText(wd + "ligand_dict.py", "summary = d = {}\nd['lig'] = {'atom_types': ['C', 'OA', 'HD', ],\n\t'rbonds':1,\n\t'zero_charge' : [],\n\t}\n");
			Call(ui, "backgroundWorker_PrepareLigand_RunWorkerCompleted", null, null);
			Assert.True(ui.ligandsPrepared);
			Assert.Equal(1, ui.ligands.Single().numTorsion);
			Assert.Equal("1", ui.listView_Ligands.Items[0].SubItems[1].Text);
			Assert.Contains("Derived Atom Types are: C, OA, HD", Log(ui));
		}

		[Fact]
		public void GridAndDockingTemplatesAreWrittenAndReadBack()
		{
			AutoDockUI ui = NewWindow();
			ui.ProcessReceptorPDB(Data("rec.pdb"));
			Settle(ui);
			ui.receptorPrepared = true;
			ui.ligandsPrepared = true;

			ui.numericUpDown_numberOfPointsX.Value = 60;
			ui.createTemplateGPF();
			Assert.Equal(new[] { "npts 60 40 40", "spacing 0.375", "gridcenter 0.000 0.000 0.000" }, File.ReadAllLines(wd + "template.gpf"));
			ui.createTemplateDPF();
			Assert.Equal(new[] { "ga_pop_size 150", "ga_num_evals 2500000", "ga_num_generations 27000", "ga_run 10" }, File.ReadAllLines(wd + "template.dpf"));

			// Hand edits come back into the controls; grid points are held to 2..126.
			File.WriteAllText(wd + "template.gpf", "npts 200 30 1   # points\nspacing 0.5\ngridcenter 1.5 -2.25 3\nreceptor rec.pdbqt\n");
			ui.updateGridSettingsFromTemplateFile();
			Assert.Equal(new decimal[] { 126, 30, 2 }, new[] { ui.numericUpDown_numberOfPointsX.Value, ui.numericUpDown_numberOfPointsY.Value, ui.numericUpDown_numberOfPointsZ.Value });
			Assert.Equal(new decimal[] { 1.5m, -2.25m, 3m }, new[] { ui.numericUpDown_centerX.Value, ui.numericUpDown_centerY.Value, ui.numericUpDown_centerZ.Value });
			Assert.Equal("0.5", ui.textBox_spacing.Text);
			Assert.Equal("npts 126 30 2", File.ReadAllLines(wd + "template.gpf")[0]);

			File.WriteAllText(wd + "template.dpf", "ga_pop_size 300\nga_run 25\n");
			ui.updateDPFSettingsFromTemplateFile();
			Assert.Equal(300, Field<NumericUpDown>(ui, "numericUpDown_population").Value);
			Assert.Equal(25, Field<NumericUpDown>(ui, "numericUpDown_docking").Value);

			// A malformed template is reported and changes nothing.
			File.WriteAllText(wd + "template.gpf", "npts 40 forty 40\n");
			ui.updateGridSettingsFromTemplateFile();
			Assert.Equal(30, ui.numericUpDown_numberOfPointsY.Value);
			Assert.Contains("Please verify the file template.gpf", Log(ui));
		}

		[Fact]
		public void DockingCommandsChecksEveryLogAndShowsTheResults()
		{
			AutoDockUI ui = NewWindow();
			bool shown = false;
			ui.showAutodockResults += () => shown = true;
			ui.ProcessReceptorPDB(Data("rec.pdb"));
			Settle(ui);
			File.Copy(Data("lig.mol2"), Path.Combine(root, "lig2.mol2"));
			ui.AddLigand(Data("lig.mol2"), "lig");
			ui.AddLigand(Path.Combine(root, "lig2.mol2"), "lig2");
			ui.receptor.outputFileName = wd + "rec_adv.pdbqt";
			ui.receptor.gpfFileName = "rec.gpf";
			ui.receptorPrepared = ui.ligandsPrepared = ui.gpfPrepared = true;
			foreach (Ligand lig in ui.ligands)
				lig.outputFileName = lig.name + ".pdbqt";

			// Entering the Prepare DPF tab writes the template and the commands that name it.
			Call(ui, "tabPrepaareDPF_Enter", null, EventArgs.Empty);
			string[] dpfCommands = Field<ScriptEditor>(ui, "ligandDPFCommandText").Text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
			Assert.Equal(2, dpfCommands.Length);
			Assert.EndsWith("prepare_dpf4.py\" -r " + wd + "rec_adv.pdbqt -i " + wd + "template.dpf -o " + wd + "lig2.dpf -l " + wd + "lig2.pdbqt", dpfCommands[1]);

			// The run itself (buttonRunAutoDock_Click) hands the .bat to Process.Start, which cannot
			// run it here; its command file and its completion step are followed instead.
			string exes = Path.Combine(root, "AutoDock");
			Directory.CreateDirectory(exes);
			File.WriteAllText(Path.Combine(exes, "autodock4.exe"), "");
			File.WriteAllText(Path.Combine(exes, "autogrid4.exe"), "");
			ui.Autodock_PATH = exes;
			File.WriteAllText(wd + "rec.glg", "old grid log");
			Call(ui, "writeAutoDockCommand");
			Assert.False(File.Exists(wd + "rec.glg"));
			string[] bat = File.ReadAllLines(wd + "\\prepareAutoDock.bat");
			Assert.EndsWith("autogrid4.exe -p \"" + wd + "rec.gpf\" -l \"" + wd + "rec.glg\" ~", bat[0]);
			Assert.EndsWith("autodock4.exe -p \"" + wd + "lig.dpf\" -l \"" + wd + "lig_rec_adv.dlg\" ~", bat[1]);
			Assert.EndsWith("autodock4.exe -p \"" + wd + "lig2.dpf\" -l \"" + wd + "lig2_rec_adv.dlg\" ~", bat[2]);

			// Both logs end in success: the run is marked done and the host is asked to show it.
			string lockFile = Path.Combine(Path.GetTempPath(), "autodock.lock");
			File.WriteAllText(lockFile, "Path\t" + wd + "\nStatus\tRunning\n");
			File.Copy(Data("lig_rec_adv.dlg"), wd + "lig_rec_adv.dlg");
			File.Copy(Data("lig_rec_adv.dlg"), wd + "lig2_rec_adv.dlg");
			Call(ui, "backgroundWorkerAutoDock_RunWorkerCompleted", null, null);
			Assert.True(shown);
			Assert.Contains("Status\tDone", File.ReadAllText(lockFile));
			File.Delete(lockFile);
		}

		[Fact]
		public void NamedGroupsAreSavedAndComeBackWithTheTab()
		{
			AutoDockUI ui = NewWindow();
			ui.ProcessReceptorPDB(Data("rec.pdb"));
			Settle(ui);
			ui.bSelected += () => true;
			ui.SAtomLabel += () => "N.CA:pose1:7";
			Call(ui, "AddNewGroup_Click", null, EventArgs.Empty);
			Call(ui, "grpControl_Leave", ui.panelDefineControls.Controls["grpControl0"], EventArgs.Empty);
			ui.WriteDefinedGroupToFile();
			DefinedGroups saved = (DefinedGroups)ui.createJSONObjectBy<DefinedGroups>(wd + "NamedGroups.json");
			NamedgroupProperties group = saved.namedgroups.Single();
			Assert.Equal(new object[] { "Group 0", 3.5, 7, "N,CA", "pose1", false, true }, new object[] { group.name, group.radius, group.groupID, string.Join(",", group.atomDetails), group.atomPose.Single(), group.inside, group.outside });

			AutoDockUI again = NewWindow();
			again.tabControl1.SelectedIndex = 2;
			Call(again, "Tab_selected", null, EventArgs.Empty);
			Control row = again.panelDefineControls.Controls["grpControl0"];
			Assert.Equal("N.CA:pose1:7", row.Controls["txtAtomName0"].Text);
			Assert.Equal("Group 0", row.Controls["txtGrpName0"].Text);
			Assert.Equal("3.5", row.Controls["txtRadius0"].Text);
			Assert.True(((RadioButton)row.Controls["ChkPosOutside0"]).Checked);
			Assert.False(((RadioButton)row.Controls["ChkPosInside0"]).Checked);
		}

		[Fact]
		public void WorkFolderMustBeWritableEmptyAndFreeOfSpaces()
		{
			AutoDockUI ui = NewWindow();
			File.WriteAllText(Path.Combine(root, "file"), "");
			string spaced = Path.Combine(root, "with space") + "\\";
			Directory.CreateDirectory(spaced);
			string used = Path.Combine(root, "used") + "\\";
			Directory.CreateDirectory(used);
			File.WriteAllText(used + "left.txt", "");

			foreach (string folder in new[] { Path.Combine(root, "file", "sub") + "\\", used, spaced })
			{
				ui.WorkingDIR = folder;
				Call(ui, "checkWorkingDirectoryOK");
				Assert.False(ui.workFolderEmpty);
				Assert.Equal(6, ui.tabControl1.SelectedIndex);
			}
			Assert.Contains("it contains file(s)", Log(ui));
			Assert.Contains("white space(s)", Log(ui));
			Assert.Contains("does not have write", Log(ui));

			ui.WorkingDIR = wd;
			Call(ui, "checkWorkingDirectoryOK");
			Assert.True(ui.workFolderEmpty);
			Assert.Equal(0, ui.tabControl1.SelectedIndex);
		}

		[Fact]
		public void ResultsTurnTheDockingLogIntoPosesAndEnergies()
		{
			File.Copy(Data("lig_rec_adv.dlg"), wd + "lig_rec_adv.dlg");
			File.WriteAllText(wd + "rec_adv_DockedReceptor.c3xml", "<model/>");
			AutoDockUI ui = NewWindow();
			ui.AddLigand(Data("lig.mol2"), "lig");
			ui.UpdateLigandListView();
			Call(ui, "button_RunPrepareLigandScript_Click", null, EventArgs.Empty);
			Settle(ui);

			AutoDockResults results = new AutoDockResults();
			string dir = results.prepareResult(wd + "lig_rec_adv.dlg");
			// A log whose name has no '_' names no receptor: the preparation fails.
			File.Copy(Data("lig_rec_adv.dlg"), wd + "lig.dlg");
			Assert.Equal("", new AutoDockResults().prepareResult(wd + "lig.dlg"));

			Assert.True(File.Exists(Path.Combine(dir, "rec_adv_DockedReceptor.c3xml")));
			string[] pose = File.ReadAllLines(Path.Combine(dir, "lig_rec_adv_2_DockedLigand.mol2"));
			Assert.Equal("lig_rec_adv_2", pose[1]);
			Assert.Equal(new[] { "2", "C", "1.766", "-0.013", "-0.021", "C.3" }, Regex.Split(pose.Single(l => l.StartsWith("2 ")), "\\s+"));
			// The merged hydrogen H2 has no record in the log and is placed as a dummy atom.
			Assert.EndsWith(" Du", pose.Single(l => l.StartsWith("5 ")));
			Assert.Contains("     4     1     5    1", pose);

			LigandsEnergy energy = (LigandsEnergy)results.createJSONObjectBy<LigandsEnergy>(Path.Combine(dir, "DockingDetails.json"));
			EnergyProperties first = energy.Energy[0];
			Assert.Equal(new[] { "1", "2" }, energy.Energy.Select(m => m.model));
			Assert.Equal("101", first.group);
			Assert.Equal(new[] { -2.95, -3.25, -0.15, -0.12, 0.30, -0.12 }, new[] { first.binding, first.intermolecular, first.electrostatic, first.intern, first.torsional, first.unbound });

			// Without Python the form says so and, once shown, closes.
			const string installPath = "SOFTWARE\\Python\\PythonCore\\2.5\\InstallPath";
			object python = Registry.LocalMachine.OpenSubKey(installPath).GetValue(null);
			Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Python");
			try
			{
				AutoDockResults noPython = null;
				Assert.Equal(new[] { "Please install python 2.5" }, AddInTests.Answering(() => noPython = new AutoDockResults()));
				noPython.Show();
				Application.DoEvents();
				Assert.False(noPython.Visible);
			}
			finally
			{
				Registry.LocalMachine.CreateSubKey(installPath).SetValue(null, python);
			}
		}
	}
}
