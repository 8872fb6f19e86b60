using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace LanveTec.Examples
{
	/// <summary>
	/// Does the part of the 3D modelling host the docking window (001) was written for: wires its
	/// file load buttons, answers its six events, and opens the results, status and settings forms.
	///
	///   AutoDockHost [--select "ATOMS:POSES:GROUPID"]   the docking window; the selection answers
	///                                                   "Add Group from Selection" ("\n" between poses)
	///   AutoDockHost --results FILE.dlg                 the results form on a docking log
	///   AutoDockHost --status | --settings              the job status form, the settings form
	/// </summary>
	static class AutoDockHost
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// The host's version names the registry key of the AutoDock paths; this one shares the
			// docking program's.
			Version version = typeof(AutoDockUI).Assembly.GetName().Version;
			AutoDockPaths.isAutoDockPresent(version.Major, version.Minor);

			string mode = args.Length > 0 ? args[0] : "";
			if (mode == "--settings")
				Application.Run(new AD_General());
			else if (mode == "--status")
				Application.Run(new AutoDockStatus());
			else if (mode == "--results" && args.Length > 1)
				Application.Run(OpenResults(new[] { Path.GetFullPath(args[1]) }));
			else
				Application.Run(OpenDocking(mode == "--select" && args.Length > 1 ? args[1].Replace("\\n", "\n") : null));
		}

		static AutoDockUI OpenDocking(string selection)
		{
			AutoDockUI ui = new AutoDockUI();
			ui.button_LoadReceptorFile.Click += (s, e) =>
			{
				using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Receptor (*.pdb;*.pdbqt)|*.pdb;*.pdbqt" })
				{
					if (dialog.ShowDialog(ui) == DialogResult.OK)
						ui.ProcessReceptorPDB(dialog.FileName);
				}
			};
			ui.button_LoadLigandFiles.Click += (s, e) =>
			{
				using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Tripos MOL2 (*.mol2)|*.mol2", Multiselect = true })
				{
					if (dialog.ShowDialog(ui) != DialogResult.OK)
						return;
					foreach (string file in dialog.FileNames)
						ui.AddLigand(file, Path.GetFileNameWithoutExtension(file));
					ui.UpdateLigandListView();
				}
			};

			ui.bSelected += () => selection != null;
			ui.SAtomLabel += () => selection ?? "";
			ui.bAtomSelected += label => Console.WriteLine("highlight atoms: " + label.Split(':')[0]);
			ui.removeC3XMLAtomProperty += id => Console.WriteLine("drop named group " + id);
			ui.importReceptorAsC3XML += () => WriteReceptorStructure(ui);
			ui.showAutodockResults += () => OpenResults(Directory.GetFiles(ui.WorkingDIR, "*.dlg")).Show();
			return ui;
		}

		/// <summary>
		/// Writes the receptor structure that the results step copies beside the poses,
		/// &lt;work folder&gt;&lt;receptor&gt;_adv_DockedReceptor.c3xml, from the receptor's copy in the work folder.
		/// </summary>
		static void WriteReceptorStructure(AutoDockUI ui)
		{
			string stem = ui.WorkingDIR + ui.receptor.name + "_adv_DockedReceptor";
			using (StreamWriter c3xml = new StreamWriter(stem + ".c3xml"))
			{
				c3xml.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				c3xml.WriteLine("<model name=\"" + System.Security.SecurityElement.Escape(ui.receptor.name) + "\">");
				int id = 0;
				foreach (string line in File.ReadAllLines(stem + ".pdb").Where(l => (l.StartsWith("ATOM") || l.StartsWith("HETATM")) && l.Length >= 54))
				{
					string symbol = line.Length >= 78 && line.Substring(76, 2).Trim() != "" ? line.Substring(76, 2).Trim() : line.Substring(12, 4).Trim().Substring(0, 1);
					c3xml.WriteLine("  <atom id=\"a" + (++id) + "\" symbol=\"" + symbol + "\" name=\"" + line.Substring(12, 4).Trim()
						+ "\" xyz=\"" + line.Substring(30, 8).Trim() + " " + line.Substring(38, 8).Trim() + " " + line.Substring(46, 8).Trim() + "\"/>");
				}
				c3xml.WriteLine("</model>");
			}
		}

		/// <summary> The results form with its buttons wired: prepare the given logs, or browse an earlier result. </summary>
		static AutoDockResults OpenResults(string[] dlgFiles)
		{
			AutoDockResults results = new AutoDockResults();
			results.buttonStatusResult.Click += (s, e) =>
			{
				foreach (string dlg in dlgFiles)
				{
					string dir = results.prepareResult(dlg);
					if (dir != "")
					{
						results.textHistoryPath.Text = dir;
						Console.WriteLine("results of " + dlg + " in " + dir + Environment.NewLine + results.summarizeResult(dir));
					}
				}
			};
			results.buttonBrowseHistory.Click += (s, e) =>
			{
				using (FolderBrowserDialog dialog = new FolderBrowserDialog())
				{
					if (dialog.ShowDialog(results) != DialogResult.OK)
						return;
					results.textHistoryPath.Text = dialog.SelectedPath;
					MessageBox.Show(results, results.summarizeResult(dialog.SelectedPath), "Docking summary");
				}
			};
			return results;
		}
	}
}
