/*
 * Connects the host application to an external MOPAC executable. It finds the newest
 * MOPAC<year>.exe in the Program Files MOPAC folder or in the folder named by the user-level
 * MOPAC_LICENSE variable, and offers menu commands according to that install and a license check.
 * DialogRun and CreateInput copy option state between this driver and a Mopac form. Input text is
 * built from keyword templates plus Cartesian or Z-matrix atom lines, and its keyword lines are
 * rewritten before a run. OnCompute clears old work files, launches the executable, polls it
 * through a lock-guarded RuntimeMonitor, and judges success; results are then parsed from the
 * output and side files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using System.Threading;
using TxtParser = LanveTec.EvneRex.DriverShared.TextParser;
using System.IO;

namespace LanveTec.EvneRex.MopacDriver
{
	/// <summary>
	/// Options such as workFolder, moveWhich and displayIteration are not declared here. The dialog
	/// methods copy them into a Mopac form and back, and OnCompute and RewriteKeywords read them
	/// during a run.
	/// </summary>
	public class Driver : TDriver, IDriver
	{
		protected bool					use1SCF = false;
		protected bool					useExtraKeywords = false;
		/// <summary>
		/// Extensions for the input, output and side files. KillFiles deletes the side files named
		/// with each of these extensions.
		/// </summary>
		private	 const string			INPUTFILE = ".mop";
		private	 const string			OUTPUTFILE = ".out";
		private	 const string			GRAPHFILE = ".gpt";
		private	 const string			COORDFILE = ".coord";
		private	 const string			GRIDFILE = ".grd";
		private	 const string			ARCHIVEFILE = ".arc";
		private	 const string			LOGFILE = ".log";
		private	 const string			ENDFILE = ".end";
		private	 const string			RESTARTFILE = ".res";
		private	 const string			ESRFILE = ".esr";
		private	 const string			POLFILE = ".pol";
		private	 const string			MGFFILE = ".mgf";
		/// <summary>
		/// A null value means the lookup has not run yet, and IsMopacInstalled uses that to trigger
		/// SetMopacExe. An empty value means no install was found.
		/// </summary>
		private	 string					MOPACEXE;				// complete path to mopac main application.	
		private	 string					MOPACFILEPATH;			// complete path to Mopac main application file directory
		/// <summary>
		/// Built as "password for " plus the exe name without its extension, e.g. MOPAC2016.exe
		/// gives "password for MOPAC2016". It is looked up directly inside MOPACFILEPATH.
		/// </summary>
		private	 string					LICENSE_FILE;			// password file

		public const string kNone						= "[None]";
		public const string kKeyMethod					= "[method]";
		public const string kKeyUHF						= "[uhf]";
		public const string kESPSurfaceSettings			= "ESP Surface Settings";
		public const string MOPACPATH					= "MOPAC";
		private	const string MOPAC_LICENSE				= "MOPAC_LICENSE";
		private const string MOPACEXEFILENAMEPREFIX		= "MOPAC";
		private const string LICENSEFILENAMEPREFIX		= "password for ";
		/// <summary>
		/// The year taken from the chosen exe name, or 0 when none is found or it does not parse.
		/// IsMopacLicensed uses it to skip the license file for 2016 and later.
		/// </summary>
		private int _mopacExeYear;
		public Driver() : base()
		{
		}

		/// <summary>
		/// Returns the name, with ".exe", of the MOPAC*.exe whose numeric suffix is largest. It
		/// returns an empty string when the directory is blank, missing, or holds no usable match.
		/// </summary>
		private string FindLatestExeFromDirectory(string directory)
		{
			if (string.IsNullOrWhiteSpace(directory))
			{
				return string.Empty;
			}
			string strMopacMaxExeName = string.Empty;
			if (System.IO.Directory.Exists(directory))
			{			
				try
				{
					//enumerate all files which have pattern "MOPAC*.exe"
					System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(directory);
					System.IO.FileInfo[] rgFiles = di.GetFiles("MOPAC*.exe");
					List<string> lstExeName = new List<string>();
					foreach (System.IO.FileInfo fi in rgFiles)
					{
						string tempMopacExeName = Path.GetFileNameWithoutExtension(fi.Name);
						if (!string.IsNullOrWhiteSpace(tempMopacExeName))
						{
							lstExeName.Add(tempMopacExeName);
						}						
					}
					//get the year from exe file.
					int maxYear = lstExeName.Select(v => int.Parse(v.Substring(MOPACEXEFILENAMEPREFIX.Length))).Max(); // pick the max.
					// Looks up the entry that exactly equals the prefix plus the max year. If none
					// matches, as with a leading zero in the suffix, IndexOf gives -1, ElementAt
					// throws, and the catch returns empty.
					strMopacMaxExeName =
						  lstExeName.ElementAt(lstExeName.IndexOf(MOPACEXEFILENAMEPREFIX + maxYear)); // get the latest version

					if (!string.IsNullOrWhiteSpace(strMopacMaxExeName))
					{
						strMopacMaxExeName += ".exe";
						return strMopacMaxExeName;
					}
				}
				catch (Exception)
				{ }
			}
			return string.Empty;
		}

		/// <summary>
		/// Tries two folders in turn: first ProgramFiles (or ProgramW6432 on 64-bit) plus MOPAC,
		/// then the user-scope MOPAC_LICENSE folder. The first folder with a match sets MOPACEXE,
		/// LICENSE_FILE and the year. If neither has a match, all three paths become empty and the
		/// year becomes 0, so IsMopacInstalled never searches again.
		/// </summary>
		private void SetMopacExe()
		{
			string strPath;
			// select the appropriate program files folder
			if(!Get64BitOSCheck())
			{
				// 32 bit os, look for 'ProgramFiles'
				strPath = Environment.GetEnvironmentVariable("ProgramFiles");
			}
			else
			{
				// 64 bit, Its possible that .NET is running in 32 bit mode,
                // there will be an Environment Variable for it
				strPath = Environment.GetEnvironmentVariable("ProgramW6432");
            }
			// When the Program Files variable is undefined, no folder is tried at all, not even
			// the MOPAC_LICENSE one.
			if(strPath != null)
			{
				MOPACFILEPATH = PathAppendSlash(strPath) + MOPACPATH;
				// A trailing separator is needed because the exe and license names are appended
				// directly to MOPACFILEPATH.
				MOPACFILEPATH = PathAppendSlash(MOPACFILEPATH);
				string strMopacMaxExeName = FindLatestExeFromDirectory(MOPACFILEPATH);
				if (!string.IsNullOrWhiteSpace(strMopacMaxExeName))
				{
					MOPACEXE = MOPACFILEPATH + strMopacMaxExeName;
					LICENSE_FILE = LICENSEFILENAMEPREFIX + Path.GetFileNameWithoutExtension(strMopacMaxExeName);
					SetMopacYear(strMopacMaxExeName);
					return;
				}
				// try MOPAC_LICENSE env variable
				MOPACFILEPATH = Environment.GetEnvironmentVariable(MOPAC_LICENSE, EnvironmentVariableTarget.User);
				if(!string.IsNullOrWhiteSpace(MOPACFILEPATH))
				{
					MOPACFILEPATH = PathAppendSlash(MOPACFILEPATH);   
					strMopacMaxExeName = FindLatestExeFromDirectory(MOPACFILEPATH);
					if (!string.IsNullOrWhiteSpace(strMopacMaxExeName))
					{
						MOPACEXE = MOPACFILEPATH + strMopacMaxExeName;
						LICENSE_FILE = LICENSEFILENAMEPREFIX + Path.GetFileNameWithoutExtension(strMopacMaxExeName);
						SetMopacYear(strMopacMaxExeName);
						return;
					}		
				}
			}
			MOPACFILEPATH = string.Empty;
			MOPACEXE = string.Empty;
			LICENSE_FILE = string.Empty;
			_mopacExeYear = 0;
		}

		/// <summary>
		/// Takes the four characters after "MOPAC", so MOPAC2016.exe gives 2016. MOPAC5.exe gives
		/// "5.ex", which fails to parse and leaves 0.
		/// </summary>
		private void SetMopacYear(string mopacExe)
		{
			// set year
			string strMopacExeYear = mopacExe.Substring("MOPAC".Length, 4);
			try
			{
				_mopacExeYear = int.Parse(strMopacExeYear);
			}
			catch (FormatException)
			{
				_mopacExeYear = 0;
			}
		}
 
		#region IDRIVER Members

		/// <summary>
		/// The install check searches the disk only on first use. The license check tests the file
		/// system on every access.
		/// </summary>
		public override bool CanCompute
		{
			get { return IsMopacInstalled() && IsMopacLicensed(); }
		}

		/// <summary>
		/// A licensed install gets the full menu, with "-" entries as separators. Otherwise only
		/// the purchase entry is shown, preceded by the create and parse items when alwaysShowMenus
		/// is set.
		/// </summary>
		protected override void	AddCommands(CEXML cexml)
		{
			// Add appropriate (Driver-specific) menu commands
			if(IsMopacInstalled() && IsMopacLicensed())
			{
				// add full set of commands
				cexml.AddCommand(kMinimization);
				cexml.AddCommand(kOptimizeToTransitionState);
				cexml.AddCommand(kComputeProperties);
				cexml.AddCommand(kPredictIR);
				cexml.AddCommand(kESPSurfaceSettings);
				cexml.AddCommand("-");
				cexml.AddCommand(kRunInputFile);
				cexml.AddCommand(kCreateInputFile);
				cexml.AddCommand(kAdvancedMode);
				cexml.AddCommand("-");
				cexml.AddCommand(kViewOutputFile);
				cexml.AddCommand(kParseOutputFile);
			}
			else
			{
				if(alwaysShowMenus)
				{
					cexml.AddCommand(kCreateInputFile);
					cexml.AddCommand(kParseOutputFile);
					cexml.AddCommand("-");
				}
				cexml.AddCommand("Buy Online or Learn More");
			}
		}

		protected override string LinkBuyOnline()
		{
			return "http://openmopac.net/Chem3D.html";
		}

		/// <summary>
		/// The ESP settings command is enabled only while no calculation is running. Every other
		/// command defers to the base class.
		/// </summary>
		public override void UpdateCommand(IAppAgent _appAgent, string cmd, out bool enable, out bool check)
		{
			if(cmd == kESPSurfaceSettings)
			{
				enable = !IsRunning();
				check = false;
				return;
			}

			base.UpdateCommand(_appAgent, cmd, out enable, out check);
		}

		/// <summary>
		/// Output parsing first requests a reparse and reload of the minimized model. If the base
		/// preparation returns false for the ESP settings command, the settings dialog is still
		/// shown. On OK, its text is written as input through MakeInput with false.
		/// </summary>
		public override bool OnComputePrepare(string cmd, IAppAgent appAgent, Messager messager)
		{
			if(cmd == kParseOutputFile)
			{
				SetReParseAndloadMinimizedModel(true);
			}

			bool ok = base.OnComputePrepare(cmd, appAgent, messager);
			if(!ok && cmd == kESPSurfaceSettings)
			{
				// not much changed since last calculation, just update ESP Settings Dialog
				string input = DialogRun(cmd);
				if(input != null)
					ok = MakeInput(input, appAgent, false);
			}
			return ok;
		}

		public override string Name
		{
			get { return "Mopac Interface"; } 
		}

		public string HelpString
		{ 
			get {return "A Driver to drive Mopac calculation.";}
		}

		#endregion
	
		#region Private and protected

		/// <summary>
		/// Runs the one-time lookup while MOPACEXE is null. After that it only checks that the
		/// stored path is non-empty and that the file still exists.
		/// </summary>
		private bool IsMopacInstalled()
		{
			if(MOPACEXE == null)
				SetMopacExe();
			return (MOPACEXE != "" && System.IO.File.Exists(MOPACEXE));
		}

		/// <summary>
		/// Requires the professional activation first. It then accepts either the license file in
		/// the MOPAC folder or, without the file, a year of 2016 or later; an unknown year of 0
		/// needs the file. Callers test IsMopacInstalled first, which fills MOPACFILEPATH and
		/// LICENSE_FILE.
		/// </summary>
		private bool IsMopacLicensed()
		{
			if(!IsEvneRexProfessionalActivated())
				return false;

			if (System.IO.File.Exists(MOPACFILEPATH + LICENSE_FILE))
			{
				return true;
			}
			//Mopac 2016 did not use license file but used regitry based approach
			//so bypass license file check if mopac exe year >= 2016
			if (_mopacExeYear >= 2016)
			{
				return true;
			}
			return false;
		}

		public bool UseExtraKeywords()
		{
			return useExtraKeywords;
		}

		public bool Use1SCF()
		{
			return use1SCF;
		}

		public static string[] GetSolvents()
		{
			return new string[] {kNone};
		}

		public static string[] GetOptimizers()
		{
			return new string[] {"EF", "BFGS", "LBFGS"};
		}

		/// <summary>
		/// MNDO-d is listed with its hyphen. InputTemplate rewrites that spelling to MNDOD in
		/// keyword text.
		/// </summary>
		internal static string[] GetMethods()
		{
			ArrayList methods = new ArrayList(new string[] {"AM1", "MNDO", "MNDO-d", "PM3", "PM6", "PM7", "RM1"});
 
			return (string[])methods.ToArray(typeof(string));
		}

		protected override void RunKeywordsHelpLink(out string text, out string link)
		{
			text = "<< Online Mopac Keywords >>";
			link = "http://openmopac.net/manual/index_keywords.html";
		}

		/// <summary>
		/// Opens the dialog in create-input mode with the current move and Z-matrix choices. On OK
		/// it stores those choices back and returns the dialog's keywords; otherwise it returns
		/// null.
		/// </summary>
		protected override string CreateInput()
		{
			string input = null;

			Mopac viewer = new Mopac(this);
			viewer.SetJobType(kCreateInputFile);
			viewer.MoveWhich = moveWhich;
			viewer.UseZMatrix = useZMatrix;
			if (viewer.ShowDialog() == DialogResult.OK)
			{
				this.moveWhich = viewer.MoveWhich;
				this.useZMatrix = viewer.UseZMatrix;
				input = viewer.Keywords;
			}
			viewer.Dispose();
			return input;
		}

		/// <summary>
		/// Repeats until the dialog is cancelled or its folder passes both the write test and
		/// ProcessUNCPath. On OK the result is "AUX " plus the keywords, or null when pKa is
		/// combined with other properties; a cancel also gives null.
		/// </summary>
		protected override string DialogRun(string cmd)
		{
			string input = null;
			SetOutputFileName(null);
			bool retry=true;
			while(retry)
			{
				retry=false;
				Mopac viewer = new Mopac(this);
				viewer.ResultIn = this.workFolder;
				viewer.DisplayIteration = this.displayIteration;
				viewer.SendBackOutput = this.sendBackOutput;
				viewer.ShowOutput = this.showOutput;
				viewer.SetJobType(cmd);
				viewer.MoveWhich = moveWhich;
				viewer.UseZMatrix = useZMatrix;
				viewer.KillTemporaryFiles = this.killTemporaryFiles;
				viewer.Use1SCF = this.use1SCF;
				viewer.UseExtraKeywords = this.useExtraKeywords;

				if (viewer.ShowDialog() == DialogResult.OK)
				{
					this.workFolder = PathAppendSlash(viewer.ResultIn);
					// workFolder is assigned before this test, so a reopened dialog starts from
					// the rejected folder. The other options are copied back only after the test
					// passes, so they stay unchanged.
					if(!HalfFileStream.IsDirectoryWritable(this.workFolder) ||
						!ProcessUNCPath())
					{
						retry=true;
						System.Windows.Forms.MessageBox.Show("Cannot write to: " + this.workFolder + " - select another output directory");
						continue;
					}

					this.moveWhich = viewer.MoveWhich;
					this.useZMatrix = viewer.UseZMatrix;
					this.displayIteration = viewer.DisplayIteration;
					this.sendBackOutput = viewer.SendBackOutput;
					this.showOutput = viewer.ShowOutput;
					this.selectedProperties = viewer.SelectedProperties();
					this.killTemporaryFiles = viewer.KillTemporaryFiles;
					this.useExtraKeywords = viewer.UseExtraKeywords;
					this.use1SCF = viewer.Use1SCF;

					input = "AUX " + viewer.Keywords;

					// Lower-casing matches "pka" in any letter case anywhere in the keyword text.
					// If more than one property is selected, the input is cleared.
					if(input.ToLower().Contains("pka") && 
						selectedProperties.GetLength(0) > 1)
					{
						// pKa must be request separately from all other properties
						SendError("The property 'pKa' must be computed separately from all other MOPAC properties", CEXML.ErrorLevel.kMajor);
						input = null;
					}
				}
				viewer.Dispose();
			}
			return input;
		}

		public override bool OnCompute()
		{
			base.OnCompute();

			KillExtensionProcess();
			// Make sure an input has been created
			if(!System.IO.File.Exists(InputFile()))
			{
				SendError("Cannot create input!", CEXML.ErrorLevel.kMajor);
				return false;
			}
			// Clear work files
			KillFiles(false, true);
			
			// Create monitoring window for Computational results
			lock (runtimeMonitorLOCK)
			{
				// Every access to runtimeMonitor in this method happens under runtimeMonitorLOCK.
				// The monitor is given the output and .coord file names to follow during the run.
				runtimeMonitor = new RuntimeMonitor(this, OutputFile(), MapFileName(COORDFILE), this.JobTitle);
			}

			// Set the command parameters for launching and starting external engine
			string mopacFileName = TxtParser.ToShortPathName(workFolder) + JobTitle + INPUTFILE;
			// The short-path input name is the folder plus the job title plus ".mop". When it is
			// longer than 80 characters this only raises a minor warning, and the run still
			// proceeds.
			if(mopacFileName.Length > 80)
			{
				SendError("Input filename is too long.  Mopac may not proceed!", CEXML.ErrorLevel.kMinor);
			}
			string cmdLine = "\"" + mopacFileName + "\"";
			// The second command-line argument is Cryptanalyst.Encrypt of the current tick count
			// cast to UInt32.
			cmdLine += " " + Cryptanalyst.Encrypt((UInt32)Environment.TickCount);
			extensionProcess = StartExtensionProcess(MOPACEXE, cmdLine);
			// On a launch failure the monitor is closed and cleared, so no monitor survives into
			// the next run.
			if(extensionProcess == null)
			{
				SendError("Cannot launch Mopac.", CEXML.ErrorLevel.kMajor);
				lock (runtimeMonitorLOCK)
				{
					if(runtimeMonitor != null)
					{
						runtimeMonitor.Close();
						runtimeMonitor = null;
					}
				}
				return false;
			}
			
			//Monitor the computation
			while(IsRunning())
			{
				// Polls every 100 ms. The second IsRunning check skips the update when the process
				// ended during the sleep. Each update sends iteration info, plus coordinates when
				// displayIteration is on.
				Thread.Sleep(100);
				if(IsRunning())
				{
					lock (runtimeMonitorLOCK)
					{
						if(runtimeMonitor != null && runtimeMonitor.Open())
						{
							runtimeMonitor.SendIterationInfo();
							if(displayIteration)
								runtimeMonitor.SendIterationCoord();
						}
					}
				}
			}

			string strError = null;
			bool succeed = extensionProcess != null && extensionProcess.ExitCode == 0;
			// If the monitor is missing or not open, success rests on the exit code alone.
			// Otherwise CheckSucceeded can still turn a zero exit code into a failure.
			if (succeed)
			{
				// Get Success notification
				lock (runtimeMonitorLOCK)
				{
					if(runtimeMonitor != null && runtimeMonitor.Open())
					{
						runtimeMonitor.AddModel = runFileAddModel;
						runtimeMonitor.SendIterationInfo();	// add "TOTAL ENERGY" and other keywords which Mopac does not generate
						succeed = runtimeMonitor.CheckSucceeded(out strError);
					}
				}
			}
			if(!succeed)
				ComputeNotSucceed();

			// The monitor is closed and the process ended on both the success and the failure
			// path.
			lock (runtimeMonitorLOCK)
			{
				if(runtimeMonitor != null)
				{
					runtimeMonitor.Close();
					runtimeMonitor = null;
				}
			}

			KillExtensionProcess();

			return succeed;
		}

		/// <summary>
		/// The input and output files are deleted only on request, but all ten side files are
		/// deleted on every call. OnCompute passes false and true, which keeps the .mop file it is
		/// about to run.
		/// </summary>
		protected override void KillFiles(bool delInputFile, bool delOutputFile)
		{
			if(delInputFile)
				TDriver.DeleteFile(InputFile());
			if(delOutputFile)
				TDriver.DeleteFile(OutputFile());			
			// additional Mopac-specific files
			TDriver.DeleteFile(MapFileName(GRAPHFILE));	// .gpt
			TDriver.DeleteFile(MapFileName(COORDFILE));	// .coord
			TDriver.DeleteFile(MapFileName(GRIDFILE));		// .grd
			TDriver.DeleteFile(MapFileName(ARCHIVEFILE));	// .arc
			TDriver.DeleteFile(MapFileName(LOGFILE));		// .log
			TDriver.DeleteFile(MapFileName(ENDFILE));		// .end
			TDriver.DeleteFile(MapFileName(RESTARTFILE));	// .res
			TDriver.DeleteFile(MapFileName(ESRFILE));		// .esr
			TDriver.DeleteFile(MapFileName(POLFILE));		// .pol
			TDriver.DeleteFile(MapFileName(MGFFILE));		// .mgf
		}

		protected override string InputFileExt
		{
			get{ return INPUTFILE;}
		}

		protected override string OutputFileExt
		{
			get{ return OUTPUTFILE;}
		}

		/// <summary>
		/// Returns true when any space-separated token is exactly "+" or "&amp;", the markers that
		/// keyword text continues on the next line. A null split result gives false.
		/// </summary>
		private bool	HasMoreKeywordLine(string firstLine)
		{
			string[] words = TxtParser.Split(firstLine, ' ');
			if(words != null)
			{
				foreach(string w in words)
				{
					if(w == "+" || w == "&")
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies originalFile to inputfile, sending the keyword lines through RewriteKeywords. A
		/// missing folder is created only if the user agrees; if the user declines, an error is
		/// sent and opening the stream then fails into the catch. Any exception sends a second
		/// error and returns false, and the streams are closed on either path.
		/// </summary>
		protected override bool RunFileCopyInput(string originalFile, string inputfile)
		{
			bool wrote = false;
			// 1. process the START instruction to add custom keywords
			System.IO.FileStream ifs = null;
			System.IO.StreamWriter ofs = null;
			System.IO.StreamReader sr = null;
			try
			{
				if (!Directory.Exists(Path.GetDirectoryName(inputfile)))
				{
					if (MessageBox.Show("Working directory '" + Path.GetDirectoryName(inputfile) + "' does not exist. Create new directory?", "Mopac - Run Input File", MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						Directory.CreateDirectory(Path.GetDirectoryName(inputfile));
					}
					else
					{
						SendError("Cannot create input file as the working directory '" + Path.GetDirectoryName(inputfile) + "' does not exist!", CEXML.ErrorLevel.kMajor);
					}
				}
				ifs = new FileStream(inputfile, FileMode.Create);
				ofs = new System.IO.StreamWriter(ifs);
				sr = System.IO.File.OpenText(originalFile);
				
				// start parsing input lines
				RewriteKeywords(sr, ofs);
				// After the keyword lines, the rest of the file is copied unchanged.
				ofs.Write(sr.ReadToEnd());
				wrote = true;
			}
			catch
			{
				SendError("Cannot create input file!", CEXML.ErrorLevel.kMajor);
			}

			if(ofs!=null)
				ofs.Close();
			if(ifs != null)
				ifs.Close();
			if(sr != null)
				sr.Close();
			return wrote;
		}

		/// <summary>
		/// Reads keyword lines until one has no continuation token, because moreLines is reset
		/// before each read. XYZ is appended only to that last line, and only if no earlier line
		/// had SYMMETRY. Example: "PM7 +" followed by "CHARGE=1" becomes "PM7 +" and "CHARGE=1
		/// XYZ".
		/// </summary>
		private void RewriteKeywords(StreamReader sr, StreamWriter sw)
		{
			bool	hasSymmetry = false;
			bool	moreLines = true;
			while(moreLines)
			{
				moreLines = false;
				string keywords = sr.ReadLine();
				if (keywords != null)
				{
					keywords = AdjustKeywords(keywords, ref moreLines, ref hasSymmetry);
					if (!moreLines && !hasSymmetry) // cannot have keywords other than these
						keywords += " XYZ";
					sw.WriteLine(keywords);
				}
			}
			// Symmetry clash with some keywords
			if(hasSymmetry && displayIteration)
			{
				// The field stays false for later runs until the dialog sets it again.
				displayIteration = false;
				SendError("Because of keyword SYMMETRY, iterations cannot be shown.", CEXML.ErrorLevel.kMinor);
			}
		}

		/// <summary>
		/// Token matches are exact and case-sensitive. NOXYZ has its slot set to null before
		/// CEXML.ArrayToString rebuilds the line, "&amp;" or "+" sets hasMoreLine, and SYMMETRY
		/// sets hasSymmetry. Both flags are only ever set to true here.
		/// </summary>
		private string AdjustKeywords(string keywords, ref bool hasMoreLine, ref bool hasSymmetry)
		{
			// check for multiple lines of keywords
			string[] words = TxtParser.Split(keywords, ' ');
			if(words != null)
			{
				for(int i=0; i < words.Length; i++)
				{
					string w=words[i];
					if(w == "NOXYZ")
						words[i] = null;	// delete it
					else if(w == "&" || w == "+")
						hasMoreLine = true;	// multiple line of keywords
					else if(w == "SYMMETRY")
						hasSymmetry = true;
				}
			}

			return CEXML.ArrayToString(words);
		}

		protected override string JobSummary(string inputTemplate)
		{
			return "Mopac Job: " + TxtParser.GetNthLine(inputTemplate, 0);
		}

		/// <summary>
		/// Without keyword groups the keyword line is just AM1. Otherwise the [method] and [uhf]
		/// keys are passed to RemoveKeyword and MNDO-d becomes MNDOD. The text then continues with
		/// the title or "[No Title]", a blank line, and the [MolSpecific] marker.
		/// </summary>
		public override string InputTemplate(KeywordGroups kgs, string title) // in .mop format
		{
			string keywords = "AM1";
			if (kgs != null)
			{
				keywords = kgs.ToString();
				keywords = KeywordGroups.RemoveKeyword(keywords, kKeyMethod, false);
				keywords = KeywordGroups.RemoveKeyword(keywords, kKeyUHF, false);
				keywords = keywords.Replace("MNDO-d", "MNDOD");
			}
			return keywords + "\n" + (title == null ? "[No Title]" : title) + "\n\n"+"[MolSpecific]";
		}

		/// <summary>
		/// A dummy atom ("Du") gets a symbol from its charge after Convert.ToInt32: 1 gives "+", 2
		/// "++", -1 "-", -2 "--", and anything else "XX". Every symbol is padded to three
		/// characters, so "C" becomes "C" plus two spaces.
		/// </summary>
		private string MopacAtom(Atom a)
		{
			string symbol = a.Symbol;
			if(symbol == "Du")
			{
				switch(Convert.ToInt32(a.Charge))
				{
					case  1: symbol = "+"; break;
					case  2: symbol = "++"; break;
					case -1: symbol = "-"; break;
					case -2: symbol = "--"; break;
					default: symbol = "XX"; break;
				}
			}
			return symbol.PadRight(3);
		}


		/// <summary>
		/// Returns the flag written after each coordinate. With kSelected only selected atoms get
		/// 1, with kUnSelected only unselected atoms get 1, and kAll gives every atom 1.
		/// </summary>
		private int MoveAtom(Atom a)
		{
			int moving = 1;
			if(moveWhich != MoveAtoms.kAll)
			{
				// any selective moving
				if(a.Selected)
				{
					if(moveWhich == MoveAtoms.kUnSelected)
						moving = 0;
				}
				else
				{
					if(moveWhich == MoveAtoms.kSelected)
						moving = 0;
				}
			}
			return moving;
		}

		/// <summary>
		/// Writes one line per node with the symbol, then the bond length to four decimals and the
		/// angle and dihedral to one decimal. Each value is right-aligned in 10 characters and
		/// followed by the move flag, and the line ends with the zID of each referenced atom. A
		/// missing reference falls back to the node one, two or three places earlier, and its value
		/// is computed from coordinates.
		/// </summary>
		protected override string InputZMatrix(ZMatrix zm)
		{
			string input = null;
			const string format2="0.0000";	// distance formating
			const string format3="0.0";		// angle formating

			for(int i=0; i<zm.NodeCount; i++)
			{
				ZMatrix.ZNode zn = zm.NthNode(i);
				int moving = MoveAtom(zn.A);

				string zLine = MopacAtom(zn.A);
				
				// The first node gets only its symbol, with no values or flags.
				if(i >= 1)
				{
					// second or further line
					Atom bondA = zn.BondAtom;
					Atom angleA = null;
					Atom dihedralA = null;
					double bondL=zn.BondLength;
					if(bondA == null)
					{
						// no zmatrix atom references
						bondA = zm.NthNode(i - 1).A;
						bondL = zn.A.Coordinate.DistanceTo(bondA.Coordinate);
					}
					// format distance
					zLine += " " + bondL.ToString(format2).PadLeft(10) + " " + moving;

					if(i >= 2)
					{
						angleA = zn.AngleAtom;
						double angle = zn.Angle;
						if(angleA == null)
						{
							angleA = zm.NthNode(i - 2).A;
							angle = XYZ.Angle(zn.A.Coordinate - bondA.Coordinate, angleA.Coordinate - bondA.Coordinate);
						}
						// format angle
						zLine += " " + angle.ToString(format3).PadLeft(10) + " " + moving;

						if(i >= 3)
						{
							dihedralA = zn.DihedralAtom;
							double dihedral = zn.Dihedral;
							if(dihedralA == null)
							{
								dihedralA = zm.NthNode(i - 3).A;
								dihedral = XYZ.Dihedral(zn.A.Coordinate, bondA.Coordinate, angleA.Coordinate, dihedralA.Coordinate);
							}
							// format dihedral
							zLine += " " + dihedral.ToString(format3).PadLeft(10) + " " + moving;
						}
						else
						{
							// no dihedral
							moving = 0;
							// On the third node the dihedral column holds 0 with flag 0, so every
							// line from the third on has the same value columns.
							zLine += " " + moving.ToString().PadLeft(10) + " " + moving;
						}

						// Padding to 45 characters aligns the reference columns. The second node
						// writes no references, and the third writes only the bond and angle
						// references.
						zLine = zLine.PadRight(45);
						// atom references
						zLine += " " + bondA.zID.ToString().PadLeft(5);
						zLine += " " + angleA.zID.ToString().PadLeft(5);
						if(dihedralA != null)
							zLine += " " + dihedralA.zID.ToString().PadLeft(5);
					}
				}
				// input starts as null; C# concatenation treats null as empty, so the first line
				// needs no special case. Zero nodes return null.
				input += zLine+"\n";
			}
			return input;
		}

		/// <summary>
		/// Each non-null atom gives its symbol, then X, Y and Z to four decimals, each
		/// right-aligned in 15 characters and followed by the same move flag. Null atoms are
		/// skipped, and a molecule with no atoms gives null.
		/// </summary>
		protected override string InputCartesian(Molecule mol)
		{
			string input = null;
			for(int i=0; i<mol.AtomCount; i++)
			{
				string aLine = "";
				Atom a = mol.NthAtom(i);
				if(a != null)
				{
					aLine = MopacAtom(a);
					int moving = MoveAtom(a);
					aLine += a.Coordinate.X.ToString("0.0000").PadLeft(15)+" "+moving.ToString();
					aLine += a.Coordinate.Y.ToString("0.0000").PadLeft(15)+" "+moving.ToString();
					aLine += a.Coordinate.Z.ToString("0.0000").PadLeft(15)+" "+moving.ToString();

					input += aLine+"\n";
				}
			}
			return input;
		}

		/// <summary>
		/// Without the output file only an error is added. Otherwise one ReaderArgs over the
		/// output, .gpt, .grd and .mgf files is used first by ParseProperties and then by
		/// ReadWholeOutput, and is cleaned up afterwards.
		/// </summary>
		protected override void FinalResults(CEXML results)
		{
			if(!System.IO.File.Exists(OutputFile()))
			{
				results.AddError("Cannot locate output file!", CEXML.ErrorLevel.kMajor);
				return;
			}

			ReaderArgs readerArgs = new ReaderArgs(OutputFile(), MapFileName(GRAPHFILE), MapFileName(GRIDFILE), MapFileName(MGFFILE));
			ParseProperties(readerArgs, results);
			ReadWholeOutput(results, readerArgs.OutStream);
			readerArgs.Clean();
		}

		protected override TReaderArgs OpenOutputReader(string outputfile)
		{
			// Only the output file is opened; the side-file names are passed as null.
			return new ReaderArgs(outputfile, null, null, null);
		}

		/// <summary>
		/// Arguments other than ReaderArgs return false. A fresh Minimization reads the initial
		/// coordinates.
		/// </summary>
		protected override bool ReadOutputModel(TReaderArgs args, CEXML result)
		{
			if(!(args is ReaderArgs))
				return false;

			return new Minimization(this).ReadInitialCoordinates((ReaderArgs)args, result);
		}

		/// <summary>
		/// Arguments other than ReaderArgs return false. A fresh Minimization reads the updated
		/// model.
		/// </summary>
		protected override bool UpdateOutputModel(TReaderArgs args, CEXML result)
		{
			if(!(args is ReaderArgs))
				return false;

			return new Minimization(this).Reader(args, result);
		}

		/// <summary>
		/// Adds one instance of each property handler, each constructed with this driver.
		/// </summary>
		protected override void InitProperties()
		{
			// Run Job
			properties.Add(new HeatOfFormation(this));
			properties.Add(new CosmoArea(this));
			properties.Add(new CosmoVolume(this));
			properties.Add(new TotalEnergy(this));
			properties.Add(new ElectronicEnergy(this));
			properties.Add(new CCRepulsion(this));
			properties.Add(new IonizationPotential(this));
			properties.Add(new MolWeight(this));
			properties.Add(new Dipole(this));
			properties.Add(new Charges(this));
			properties.Add(new SpinDensity(this));
			properties.Add(new MolecularSurface(this));
			properties.Add(new Hyperfine(this));
			properties.Add(new Polarizability(this));
			properties.Add(new Minimization(this));
			properties.Add(new ESPSurface(this));

			// Cubes
			properties.Add(new CubeGen(this));

			// Additional Computation types
			properties.Add(new IRSpectrum(this));

			properties.Add(new pKa(this));
	 }

		protected override string InputFileFilters()
		{
			// Pairs of display text and pattern separated by "|", as file dialog filters expect:
			// .mop, .dat, then all files.
			return "*.mop|*.mop|*.dat|*.dat|All files (*.*)|*.*";
		}

		/// <summary>
		/// Loads the named file from the folder of assembly a and creates an instance of the given
		/// type name. A null assembly, a missing file, an unknown type or any exception gives null.
		/// </summary>
		private object AssemblyCreateInstance(System.Reflection.Assembly a, string file, string type)
		{
			try
			{
				if(a != null)
				{
					string fullFile = Path.GetDirectoryName(a.Location) + @"\" + file;
					if(System.IO.File.Exists(fullFile))
					{
						System.Reflection.Assembly newA = System.Reflection.Assembly.LoadFile(fullFile);
						if(newA != null)
						{
							return newA.CreateInstance(type);
						}
					}
				}
			}
			catch { }
			return null;
		}

		#endregion		// private methods

		#region explicit interface methods
		/// <summary>
		/// The explicit IDriver members forward straight to the base TDriver versions.
		/// </summary>
		void IDriver.About()
		{
			base.About();
		}

		void IDriver.About(IAppAgent agent)
		{
			base.About(agent);
		}

		COEA.IProperties IDriver.Properties()
		{
			return base.Properties();
		}

		bool IDriver.OnComputeResults(out COEA.CEXML results)
		{
			return base.OnComputeResults(out results);
		}

		bool IDriver.OnComputeStop()
		{
			return base.OnComputeStop();
		}
		#endregion
	}
}
