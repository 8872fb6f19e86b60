using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.Licensing;

namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// The shared job steps of a driver: the standard commands and their dialogs, the input file
	/// written from the structure, the engine process, and the results read back.
	/// </summary>
	public abstract partial class TDriver
	{
		#region Command labels
		public static readonly string kMinimization = resString.kMinimization;
		public static readonly string kOptimizeToTransitionState = resString.kOptimizeToTransitionState;
		public static readonly string kComputeProperties = resString.kComputeProperties;
		public static readonly string kFrequency = resString.kFrequency;
		public static readonly string kPredictNMR = resString.kPredictNMR;
		public static readonly string kPredictIR = resString.kPredictIR;
		public static readonly string kPredictIRRaman = resString.kPredictIRRaman;
		public static readonly string kPredictUVVis = resString.kPredictUVVis;
		public static readonly string kRunInputFile = resString.kRunInputFile;
		public static readonly string kCreateInputFile = resString.kCreateInputFile;
		public static readonly string kAdvancedMode = resString.kAdvancedMode;
		public static readonly string kViewOutputFile = resString.kViewOutputFile;
		public static readonly string kParseOutputFile = resString.kParseOutputFile;
		private const string kBuyOnline = "Buy Online or Learn More";
		private const string kNMRRefKey = "NMRRef";
		private const string kAlwaysShowMenusKey = "AlwaysShowMenus";
		#endregion

		#region State
		/// <summary> Held by whoever creates, reads or closes a runtime monitor. </summary>
		public static object runtimeMonitorLOCK = new object();

		protected bool showOutput;
		protected bool killTemporaryFiles = true;
		protected bool killInputFile;
		protected bool alwaysShowMenus;
		protected bool displayIteration;
		protected bool sendBackOutput;
		protected bool useZMatrix;
		protected bool runFileAddModel;
		protected bool isRunInputFile;
		protected MoveAtoms moveWhich;
		protected string workFolder;
		public string workSubFolder;
		protected TProperty[] selectedProperties;
		public int maxCPU = Environment.ProcessorCount;
		protected Process extensionProcess;
		protected TRuntimeMonitor runtimeMonitor;
		protected Messager messager;
		public SpectrumSimulator spectrumSimulator;
		/// <summary> The structure read for the current job. </summary>
		public Molecule Molecule = new Molecule();

		private string jobTitle = "untitled";
		private string outputFileName;
		private string savedInputTemplate;
		private string inputBackup;
		private bool reParseAndLoadMinimizedModel;
		private bool stopped;
		#endregion

		/// <summary>
		/// The work folder starts under the temp folder; the driver's properties are registered
		/// here, before the driver's own constructor body runs. The driver's settings key may ask
		/// for the file commands to be listed even when the engine is missing.
		/// </summary>
		protected TDriver()
		{
			workFolder = PathAppendSlash(Path.Combine(Path.GetTempPath(), Name));
			// The user's choice to keep the input and output commands when the engine cannot run.
			alwaysShowMenus = new RegControl(Name).ReadValue(null, kAlwaysShowMenusKey) == bool.TrueString;
			InitProperties();
		}

		public abstract string Name { get; }

		public Messager Messager
		{
			get { return messager; }
		}

		public string JobTitle
		{
			get { return jobTitle; }
			set { jobTitle = value; }
		}

		public string GetJobTitle()
		{
			return JobTitle;
		}

		#region Hooks for the driver
		protected abstract void AddCommands(CEXML cexml);
		public abstract string InputTemplate(KeywordGroups kgs, string title);
		protected abstract string InputZMatrix(ZMatrix zm);
		protected abstract string InputCartesian(Molecule mol);
		protected abstract TReaderArgs OpenOutputReader(string outputfile);

		protected virtual void InitProperties() { }
		protected virtual string InputFileExt { get { return ".inp"; } }
		protected virtual string OutputFileExt { get { return ".out"; } }
		protected virtual string JobSummary(string inputTemplate) { return null; }
		protected virtual string LinkBuyOnline() { return null; }
		protected virtual bool ReadOutputModel(TReaderArgs args, CEXML result) { return false; }
		protected virtual bool UpdateOutputModel(TReaderArgs args, CEXML result) { return false; }

		/// <summary> The input created by the driver's own dialog, or null when cancelled. </summary>
		protected virtual string CreateInput() { return null; }
		protected virtual string DialogRun(string cmd) { return null; }

		protected virtual void RunKeywordsHelpLink(out string text, out string link)
		{
			text = link = null;
		}

		protected virtual string InputFileFilters()
		{
			return "*" + InputFileExt + "|*" + InputFileExt + "|All files (*.*)|*.*";
		}

		protected virtual bool IsRunning()
		{
			return IsProcessRunning();
		}

		protected virtual void KillExtensionProcess()
		{
			try
			{
				if (IsProcessRunning())
					extensionProcess.Kill();
			}
			catch
			{
			}
		}

		private bool IsProcessRunning()
		{
			try
			{
				return extensionProcess != null && !extensionProcess.HasExited;
			}
			catch
			{
				return false;
			}
		}

		protected virtual void KillFiles(bool delInputFile, bool delOutputFile)
		{
			if (delInputFile)
				DeleteFile(InputFile());
			if (delOutputFile)
				DeleteFile(OutputFile());
		}

		/// <summary> Copies the user's input file to the job's input file. </summary>
		protected virtual bool RunFileCopyInput(string originalFile, string inputfile)
		{
			try
			{
				if (Path.GetFullPath(originalFile) != Path.GetFullPath(inputfile))
					File.Copy(originalFile, inputfile, true);
				return true;
			}
			catch (Exception e)
			{
				SendError(e.Message, CEXML.ErrorLevel.Error);
				return false;
			}
		}

		/// <summary> Reads the selected properties from the output, from outputStartPos on. </summary>
		protected virtual void ReadResults(CEXML results, long outputStartPos)
		{
			if (selectedProperties == null)
				return;
			TReaderArgs args = OpenOutputReader(OutputFile());
			ParseProperties(args, results);
			args.Clean();
		}

		protected virtual void FinalResults(CEXML results)
		{
			ReadResults(results, 0);
		}
		#endregion

		#region Files
		public static string PathAppendSlash(string path)
		{
			if (path == null || path.Length == 0)
				return path;
			return path.EndsWith("\\") || path.EndsWith("/") ? path : path + Path.DirectorySeparatorChar;
		}

		public static bool DeleteFile(string file)
		{
			try
			{
				if (file == null || !File.Exists(file))
					return false;
				File.Delete(file);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary> A new, empty file for writing, or null when it cannot be opened. </summary>
		public static FileStream OpenForWriteText(string file)
		{
			try
			{
				return new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.Read);
			}
			catch
			{
				return null;
			}
		}

		public string MapFileName(string ext)
		{
			return workFolder + JobTitle + ext;
		}

		public string InputFile()
		{
			return MapFileName(InputFileExt);
		}

		/// <summary> The job's output file, or the file chosen to be parsed. </summary>
		public string OutputFile()
		{
			return outputFileName != null ? outputFileName : MapFileName(OutputFileExt);
		}

		protected void SetOutputFileName(string file)
		{
			outputFileName = file;
		}

		/// <summary> A network (UNC) work folder cannot be handed to the engines. </summary>
		protected bool ProcessUNCPath()
		{
			return workFolder != null && !workFolder.StartsWith("\\\\");
		}

		protected void BackupInputFileTemporarily()
		{
			try
			{
				inputBackup = Path.GetTempFileName();
				File.Copy(InputFile(), inputBackup, true);
			}
			catch
			{
				inputBackup = null;
			}
		}

		protected void RestoreInputFileFromBackupTemp()
		{
			try
			{
				if (inputBackup != null && File.Exists(inputBackup))
					File.Copy(inputBackup, InputFile(), true);
			}
			catch
			{
			}
			DeleteFile(inputBackup);
			inputBackup = null;
		}

		private static string FileTitle(string title)
		{
			if (title == null || title.Trim().Length == 0)
				return "untitled";
			foreach (char c in "\\/:*?\"<>|".ToCharArray())
				title = title.Replace(c, '_');
			foreach (char c in Path.GetInvalidFileNameChars())
				title = title.Replace(c, '_');
			return title.Trim();
		}
		#endregion

		#region Messages
		public CEXML CreateCEXML()
		{
			return new CEXMLEx(Molecule);
		}

		public void SendMessage(string msg)
		{
			if (messager != null)
				messager.SendMsg(msg);
		}

		public void SendStatus(string msg)
		{
			if (messager != null)
				messager.SendStatus(msg);
		}

		public void SendError(string msg, CEXML.ErrorLevel level)
		{
			if (messager != null)
				messager.SendError(msg, level);
		}

		protected void ComputeNotSucceed()
		{
			SendError(stopped ? resString.kJobCancelled : Name + ": the job did not succeed. See " + OutputFile(), CEXML.ErrorLevel.Error);
		}

		/// <summary> Names the model that a monitor's coordinates update: the one titled JobTitle. </summary>
		public void AddModelUpdateRule(CEXML model)
		{
			model.SetAttribute("model", JobTitle);
		}
		#endregion

		#region Environment
		public bool IsEvneRexProfessionalActivated()
		{
			return LicenceService.IsActivated("EvneRexProfessional");
		}

		protected bool Get64BitOSCheck()
		{
			return Environment.Is64BitOperatingSystem;
		}

		/// <summary> Refreshes what the next job requests from this machine (its processors). </summary>
		protected void UpdateMemory()
		{
			maxCPU = Environment.ProcessorCount;
		}

		protected Process StartExtensionProcess(string exe, string args)
		{
			return StartExtensionProcess(exe, args, false, true);
		}

		/// <summary> Starts the engine; null when it cannot be started. </summary>
		protected Process StartExtensionProcess(string exe, string args, bool useShellExecute, bool createNoWindow)
		{
			try
			{
				ProcessStartInfo info = new ProcessStartInfo(exe, args);
				info.UseShellExecute = useShellExecute;
				info.CreateNoWindow = createNoWindow;
				return Process.Start(info);
			}
			catch
			{
				return null;
			}
		}
		#endregion

		#region Input
		public void SaveInputTemplate(string template)
		{
			savedInputTemplate = template;
		}

		/// <summary> Lets each checked property add the keywords it needs. </summary>
		public void AddPropertyKeywords(CheckedListBox chklst, KeywordGroups kgs)
		{
			foreach (object item in chklst.CheckedItems)
			{
				TProperty prop = properties.Which(item.ToString()) as TProperty;
				if (prop != null)
					prop.AddPropKeywords(kgs);
			}
		}

		private void ReadStructure(IAppAgent appAgent)
		{
			Molecule = new Molecule(appAgent == null ? null : appAgent.GetStructure());
			JobTitle = FileTitle(Molecule.Title);
		}

		/// <summary>
		/// Fills the template's placeholders from the structure and writes the input file in the
		/// work folder; readStructure first reads the structure from the agent again.
		/// </summary>
		protected bool MakeInput(string template, IAppAgent appAgent, bool readStructure)
		{
			if (readStructure)
				ReadStructure(appAgent);
			if (!HalfFileStream.IsDirectoryWritable(workFolder))
			{
				SendError(resString.kCannotCreateWorkFolder, CEXML.ErrorLevel.Error);
				return false;
			}
			return WriteInput(InputFile(), template);
		}

		private bool WriteInput(string file, string template)
		{
			FileStream fs = OpenForWriteText(file);
			if (fs == null)
			{
				SendError("Cannot create input file " + file, CEXML.ErrorLevel.Error);
				return false;
			}
			StreamWriter sw = new StreamWriter(fs);
			sw.Write(FillTemplate(template));
			sw.Close();
			return true;
		}

		private string FillTemplate(string template)
		{
			string atoms = null;
			if (useZMatrix && template.Contains("[MolSpecific]"))
			{
				ZMatrix zm = new ZMatrix(Molecule);
				if (zm.NodeCount > 0)
				{
					Molecule.SetZMatrixIDMap(zm);
					atoms = InputZMatrix(zm);
				}
			}
			if (atoms == null && Molecule.AtomCount > 0)
			{
				Molecule.SetCartesianIDMap();
				atoms = InputCartesian(Molecule);
			}
			return template
				.Replace("[JobTitle]", JobTitle)
				.Replace("[No Title]", Molecule.Title == null ? JobTitle : Molecule.Title)
				.Replace("[FormalCharge]", ((int)Math.Round(Molecule.FormalCharge)).ToString())
				.Replace("[MolSpecific]", atoms == null ? "" : atoms.TrimEnd('\n'));
		}
		#endregion

		#region Commands
		private bool Prepare(string cmd, IAppAgent appAgent, Messager _messager)
		{
			messager = _messager;
			stopped = false;
			isRunInputFile = runFileAddModel = killInputFile = false;
			SetOutputFileName(null);
			// The agent is gone once this returns, so the structure is read now.
			ReadStructure(appAgent);

			if (cmd == kRunInputFile)
				return RunInputFile();
			if (cmd == kAdvancedMode)
				return RunAdvancedMode();
			if (cmd == kCreateInputFile)
				CreateInputFile();
			else if (cmd == kParseOutputFile)
				ParseOutputFile();
			else if (cmd == kViewOutputFile)
				ViewOutputFile();
			else if (cmd == kBuyOnline)
				OpenDocument(LinkBuyOnline());
			else if (cmd == kMinimization || cmd == kOptimizeToTransitionState || cmd == kComputeProperties ||
				cmd == kFrequency || cmd == kPredictNMR || cmd == kPredictIR || cmd == kPredictIRRaman || cmd == kPredictUVVis)
			{
				string input = DialogRun(cmd);
				return input != null && MakeInput(input, appAgent, false);
			}
			// The commands above that run no engine are done here, so no job follows them.
			return false;
		}

		private TProperty[] AllProperties()
		{
			List<TProperty> all = new List<TProperty>();
			for (int i = 0; i < properties.Count; i++)
			{
				TProperty p = properties.Nth(i) as TProperty;
				if (p != null)
					all.Add(p);
			}
			return all.ToArray();
		}

		/// <summary> Takes the results folder; false when it cannot be written. </summary>
		private bool SetWorkFolder(string folder)
		{
			workFolder = PathAppendSlash(folder);
			if (HalfFileStream.IsDirectoryWritable(workFolder) && ProcessUNCPath())
				return true;
			MessageBox.Show("Cannot write to: " + workFolder + " - select another output directory");
			return false;
		}

		private bool RunInputFile()
		{
			bool again = true, ok = false;
			while (again)
			{
				again = false;
				RunFile dlg = new RunFile(Name, InputFileFilters(), true);
				dlg.ResultIn = workFolder;
				dlg.KillTemporaryFiles = killTemporaryFiles;
				dlg.ShowRuntimeMsg = displayIteration;
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					string file = dlg.InputFile();
					if (!SetWorkFolder(dlg.ResultIn))
						again = true;
					else if (file != null && file.Length > 0)
					{
						JobTitle = FileTitle(Path.GetFileNameWithoutExtension(file));
						showOutput = dlg.ShowOutput;
						sendBackOutput = dlg.SendBackOutput;
						killTemporaryFiles = dlg.KillTemporaryFiles;
						displayIteration = dlg.ShowRuntimeMsg;
						selectedProperties = dlg.AutoParseResults ? AllProperties() : null;
						isRunInputFile = runFileAddModel = true;
						ok = RunFileCopyInput(file, InputFile());
					}
				}
				dlg.Dispose();
			}
			return ok;
		}

		private bool RunAdvancedMode()
		{
			string text, link, input = null;
			RunKeywordsHelpLink(out text, out link);
			bool again = true;
			while (again)
			{
				again = false;
				RunKeywords dlg = new RunKeywords(Name, savedInputTemplate != null ? savedInputTemplate : InputTemplate(null, null), true);
				if (text != null)
					dlg.SetHelpLink(text, link);
				dlg.ResultIn = workFolder;
				dlg.KillTemporaryFiles = killTemporaryFiles;
				dlg.ShowRuntimeMsg = displayIteration;
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					if (!SetWorkFolder(dlg.ResultIn))
						again = true;
					else
					{
						showOutput = dlg.ShowOutput;
						sendBackOutput = dlg.SendBackOutput;
						killTemporaryFiles = dlg.KillTemporaryFiles;
						displayIteration = dlg.ShowRuntimeMsg;
						selectedProperties = dlg.AutoParseResults ? AllProperties() : null;
						input = dlg.InputTemplate;
					}
				}
				dlg.Dispose();
			}
			return input != null && MakeInput(input, null, false);
		}

		/// <summary> Writes the input from the driver's dialog to a file the user picks. </summary>
		private void CreateInputFile()
		{
			string template = CreateInput();
			if (template == null)
				return;
			SaveFileDialog fd = new SaveFileDialog();
			fd.Filter = InputFileFilters();
			fd.FileName = JobTitle + InputFileExt;
			if (fd.ShowDialog() == DialogResult.OK && WriteInput(fd.FileName, template))
				SendMessage("Input file created: " + fd.FileName);
			fd.Dispose();
		}

		private void ParseOutputFile()
		{
			ParseOutput dlg = new ParseOutput(properties, "*" + OutputFileExt + "|*" + OutputFileExt + "|All files (*.*)|*.*");
			dlg.spectrumSimulator = spectrumSimulator;
			if (dlg.ShowDialog() == DialogResult.OK && File.Exists(dlg.Filename()))
			{
				selectedProperties = dlg.SelectedProperties();
				if (dlg.spectrumSimulator != null)
					spectrumSimulator = dlg.spectrumSimulator;
				SetOutputFileName(dlg.Filename());
				SendMsg(ParseOutputResults(dlg.Filename()));
				SetOutputFileName(null);
			}
			reParseAndLoadMinimizedModel = false;
			dlg.Dispose();
		}

		/// <summary> The model and the selected properties read from an output file. </summary>
		protected CEXML ParseOutputResults(string file)
		{
			CEXML results = CreateCEXML();
			TReaderArgs args = OpenOutputReader(file);
			ReadOutputModel(args, results);
			args.Clean();
			if (reParseAndLoadMinimizedModel)
			{
				args = OpenOutputReader(file);
				UpdateOutputModel(args, results);
				args.Clean();
			}
			args = OpenOutputReader(file);
			ParseProperties(args, results);
			args.Clean();
			return results;
		}

		private void SendMsg(CEXML msg)
		{
			if (messager != null)
				messager.SendMsg(msg);
		}

		private void ViewOutputFile()
		{
			if (File.Exists(OutputFile()))
				OpenDocument(OutputFile());
			else
				SendError(resString.kOutputNotExist, CEXML.ErrorLevel.Warning);
		}

		/// <summary> Opens a file or a web page with the program the system has for it. </summary>
		private void OpenDocument(string doc)
		{
			try
			{
				if (doc != null)
					Process.Start(doc);
			}
			catch (Exception e)
			{
				SendError(e.Message, CEXML.ErrorLevel.Warning);
			}
		}

		protected void SetReParseAndloadMinimizedModel(bool b)
		{
			reParseAndLoadMinimizedModel = b;
		}
		#endregion

		#region Job and results
		/// <summary> The worker's first step: tells the user what runs. </summary>
		private bool StartJob()
		{
			stopped = false;
			try
			{
				string summary = JobSummary(File.ReadAllText(InputFile()));
				if (summary != null)
					SendMessage(summary);
			}
			catch
			{
			}
			return true;
		}

		private bool GatherResults(CEXML results)
		{
			try
			{
				FinalResults(results);
			}
			catch (Exception e)
			{
				results.AddError(e.Message, CEXML.ErrorLevel.Error);
			}
			if (killTemporaryFiles)
				KillFiles(killInputFile, false);
			if (showOutput)
				ViewOutputFile();
			return true;
		}

		/// <summary> Lets every selected property read its values from the output. </summary>
		protected void ParseProperties(TReaderArgs args, CEXML results)
		{
			if (selectedProperties == null || args == null)
				return;
			foreach (TProperty prop in selectedProperties)
			{
				try
				{
					if (prop != null)
						prop.Reader(args, results);
				}
				catch (Exception e)
				{
					results.AddError(prop.Name + ": " + e.Message, CEXML.ErrorLevel.Warning);
				}
			}
		}

		/// <summary> Sends the whole output text back when the user asked for it. </summary>
		protected void ReadWholeOutput(CEXML results, StreamReader sr)
		{
			if (!sendBackOutput || sr == null)
				return;
			sr.BaseStream.Position = 0;
			sr.DiscardBufferedData();
			Dictionary<string, string> atts = new Dictionary<string, string>();
			atts["file"] = OutputFile();
			results.AddNode("output", sr.ReadToEnd(), atts);
		}

		protected bool IsPropertyChosen(Type type)
		{
			if (selectedProperties != null)
				foreach (TProperty p in selectedProperties)
					if (p != null && type.IsInstanceOfType(p))
						return true;
			return false;
		}

		/// <summary>
		/// Computes one property on the agent's structure: writes the input from the property's
		/// keywords, runs the engine and reads the property back.
		/// </summary>
		public virtual bool ComputeProperty(IAppAgent appAgent, TProperty prop, out CEXML results)
		{
			results = null;
			if (!CanCompute)
				return false;
			// This job has no command and no messager; what it finds comes back in results.
			messager = null;
			KeywordGroups kgs = new KeywordGroups();
			prop.AddPropKeywords(kgs);
			bool show = showOutput, send = sendBackOutput;
			showOutput = sendBackOutput = isRunInputFile = runFileAddModel = false;
			killInputFile = true;
			selectedProperties = new TProperty[] { prop };
			bool ok = MakeInput(InputTemplate(kgs, null), appAgent, true) && OnCompute();
			if (ok)
				OnComputeResults(out results);
			selectedProperties = null;
			showOutput = show;
			sendBackOutput = send;
			return ok;
		}
		#endregion

		#region NMR reference
		/// <summary> The reference shieldings saved for this route, if any. </summary>
		protected bool NMRGetSavedRef(string route, ref double h1, ref double c13)
		{
			string[] v = TextParser.Split(new RegControl(Name).ReadValue(kNMRRefKey, route), ' ');
			if (v == null || v.Length != 2)
				return false;
			h1 = TextParser.ToDouble(v[0]);
			c13 = TextParser.ToDouble(v[1]);
			return h1 > 0 || c13 > 0;
		}

		protected void NMRSaveRef(string route, double h1, double c13)
		{
			new RegControl(Name).SaveValue(kNMRRefKey, route, h1.ToString() + " " + c13.ToString());
		}

		protected string NMRRefMsg(double h1, double c13)
		{
			return "NMR reference shielding: 1H " + h1.ToString("0.####") + " ppm, 13C " + c13.ToString("0.####") + " ppm";
		}

		/// <summary> The mean shielding the named NMR property reads from the reference output. </summary>
		protected double NMRReadResult(string propName)
		{
			TProperty prop = properties.Which(propName) as TProperty;
			if (prop == null)
				return 0.0;
			CEXML results = new CEXML();
			TReaderArgs args = OpenOutputReader(OutputFile());
			try
			{
				prop.Reader(args, results);
			}
			catch
			{
			}
			args.Clean();
			double sum = 0.0;
			int n = 0;
			CEXML.IBlock[] blocks = results.SelectBlocks(null);
			if (blocks != null)
				foreach (CEXML.IBlock b in blocks)
					foreach (System.Xml.XmlNode atom in b.SelectAtoms())
					{
						sum += TextParser.ToDouble(atom.Attributes[CEXML.kValue].Value);
						n++;
					}
			return n == 0 ? 0.0 : sum / n;
		}
		#endregion
	}
}
