/*
 * Drives an external GAMESS installation as a computation back end: it finds the program and an
 * MPI runtime through the Windows uninstall registry entries, builds input text from molecules,
 * runs jobs through a batch script and reads the results back. Detection runs from the constructor
 * and InitProperties, and fills the path, version and MPI fields that AddCommands, CanCompute and
 * OnCompute consult. A run first validates parameters.gms, which also sets the restart folder used
 * as the work folder. It then copies the job input into the install folder, makes that the process
 * current directory, launches the script and polls it every 100 ms while a RuntimeMonitor streams
 * iterations, then checks the output files and cleans up. Raman jobs first run a preliminary job
 * whose punched Hessian is spliced back into the input.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;
using System.Reflection;
using System.Linq;
using Microsoft.Win32;
using System.Diagnostics;

namespace LanveTec.EvneRex.GamessDriver {
	public class Driver: TDriver, IDriver {
		// keywords
		public static readonly String kCONTRL = "$CONTRL";
		/// <summary>
		/// The forms with a leading space match group lines such as " $CONTRL ..." at the start of
		/// a line; kEND1 is searched for inside a line to split off the group terminator.
		/// </summary>
		public static readonly String kCONTRL1 = " " + kCONTRL + " ";
		public static readonly String kBASIS = "$BASIS";
		public static readonly String kBASIS1 = " " + kBASIS + " ";
		public static readonly String kMCSCF = "MCSCF";
		public static readonly String kGVB = "GVB";
		public static readonly String kDFT = "$DFT";
		public static readonly String kDFT1 = " " + kDFT + " ";
		public static readonly String kEND = "$END";
		public static readonly String kEND1 = " " + kEND;
		public static readonly String kENDCrLf = kEND1 + "\n";

		// commands
		public const String kNone = "None";

		public static readonly String kPolarizibility = "Polarizibility"; // this will fail if changed!

		// file names
		private const String INPUTFILEEXT = ".inp";
		private const String OUTPUTFILEEXT = ".out";

		/// <summary>
		/// Set only by FindGamessAndMPI; together with isMPIInstalled it gates the full command
		/// menu, PrepareHessian and OnCompute.
		/// </summary>
		private bool isGamessx64Installed = false;
		//Optimize the number of times partial results fetched and displayed.
		private bool readCoord = false;

		/// <summary>
		/// Install folder from the registry with trailing backslashes removed, so the comparisons
		/// in ValidateGamessParamFile against values that are also stripped of trailing backslashes
		/// line up. Stays null when detection is skipped or finds nothing.
		/// </summary>
		private string gamessExePath = null;
		/// <summary>
		/// Assigned only from a valid RESTARTDIR in parameters.gms; the job's .dat punch file and
		/// the per-job files removed by KillGamessRESTARTDIRPathFiles live here.
		/// </summary>
		private string gamessRESTARTDIRPath = null;

		/// <summary>
		/// Text after the first dot of the chosen executable's file name; it is passed to the batch
		/// script, and its first four characters are read as a year.
		/// </summary>
		private string gamessExeNameVersion = null;
		private string gamessDisplayName = null;
		private const String kInstallGamess = "Install GAMESS";
		/// <summary>
		/// Matched with Contains, so any uninstall display name that includes this text counts as a
		/// GAMESS entry.
		/// </summary>
		private const string kRegDisplayNameGAMESS20All = "GAMESS 64-bit 202";
		private const string kGamessParametersFile = "parameters.gms";
		private const string kRecommendedMPIVersion = "2021.6.0";
		private const string kRegIntelMPIName = "Intel® MPI Library";
		private const string kRegMSMPIName = "MS-MPI Redistributable Pack";
		private const string kRegMSMPINameSuccessor = "Microsoft MPI";
		/// <summary>
		/// MPI detection results: whether an entry was found, whether its version equals the
		/// bundled MPI version (or kRecommendedMPIVersion when none is bundled), and the version
		/// and display name read from the registry.
		/// </summary>
		private bool isMPIInstalled = false;
		private bool isRecommendedMPIVersion = false;
		private string suppliedMPIVersion = null;
		private string theMPIExeNameVersion = null;
		private string theMPIDisplayName = null;
		/// <summary>
		/// gamessExePath is still null when the constructor runs, so detection always happens here.
		/// </summary>
		public Driver() {
			if (gamessExePath == null) {
				SetGamessExe();
			}
		}

		/// <summary>
		/// One uninstall registry entry that passed the checks in ValidateProgramInstallation;
		/// installLoc is a public field so it can be passed by ref to CheckForGamessExecutable.
		/// </summary>
		private class PgrmRegistryInfo
		{
			public PgrmRegistryInfo(String name, String loc, String strVersion, int majorVer, int minorVer)
			{
				displayName = name;
				installLoc = loc;
				dispVersion = strVersion;
				majorVersion = majorVer;
				minorVersion = minorVer;
			}
			public String displayName;
			public String installLoc;
			public String dispVersion;
			public int majorVersion;
			public int minorVersion;
		}

		/// <summary>
		/// Detection runs only when the activation check passes; otherwise every detection field
		/// keeps its default and the driver offers only the fallback menus.
		/// </summary>
		private void SetGamessExe()
		{
			if (!IsEvneRexProfessionalActivated())
				return;
			FindGamessAndMPI();
		}

		/// <summary> Looks GAMESS and MPI up in the registry's Uninstall entries. </summary>
		private void FindGamessAndMPI()
		{
			// Both GAMESS and MPI detection are skipped on a non-64-bit system, leaving
			// isGamessx64Installed and isMPIInstalled false.
			if (!Get64BitOSCheck())
				return;
			if (IsOfficialX64GamessInstalled(ref gamessExePath, ref gamessExeNameVersion, ref gamessDisplayName))
			{
				//Use run folder as working folder.
				workSubFolder = gamessRESTARTDIRPath;
				isGamessx64Installed = true;
				//The MPI version shipped with GAMESS lives in a single "Version x" subfolder.
				try
				{
					// A bundled version is taken only when exactly one subfolder exists; e.g. a
					// single folder "Version 10.1" yields "10.1" (the 8-character prefix is
					// dropped). A missing folder throws and leaves suppliedMPIVersion null.
					List<string> mpiFolders = new List<string>(Directory.EnumerateDirectories(GamessExePathWithSeparator() + "MS-MPI"));
					if (mpiFolders.Count == 1)
					{
						suppliedMPIVersion = Path.GetFileName(mpiFolders[0]);
						if (suppliedMPIVersion.StartsWith("Version "))
							suppliedMPIVersion = suppliedMPIVersion.Substring(8);
					}
				}
				catch
				{
					suppliedMPIVersion = null;
				}
			}
			if (ValidateMPIInstalled(ref theMPIExeNameVersion, ref theMPIDisplayName))
			{
				isMPIInstalled = true;
				// Exact string comparison against the registry DisplayVersion, so "10.1" and
				// "10.1.0" count as different versions.
				if (suppliedMPIVersion == null)
					isRecommendedMPIVersion = theMPIExeNameVersion == kRecommendedMPIVersion;
				else
					isRecommendedMPIVersion = suppliedMPIVersion.Equals(theMPIExeNameVersion);
			}
		}

		#region Driver

		public override String Name {
			get { return "GAMESS Interface"; }
		}

		public String HelpString {
			get { return "A Driver to drive GAMESS calculation."; }
		}

		/// <summary>
		/// Full path of the cube generation helper, expected next to this driver's assembly.
		/// </summary>
		public string CubeGen()
		{
			var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			return Path.Combine(path, "cubegen-gamess.exe");
		}

		protected override void AddCommands(CEXML cexml) {
			// The full command set needs a 64-bit OS, a detected GAMESS and a detected MPI; "-"
			// entries act as menu separators.
			if (Get64BitOSCheck() && IsGamessInstalled() && IsMPIInstalled()) {
				cexml.AddCommand(TDriver.kMinimization);
				cexml.AddCommand(TDriver.kOptimizeToTransitionState);
				cexml.AddCommand(TDriver.kComputeProperties);
				cexml.AddCommand(TDriver.kFrequency);
				cexml.AddCommand("-");
				cexml.AddCommand(TDriver.kPredictIRRaman);
				cexml.AddCommand(TDriver.kPredictUVVis);
				cexml.AddCommand(TDriver.kPredictNMR);
				cexml.AddCommand("-");
				cexml.AddCommand(TDriver.kRunInputFile);
				cexml.AddCommand(TDriver.kCreateInputFile);
				cexml.AddCommand(TDriver.kAdvancedMode);
				cexml.AddCommand("-");
				cexml.AddCommand(TDriver.kViewOutputFile);
				cexml.AddCommand(TDriver.kParseOutputFile);
			}
			else if (alwaysShowMenus) {
				cexml.AddCommand(TDriver.kCreateInputFile);
				cexml.AddCommand(TDriver.kParseOutputFile);
				cexml.AddCommand("-");
			}
			// The install command is added in every case, so the user can always reach
			// GamessInstall.
			cexml.AddCommand(kInstallGamess);
		}

		/// <summary>
		/// Returns the $HESS group from a punch file, from the line SearchLine finds through the "
		/// $END" line, each line ending in "\n". It returns null when the file is missing or cannot
		/// be opened, when no $HESS line exists, or when the file ends before the terminator.
		/// </summary>
		private String ReadHess(String punchfile) {
			Boolean okay = false;
			String hess = null;
			if (File.Exists(punchfile)) {
				FileStream fs = HalfFileStream.OpenSharedFile(punchfile);
				if (fs != null) {
					LineReader lr = new LineReader(fs);
					String line = null;
					if (lr.SearchLine("$HESS", ref line)) {
						while (line != null) {
							hess += line + "\n";
							// Both forms are accepted because lines may keep a trailing carriage
							// return.
							if (line == " $END" || line == " $END\r") {
								okay = true;
								break;
							}
							line = lr.ReadLine();
						}
					}
					fs.Close();
				}
			}
			if (!okay)
				return null;
			return hess;
		}

		/// <summary>
		/// Rewrites the input file through a temporary copy so the $CONTRL group requests
		/// RUNTYP=RAMAN, then appends the Hessian text at the end of the file. The return value is
		/// true only when the keyword and Hessian were written; the temporary copy replaces the
		/// input in either case.
		/// </summary>
		private Boolean AddHessToInputFile(ref String hess) {
			Boolean okay = false;
			StreamReader sr = File.OpenText(InputFile());
			String tmpfile = MapFileName("tmp");
			DeleteFile(tmpfile);
			StreamWriter han = new StreamWriter(OpenForWriteText(tmpfile));
			Boolean append = false;
			while (true) {
				String line = sr.ReadLine();
				if (line == null)
					break;
				if (!append) {
					// Scanning starts at the first line that begins with " $CONTRL ", and every
					// line after it is examined.
					if (line.Length >= kCONTRL1.Length && line.Substring(0, kCONTRL1.Length) == kCONTRL1)
						append = true;
				}
				if (append) {
					String trail = null;
					// For " $CONTRL SCFTYP=RHF $END" the trail is " $END" and line becomes "
					// $CONTRL SCFTYP=RHF", so a key can be inserted before the terminator.
					int pos = line.IndexOf(kEND1);
					if (pos >= 0) {
						trail = line.Substring(pos);
						line = line.Substring(0, pos);
					}
					// When SetKeyValue reports that it set RUNTYP on this line, the rest of the
					// file is copied as is and the Hessian is appended after it.
					if (KeywordGroups.SetKeyValue(ref line, "RUNTYP", "RAMAN")) {
						han.WriteLine(line + trail);
						han.WriteLine(sr.ReadToEnd());
						han.Write(hess);
						okay = true;
						break;
					}
					else if (trail != null) {
						han.WriteLine(line + " RUNTYP=RAMAN" + trail);
						han.WriteLine(sr.ReadToEnd());
						han.Write(hess);
						okay = true;
						break;
					}
				}
				// Lines before $CONTRL, and group lines with neither a settable RUNTYP nor a
				// terminator, pass through unchanged.
				han.WriteLine(line);
			}
			han.Close();
			sr.Close();
			if (File.Exists(tmpfile)) {
				File.Copy(tmpfile, InputFile(), true);
				DeleteFile(tmpfile);
			}
			return okay;
		}

		/// <summary>
		/// Reflects only GAMESS detection; the MPI check happens in OnCompute.
		/// </summary>
		public override Boolean CanCompute {
			get { return IsGamessInstalled(); }
		}

		/// <summary>
		/// Runs a preliminary GAMESS job on the current input to obtain a Hessian in the .dat punch
		/// file, then feeds it into the input through AddHessToInputFile. It blocks until the
		/// process exits and returns false on any failure. Previous job files in the restart folder
		/// are removed both before and after the run.
		/// </summary>
		private Boolean PrepareHessian() {
			if (!isGamessx64Installed || !isMPIInstalled)
				return false;
			// A user-supplied input that already carries a terminated $HESS group needs no
			// preliminary run.
			if (isRunInputFile && (ReadHess(InputFile()) != null))
				return true;
			//Start with fresh files.
			KillExtensionProcess();
			KillFiles(false, true);
			// GAMESS writes the punch file as <JobTitle>.dat in the restart folder.
			String punchfile = TDriver.PathAppendSlash(gamessRESTARTDIRPath) + JobTitle + ".dat";
			//Gamess needs the current directory to be where the executable is.
			string cwd = Directory.GetCurrentDirectory();
			// The batch script is started with a relative name and the input copy sits in the
			// install folder, so the working directory must be the install folder; every exit path
			// below restores the previous directory.
			Directory.SetCurrentDirectory(gamessExePath);
			//Copy inp file to GAMESS path.
			if (!CopyInputToGamessPath())
			{
				Directory.SetCurrentDirectory(cwd);
				return false;
			}

			string args = null;
			SetGamessArguments(ref args);

			extensionProcess = StartExtensionProcess("cmd.exe", "/c rungms.bat " + args);
			if (extensionProcess == null)
			{
				SendError("Failed to run GAMESS", CEXML.ErrorLevel.kError);
				Directory.SetCurrentDirectory(cwd);
				return false;
			}

			// Blocking poll with no iteration updates; the preliminary run only has to finish.
			while (IsRunning())
				System.Threading.Thread.Sleep(100);

			//Restore cwd.
			Directory.SetCurrentDirectory(cwd);
			Boolean okay = false;
			if ((extensionProcess != null) && (extensionProcess.ExitCode == 0))
			{
				// With neither an output file nor a .dat file there is nothing to read, so
				// everything from this run is discarded.
				if (!ValidateGamessFiles())
				{
					//No need for any error, because we want to kill gamess process and
					//files.
					KillExtensionProcess();
					KillFiles(false, true);
					return false;
				}
				String hess = ReadHess(punchfile);
				if (hess != null) {
					// The user's input file is about to be rewritten; OnCompute restores it from
					// this backup after the main run.
					if (isRunInputFile)
						BackupInputFileTemporarily();
					okay = AddHessToInputFile(ref hess);
				}
			}
			KillExtensionProcess();
			KillFiles(false, true);
			return okay;
		}

		/// <summary>
		/// The install command is always enabled, whatever the base class would decide for a
		/// command it does not know.
		/// </summary>
		public override void UpdateCommand(IAppAgent _appAgent, String cmd, out Boolean enable, out Boolean check) {
			if (cmd == kInstallGamess) {
				enable = true;
				check = false;
				return;
			}
			base.UpdateCommand(_appAgent, cmd, out enable, out check);
		}

		public override Boolean OnComputePrepare(String cmd, IAppAgent appAgent, Messager _messager) {
			if (cmd == kParseOutputFile)
				SetReParseAndloadMinimizedModel(true);
			Boolean proceed = false;
			// The install dialog is modal and self-contained; returning false keeps OnCompute from
			// running for this command.
			if (cmd == kInstallGamess) {
				GamessInstall gi = new GamessInstall(this);
				gi.ShowDialog();
				gi.Dispose();
				return proceed;
			}
			proceed = base.OnComputePrepare(cmd, appAgent, _messager);
			return proceed;
		}
		/// <summary>
		/// Runs one job end to end: it checks the installs and parameters.gms, prepares the Hessian
		/// for Raman jobs, launches the batch script, streams iterations while it runs, and then
		/// decides success. Success needs exit code 0, an output or .dat file, and, when a runtime
		/// monitor exists, its CheckSucceeded verdict. The monitor is closed and the copied input
		/// deleted on every path past the launch.
		/// </summary>
		public override Boolean OnCompute() {
			// Close any leftover processes
			base.OnCompute();
			KillExtensionProcess();
			// Drops any monitor left from an earlier run so SendIteration creates a fresh one for
			// this job's files.
			lock (TDriver.runtimeMonitorLOCK)
				runtimeMonitor = null;
			if (!isGamessx64Installed || !isMPIInstalled) {
				SendError("Cannot launch GAMESS.", CEXML.ErrorLevel.kError);
				return false;
			}
			//Validate the GAMESS parameters file first before launching.
			if (!ValidateGamessParamFile())
				return false;
			if (!File.Exists(InputFile())) {
				SendError("Cannot create input!", CEXML.ErrorLevel.kError);
				return false;
			}
			Boolean run = false;
			if (isRunInputFile)
				run = IsInputFileForIrRamanSpectrum();
			// Raman preparation runs for a supplied input whose first non-blank line contains the
			// IR/Raman command name, or for a dialog job with RamanSpectrum among the chosen
			// properties.
			if (run || (!isRunInputFile && IsPropertyChosen(typeof(RamanSpectrum)))) {
				if (!PrepareHessian())
				{
					ComputeNotSucceed();
					return false;
				}
			}
			//Start with fresh files.
			KillFiles(false, true);
			//Gamess needs the current directory to be where the executable is.
			string cwd = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(gamessExePath);

			//Copy inp file to GAMESS path.
			if (!CopyInputToGamessPath())
			{
				Directory.SetCurrentDirectory(cwd);
				return false;
			}

			String args = null;
			SetGamessArguments(ref args);

			try
			{
				extensionProcess = StartExtensionProcess("cmd.exe", "/c rungms.bat " + args);
				if (extensionProcess == null) {
					SendError("Failed to run GAMESS", CEXML.ErrorLevel.kError);
					Directory.SetCurrentDirectory(cwd);
					return false;
				}
			}
			catch (Exception ex)
			{
				string errMessage = "Failed to run GAMESS. " + ex.Message;
				SendError(errMessage, CEXML.ErrorLevel.kError);
				Directory.SetCurrentDirectory(cwd);
				return false;
			}

			// IsRunning is checked again after the sleep so no partial read is attempted once the
			// process has exited; the final read is forced below.
			while (IsRunning())
			{
				System.Threading.Thread.Sleep(100);
				if (IsRunning()){
					SendIteration(false);
				}
			}

			//Restore cwd.
			Directory.SetCurrentDirectory(cwd);
			string msg = null;
			// Exit code 0 alone is not enough; the file check and the monitor check below can
			// still turn this false.
			Boolean okay = extensionProcess != null && extensionProcess.ExitCode == 0;
			if (okay) {
				//Send final output before fetching the final output file content.
				//This ensures any value appearing one line before the end of the final scf block is returned.
				SendIteration(true);
				//Validate output file for completeness before fetching the results.
				okay = ValidateGamessFiles();
				// runtimeMonitor can stay null only when SendIteration was never called, in which
				// case the file check decides alone.
				if (okay)
					lock (TDriver.runtimeMonitorLOCK)
					{
						if (runtimeMonitor != null)
							okay = runtimeMonitor.CheckSucceeded(out msg);
					}
			}
			if (!okay)
				ComputeNotSucceed();
			lock (TDriver.runtimeMonitorLOCK)
			{
				if (runtimeMonitor != null)
				{
					runtimeMonitor.Close(); // we're done with this regardless of what happens now, bail!
					runtimeMonitor = null;
				}
			}
			// Only the copy in the install folder is deleted here; restart-folder files stay until
			// a later KillFiles.
			KillExtensionProcess();
			//Delete the input file that was copied to the GAMESS path.
			KillGamessPathInputFile();
			// run is true only for a supplied IR/Raman input, the same case in which
			// PrepareHessian backed the input file up.
			if (run) {
				RestoreInputFileFromBackupTemp();
			}
			return okay;
		}

		/// <summary>
		/// Builds the batch script arguments. Example with JobTitle "job", version "2019.01" and
		/// maxCPU 4: "\"job.inp\" 2019.01 4 0 \"&lt;output path&gt;\"", where the 0 is added
		/// because 2019 &lt; 2020. From 2020 on the 0 is omitted.
		/// </summary>
		private void SetGamessArguments(ref string args)
		{
			int cpu = maxCPU;
			bool isVersion2020OrLater = TextParser.ToInt(gamessExeNameVersion.Substring(0, 4)) >= 2020;
			args = "\"" + JobTitle + ".inp" + "\"" + " " + gamessExeNameVersion + " " + cpu;
			//Versions before 2020 get the override argument 0.
			if (!isVersion2020OrLater)
				args += " " + "0";
			//Passing the output file ensures the pun file is still copied over to the filename base safe path correctly.
			args += " " + "\"" + OutputFile() + "\"";
		}

		private bool IsDatFileExist()
		{
			String punchfile = TDriver.PathAppendSlash(gamessRESTARTDIRPath) + JobTitle + ".dat";
			if (!File.Exists(punchfile))
				return false;
			return true;
		}

		/// <summary>
		/// Passes when either the output file or the .dat punch file exists.
		/// </summary>
		private Boolean ValidateGamessFiles()
		{
			if ((!File.Exists(OutputFile())) && !IsDatFileExist())
				return false;
			return true;
		}

		//Validate parameters.gms to make sure GAMESSDIR, RESTARTDIR, AUXDATADIR, SCRATCHDIR settings are set up properly before the actual gamess run.
		private Boolean ValidateGamessParamFile()
		{
			// Reads VARIABLE=VALUE lines from parameters.gms in the install folder. GAMESSDIR must
			// equal the install path, AUXDATADIR must equal <path>\auxdata and SCRATCHDIR must
			// equal <path>\tmp, all compared case-insensitively, while RESTARTDIR may be any
			// existing folder. Missing or mismatched settings are reported before an invalid
			// RESTARTDIR.
			string gamessParamsPath = GamessExePathWithSeparator() + kGamessParametersFile;
			if (!File.Exists(gamessParamsPath))
			{
				string strParamsUserInfo = "Cannot run GAMESS. The GAMESS config file \"parameters.gms\" was not found in the GAMESS installation path - " + gamessExePath + ".\n" +
					"Create a new txt file called \"parameters.gms\" in this directory. This file will contain information about your GAMESS setup.The format of this file is a list of variable/value pairs: <VARIABLE>=<VALUE>. " +
					"\nThe file must contain settings: GAMESSDIR, AUXDATADIR, RESTARTDIR, SCRATCHDIR\n\n" +
					"Creating the file with the parameters below that are based on the GAMESS installation path might be enough to make GAMESS work:  \n" +
					"GAMESSDIR=" + gamessExePath + "\nAUXDATADIR=" + gamessExePath + "\\auxdata\nRESTARTDIR=" + gamessExePath + "\\scr\n" +
					"SCRATCHDIR=" + gamessExePath + "\\tmp";
				SendError(strParamsUserInfo, CEXML.ErrorLevel.kError);
				return false;
			}
			try
			{
				string[] variableArray = new string[] { "GAMESSDIR", "AUXDATADIR", "RESTARTDIR", "SCRATCHDIR" };
				string strLine, strVariable, strValue;
				string variablesWithMissingValues = "", missingVariables = "";
				bool foundGamessDir = false, foundAuxDataDir = false, foundRestartDir = false, foundScratchDir = false;
				bool foundValidRestartDir = false;
				using (StreamReader strmrdr = new StreamReader(gamessParamsPath))
				{
					while ((strLine = strmrdr.ReadLine()) != null)
					{
						// Lines without "=" or starting with "=" are ignored. For
						// RESTARTDIR="C:\x\scr\" the value becomes C:\x\scr once surrounding
						// quotes and trailing backslashes are stripped.
						strLine = strLine.Trim();
						if (strLine.Contains("="))
						{
							int offset = strLine.IndexOf('=');
							if (offset > 0)
							{
								strVariable = strLine.Substring(0, offset).Trim();
								strValue = strLine.Substring(offset + 1).Trim();
								strValue = strValue.Trim('\"');
								strValue = strValue.TrimEnd('\\');
								if (strVariable.Length > 0 && strValue.Length > 0)
								{
									// Variable names match case-insensitively; names outside the
									// four required ones are skipped.
									int index = Array.IndexOf(variableArray, strVariable.ToUpper());
									if (index >= 0)
									{
										if (variableArray[index] == "GAMESSDIR")
										{
											foundGamessDir = true;
											//If the GAMESSDIR value provided in parameters.gms does not match the GAMESS executable path, we cannot continue.
											if (strValue.ToUpper() != gamessExePath.ToUpper())
											{
												variablesWithMissingValues = (variablesWithMissingValues == "" ? "GAMESSDIR" : variablesWithMissingValues + ", " + "GAMESSDIR");
											}
										}
										else if (variableArray[index] == "RESTARTDIR")
										{
											// A repeated RESTARTDIR line overrides the validity
											// flag, so the last occurrence decides whether the
											// check passes.
											foundRestartDir = true;
											//The path can be an external path - it is not always \gamess\scr.
											if (!Directory.Exists(strValue))
												foundValidRestartDir = false;
											else
											{
												foundValidRestartDir = true;
												//Set RESTARTDIR so optimization driver module picks up the right path for reading optimization coordinates.
												gamessRESTARTDIRPath = strValue;
												//Use run folder as working folder.
												workSubFolder = gamessRESTARTDIRPath;
											}
										}
										else if (variableArray[index] == "AUXDATADIR")
										{
											foundAuxDataDir = true;
											string strAuxDataDirValue = gamessExePath + "\\auxdata";
											if (strValue.ToUpper() != strAuxDataDirValue.ToUpper())
											{
												variablesWithMissingValues = (variablesWithMissingValues == "" ? "AUXDATADIR" : variablesWithMissingValues + ", " + "AUXDATADIR");
											}

										}
										else if (variableArray[index] == "SCRATCHDIR")
										{
											foundScratchDir = true;
											string strScratchDirValue = gamessExePath + "\\tmp";
											if (strValue.ToUpper() != strScratchDirValue.ToUpper())
											{
												variablesWithMissingValues = (variablesWithMissingValues == "" ? "SCRATCHDIR" : variablesWithMissingValues + ", " + "SCRATCHDIR");
											}

										}
									}
								}
							}
						}
					}
					// Each list is comma separated, e.g. "GAMESSDIR, SCRATCHDIR", and grows in the
					// fixed order GAMESSDIR, RESTARTDIR, AUXDATADIR, SCRATCHDIR.
					if (foundGamessDir == false)
					{
						missingVariables = (missingVariables == "" ? "GAMESSDIR" : missingVariables + ", " + "GAMESSDIR");
					}
					if (foundRestartDir == false)
					{
						missingVariables = (missingVariables == "" ? "RESTARTDIR" : missingVariables + ", " + "RESTARTDIR");
					}
					if (foundAuxDataDir == false)
					{
						missingVariables = (missingVariables == "" ? "AUXDATADIR" : missingVariables + ", " + "AUXDATADIR");
					}
					if (foundScratchDir == false)
					{
						missingVariables = (missingVariables == "" ? "SCRATCHDIR" : missingVariables + ", " + "SCRATCHDIR");
					}
					if (variablesWithMissingValues != "" || missingVariables != "")
					{
						string strParamsUserInfo = "Cannot run GAMESS. It seems the GAMESS config file \"" + gamessParamsPath + "\" isn't configured with the current installation path \"" + gamessExePath + "\".";
						if (variablesWithMissingValues != "")
						{
							strParamsUserInfo += "\nPlease edit this file manually and change the setting(s): " + variablesWithMissingValues + " to refer to the current installation path.";
						}
						if (missingVariables != "")
						{
							{
								strParamsUserInfo += "\nThe required setting(s) that were not found in this file: " + missingVariables;
							}
						}
						SendError(strParamsUserInfo, CEXML.ErrorLevel.kError);
						return false;
					}
					//Show RESTARTDIR error AFTER validating cases for other settings are found.
					if (!foundValidRestartDir)
					{
						string strParamsUserInfo = "RESTARTDIR value provided in \"" + gamessParamsPath + "\" is not valid. Please add a valid path. It is appropriate to use" +
							"\"RESTARTDIR=" + gamessExePath + "\\scr\"";
						SendError(strParamsUserInfo, CEXML.ErrorLevel.kError);
						return false;
					}
				}
			}
			catch (Exception e)
			{
				// Read errors are reported the same way as bad settings, and the run is refused.
				string strError = "Cannot run GAMESS. An exception was raised while validating the GAMESS config file:" + gamessParamsPath + "\n\n" + e.Message;
				SendError(strError, CEXML.ErrorLevel.kError);
				return false;
			}
			return true;
		}

		//Send output anyways even if its not a new iteration as we want controls enabled if needed.
		private void SendIteration(Boolean forcereadcoord)
		{
			// Creates the monitor on first use for this job's output and input files. Ordinary
			// calls then alternate between sending iteration info and, after that succeeds,
			// sending coordinates. With displayIteration off, the coordinate step only clears
			// readCoord. forcereadcoord sends coordinates at once.
			lock (TDriver.runtimeMonitorLOCK)
			{
				if (runtimeMonitor == null)
				{
					runtimeMonitor = new RuntimeMonitor(this, OutputFile(), InputFile());
					runtimeMonitor.AddModel = runFileAddModel;
				}
				if (runtimeMonitor.Open())
				{
					if (forcereadcoord)
					{
						if (runtimeMonitor.SendIterationCoord())
							readCoord = false;
					}
					else if (readCoord)
					{
						if (displayIteration)
						{
							if (runtimeMonitor.SendIterationCoord())
								readCoord = false;
						}
						else
							readCoord = false;
					}
					else
					{
						if (runtimeMonitor.SendIterationInfo())
							readCoord = true;
					}

				}
			}
		}

		/// <summary>
		/// Tries the MPI names in the 32-bit registry view first, then all the MPI names in the
		/// 64-bit view. It takes the first entry of the sorted list, which has the highest
		/// VersionMajor, and returns false when neither view has a complete entry.
		/// </summary>
		private Boolean ValidateMPIInstalled(ref string exeVersion, ref string displayName)
		{
			//Check for Intel MPI first, then MS-MPI under its current and old names.
			string[] displayNameCheckListInt64 = new string[] { kRegIntelMPIName };
			string[] displayNameCheckListMS64 = new string[] { kRegIntelMPIName, kRegMSMPINameSuccessor, kRegMSMPIName };

			List<PgrmRegistryInfo> regIntelMpiInfo = ValidateProgramInstallation(displayNameCheckListInt64, RegistryView.Registry32);
			if (regIntelMpiInfo != null)
			{
				exeVersion = regIntelMpiInfo[0].dispVersion;
				displayName = regIntelMpiInfo[0].displayName;
				return true;
			}
			else
			{
				//Now check for MSMPi.
				List<PgrmRegistryInfo> regMpiInfo = ValidateProgramInstallation(displayNameCheckListMS64, RegistryView.Registry64);
				if (regMpiInfo == null)
					return false;
				else
				{
					exeVersion = regMpiInfo[0].dispVersion;
					displayName = regMpiInfo[0].displayName;
					return true;
				}
			}
		}

		public Boolean IsMPIInstalled()
		{
			return isMPIInstalled;
		}
		public Boolean IsRecommendedMPIVersion()
		{
			return isRecommendedMPIVersion;
		}

		/// <summary>
		/// Combines the MPI display name and kRecommendedMPIVersion into "name (version)".
		/// </summary>
		public static string RecommendedMPIVersion()
		{
			return kRecommendedMPIVersion == null ? "" : kRegIntelMPIName + " (" + kRecommendedMPIVersion + ")";
		}

		public String MPIDisplayName()
		{
			return theMPIDisplayName;
		}

		public Boolean IsGamessInstalled()
		{
			return isGamessx64Installed;
		}

		public String GamessDisplayName()
		{
			return gamessDisplayName;
		}

		public String GamessExePathWithSeparator()
		{
			return TDriver.PathAppendSlash(gamessExePath);
		}

		/// <summary>
		/// Walks the matching uninstall entries from the highest VersionMajor down and takes the
		/// first whose folder holds a usable executable. The out values are written only when an
		/// entry is accepted, although exeVersion is changed by every probe.
		/// </summary>
		private bool IsOfficialX64GamessInstalled(ref string installLoc, ref string exeVersion, ref string displayName)
		{
			string[] displayNameCheckList = new string[] { kRegDisplayNameGAMESS20All };
			List<PgrmRegistryInfo> regGamessInfo = ValidateProgramInstallation(displayNameCheckList, RegistryView.Registry64);
			if (regGamessInfo == null)
				return false;
			foreach (PgrmRegistryInfo info in regGamessInfo)
			{
				if (CheckForGamessExecutable(ref info.installLoc, ref exeVersion) && exeVersion.Length > 0)
				{
					installLoc = info.installLoc;
					displayName = info.displayName;
					return true;
				}
			}
			return false;
		}

		//Look up installed programs in the uninstall registry entries, newest major version first.
		private List<PgrmRegistryInfo> ValidateProgramInstallation(string[] displayNameCheckList, RegistryView bitness)
		{
			// Each matched entry needs an existing InstallLocation plus DisplayVersion,
			// VersionMajor and VersionMinor values. An entry missing any of them is skipped, and
			// an entry is added at most once even if several names match. Returns null rather than
			// an empty list when nothing qualifies.
			const string uninstallKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
			List<PgrmRegistryInfo> programs = new List<PgrmRegistryInfo>();
			RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, bitness);
			foreach (string subKeyName in baseKey.OpenSubKey(uninstallKey).GetSubKeyNames())
			{
				RegistryKey programKey = baseKey.OpenSubKey(uninstallKey + "\\" + subKeyName);
				object value = programKey.GetValue("DisplayName");
				if (value == null)
					continue;
				string displayName = value.ToString();
				for (int n = 0; n < displayNameCheckList.Length; n++)
				{
					if (!displayName.Contains(displayNameCheckList[n]))
						continue;
					value = programKey.GetValue("InstallLocation");
					if (value == null)
						break;
					string installLoc = value.ToString().Trim();
					installLoc = installLoc.TrimEnd('\\');
					if (installLoc.Length <= 0 || !Directory.Exists(installLoc))
						break;
					value = programKey.GetValue("DisplayVersion");
					if (value == null)
						break;
					string dispVersion = value.ToString();
					value = programKey.GetValue("VersionMajor");
					if (value == null)
						break;
					int majorVersion = Convert.ToInt32(value.ToString());
					value = programKey.GetValue("VersionMinor");
					if (value == null)
						break;
					int minorVersion = Convert.ToInt32(value.ToString());
					// Only a display name exactly equal to the MPI name gets the version appended,
					// e.g. "<name> (2021.6.0)"; names that merely contain it are kept as they are.
					if (displayName == kRegIntelMPIName)
						displayName += " (" + dispVersion + ")";
					programs.Add(new PgrmRegistryInfo(displayName, installLoc, dispVersion, majorVersion, minorVersion));
					break;
				}
			}
			if (programs.Count == 0)
				return null;
			// Descending by VersionMajor only, so callers that take the first entry get the newest
			// major version.
			programs.Sort((x, y) => y.majorVersion.CompareTo(x.majorVersion));
			return programs;
		}

		/// <summary>
		/// Picks the executable with the highest four-digit year prefix after the first dot. E.g.
		/// "gamess.2021.1.exe" gives "2021.1" (year 2021), and "gamess.exe" gives "0000" (year 0).
		/// When years are equal, the first file keeps the slot; returns false only when no file
		/// matches.
		/// </summary>
		private bool CheckForGamessExecutable(ref string installpath, ref string finalExeNameVersion)
		{
			finalExeNameVersion = null;
			string[] versionFiles = Directory.GetFiles(installpath, "gamess*.exe");
			String[] files = versionFiles.Select(path => Path.GetFileNameWithoutExtension(path)).ToArray();
			if (files.Length == 0)
			{
				return false;
			}

			//Find the latest version (year + month).
			int latestVersion = -1, currentVersion;
			string strCurVer;
			foreach (String file in files)
			{
				int index = file.IndexOf('.');
				if (index == -1)
				{
					strCurVer = "0000";

				}
				else
				{
					strCurVer = file.Substring(index + 1);

				}
				// A suffix shorter than four characters or not numeric scores 0, so such a file is
				// still chosen when it is the only one.
				try
				{
					currentVersion = GetGamessVersion(strCurVer);
				}
				catch
				{
					currentVersion = 0;
				}
				if (currentVersion > latestVersion)
				{
					latestVersion = currentVersion;
					finalExeNameVersion = strCurVer;
				}
			}
			return (finalExeNameVersion != null);
		}

		/// <summary>
		/// Reads only the first four characters, so "2019.01" gives 2019; it throws on shorter or
		/// non-numeric text, which its caller catches.
		/// </summary>
		private int GetGamessVersion(string strGamessExe)
		{
			return int.Parse(strGamessExe.Substring(0, 4)); // if year.version must be 4 characters long
		}

		/// <summary>
		/// The job type is taken as the first non-blank line of the input file, which must contain
		/// the IR/Raman command name.
		/// </summary>
		private Boolean IsInputFileForIrRamanSpectrum() {
			String jobtype = GetInputFileJobType();
			if (jobtype != null && jobtype.Contains(TDriver.kPredictIRRaman))
				return true;
			return false;
		}

		/// <summary>
		/// Returns that line untrimmed, or null when the file is empty, blank or unreadable.
		/// </summary>
		private String GetInputFileJobType() {
			String line;
			try {
				using (var sr = new StreamReader(InputFile())) {
					while ((line = sr.ReadLine()) != null)
						if (line.Trim().Length > 0)
							break;
				}
			} catch {
				line = null;
			}
			return line;
		}

		/// <summary>
		/// Shows the options dialog in create-input mode and keeps its move and Z-matrix choices
		/// only on OK; returns null on cancel.
		/// </summary>
		protected override String CreateInput() {
			String input = null;
			Gamess g = new Gamess(this);
			g.SetJobType(TDriver.kCreateInputFile);
			g.MoveWhich = moveWhich;
			g.UseZMatrix = useZMatrix;
			if (g.ShowDialog() == DialogResult.OK) {
				moveWhich = g.MoveWhich;
				useZMatrix = g.UseZMatrix;
				input = g.Keywords;
			}
			g.Dispose();
			return input;
		}

		/// <summary>
		/// Shows the job dialog until the user cancels or picks a writable output folder that
		/// ProcessUNCPath accepts. Settings are copied back only on that accepted OK, and null is
		/// returned on cancel.
		/// </summary>
		protected override String DialogRun(String cmd) {
			// Call Dialog with necessary data
			String input = null;
			Boolean display = true;
			while (display) {
				display = false;
				Gamess g = new Gamess(this);
				g.ResultIn = workFolder;
				g.DisplayIteration = displayIteration;
				g.SendBackOutput = sendBackOutput;
				g.ShowOutput = showOutput;
				g.SetJobType(cmd);
				g.MoveWhich = moveWhich;
				g.UseZMatrix = useZMatrix;
				g.KillTemporaryFiles = killTemporaryFiles;
				if (g.ShowDialog() == DialogResult.OK) {
					workFolder = PathAppendSlash(g.ResultIn);
					if (!HalfFileStream.IsDirectoryWritable(workFolder) || !this.ProcessUNCPath()) {
						display = true;
						MessageBox.Show("Cannot write to: " + workFolder + " - select another output directory");
						continue;
					}
					moveWhich = g.MoveWhich;
					useZMatrix = g.UseZMatrix;
					displayIteration = g.DisplayIteration;
					sendBackOutput = g.SendBackOutput;
					showOutput = g.ShowOutput;
					selectedProperties = g.SelectedProperties();
					killTemporaryFiles = g.KillTemporaryFiles;
					input = g.Keywords;
				}
				g.Dispose();
			}
			return input;
		}

		#region Result

		// Virtual methods of TDriver to override

		protected override void FinalResults(CEXML results) {
			// Common result for some types of command
			if (!File.Exists(OutputFile())) {
				// Without an output file nothing else is read, and the error is added to the
				// results.
				results.AddError("Cannot locate output file!", CEXML.ErrorLevel.kError);
				return;
			}
			// Property results are read first, then the whole output is read through its own
			// reader, which is cleaned afterwards.
			ReadResults(results, 0);
			ReaderArgs args = (ReaderArgs)OpenOutputReader(OutputFile());
			ReadWholeOutput(results, args.OutStream);
			args.Clean();
		}

		/// <summary>
		/// outputStartPos is not used: each property parser reads the output from a new ReaderArgs.
		/// </summary>
		protected override void ReadResults(CEXML results, long outputStartPos) {
			// Common result for some types of command
			if (selectedProperties != null) {
				ReaderArgs args = new ReaderArgs(OutputFile());
				ParseProperties(args, results);
				args.Clean();
			}
		}

		protected override void InitProperties() {
			// Detection is retried here in case the constructor found nothing.
			if (gamessExePath == null)
				SetGamessExe();
			// Don't change the order
			properties.Add(new Minimization(this));
			properties.Add(new MullikenPopulations(this));
			properties.Add(new MullikenCharges(this));
			properties.Add(new LowdinNPopulations(this));
			properties.Add(new LowdinCharges(this));
			properties.Add(new ElectrostaticPotential(this));
			properties.Add(new ElectronDensity(this));
			properties.Add(new Dipole(this));
			properties.Add(new Polarizibility(this));
			properties.Add(new TotalEnergy(this));
			properties.Add(new PotentialEnergy(this));
			properties.Add(new KineticEnergy(this));
			properties.Add(new MolecularSurfaces(this));
			properties.Add(new MEPSurface(this));
			properties.Add(new DensitySurface(this));
			properties.Add(new SpinSurface(this));
			properties.Add(new MOSurface(this));
			properties.Add(new UVVisible(this));
			properties.Add(new Frequencies(this));
			properties.Add(new IRSpectrum(this));
			properties.Add(new RamanSpectrum(this));
			properties.Add(new ZeroPointEnergy(this));
			properties.Add(new InternalEnergy(this));
			properties.Add(new Enthalpy(this));
			properties.Add(new GibbsFreeEnergy(this));
			properties.Add(new CV(this));
			properties.Add(new CP(this));
			properties.Add(new Entropy(this));
			properties.Add(new NMRC13(this));
			properties.Add(new NMRH1(this));
			properties.Add(new CubeGen(this));
		}
		#endregion // Result


		#region Files Process

		protected override String InputFileExt {
			get { return INPUTFILEEXT; }
		}
		protected override String OutputFileExt {
			get { return OUTPUTFILEEXT; }
		}

		/// <summary>
		/// Filter pairs of description and pattern: .inp, .dat and all files.
		/// </summary>
		protected override String InputFileFilters() {
			return "*.inp|*.inp|*.dat|*.dat|All files (*.*)|*.*";
		}

		public override String InputTemplate(KeywordGroups kgs, String title) {
			return InputTemplate(kgs, title, "C1");
		}
		/// <summary>
		/// Builds the input skeleton: a "! title" line ("! [No Title]" when title is null), the
		/// keyword groups, then $DATA with [JobTitle] and [MolSpecific] placeholders around the
		/// symmetry line, which defaults to C1.
		/// </summary>
		public String InputTemplate(KeywordGroups kgs, String title, String symmetry) {
			String template = "! " + (title == null ? "[No Title]" : title) + "\n";
			template += (kgs == null ? "" : kgs.ToString());
			template += " $DATA\n[JobTitle]\n";
			template += (symmetry == null || symmetry.ToUpper() == "C1") ? "C1" : symmetry + "\n";
			template += "\n[MolSpecific]\n $END";
			return template;
		}
		/// <summary>
		/// Uses the first line of the template without its leading "!", so "! Water\n..." yields
		/// "GAMESS Job: Water". With no newline after the first character, the summary part stays
		/// empty.
		/// </summary>
		protected override String JobSummary(String inputTemplate) {
			// Use the first line of input template as Job Summary
			String summary = null;
			int cr = inputTemplate.IndexOf('\n');
			if (cr > 0)
				summary = inputTemplate.Substring(0, cr).Trim();
			if (summary != null && summary[0] == '!')
				summary = summary.Substring(1).Trim();
			return "GAMESS Job: " + summary;
		}

		/// <summary>
		/// The short sleep gives the finished process time to release its files; restart-folder
		/// files and the install-folder input copy are always removed, whatever the flags say.
		/// </summary>
		protected override void KillFiles(Boolean delInputFile, Boolean delOutputFile) {
			// Wait process release resource
			System.Threading.Thread.Sleep(200);
			if (delInputFile)
				DeleteFile(InputFile());
			if (delOutputFile)
				DeleteFile(OutputFile());
			//Restart/SCRATCH directory files should be deleted only after the runtime monitor completes extracting job information from the output file.
			KillGamessRESTARTDIRPathFiles();
			KillGamessPathInputFile();
		}

		//Delete the job's files in the RESTARTDIR folder.
		private void KillGamessRESTARTDIRPathFiles()
		{
			// Removes every <JobTitle>.* file in the restart folder; a failure is reported as a
			// warning and stops the remaining deletions.
			try
			{
				if (Directory.Exists(gamessRESTARTDIRPath))
				{
					string strFileName = JobTitle + ".*";
					foreach (string fileToDelete in Directory.GetFiles(gamessRESTARTDIRPath, strFileName))
					{
						File.Delete(fileToDelete);
					}

				}
			}
			catch (Exception e)
			{
				SendError(e.Message, CEXML.ErrorLevel.kWarning);
			}
		}

		private void KillGamessPathInputFile() {
			DeleteFile(GamessExePathWithSeparator() + JobTitle + INPUTFILEEXT);
		}

		/// <summary>
		/// Overwrites any earlier copy; any failure is reported as denied access and stops the run.
		/// </summary>
		private bool CopyInputToGamessPath()
		{
			try
			{
				File.Copy(InputFile(), GamessExePathWithSeparator() + JobTitle + INPUTFILEEXT, true);
			}
			catch
			{
				string strUserInfo = "Failed to run GAMESS because access to the GAMESS installation path \"" + gamessExePath + "\" is denied";
				SendError(strUserInfo, CEXML.ErrorLevel.kError);
				return false;
			}
			return true;
		}
		#endregion // Process

		#region Input Processing

		/// <summary>
		/// Left-justifies the number in wid characters, e.g. (2, 4) gives "2   ".
		/// </summary>
		private string ToString(int v, int wid)
		{
			return v.ToString().PadRight(wid);
		}
		/// <summary>
		/// Writes one Z-matrix line per node: a label of symbol plus ID in 10 characters, then
		/// reference zIDs with bond, angle and dihedral values. When whichMove is 0, values are
		/// written inline; otherwise they become named variables (R, A or D plus the 1-based row)
		/// whose values are listed after a blank line.
		/// </summary>
		protected override String InputZMatrix(ZMatrix zm) {
			String str = null;
			String rStr = null;
			String aStr = null;
			String dStr = null;
			for (int n = 0; n < zm.NodeCount; ++n) {
				ZMatrix.ZNode nd = zm.NthNode(n);
				// whichMove becomes 0 for a selected atom under MoveAtoms.NotSelected, or an
				// unselected atom under MoveAtoms.Selected; with MoveAtoms.None it stays -1 for
				// every atom.
				int whichMove = -1;
				if (moveWhich != MoveAtoms.None) {
					if (nd.A.Selected) {
						if (moveWhich == MoveAtoms.NotSelected)
							whichMove = 0;
					}
					else if (moveWhich == MoveAtoms.Selected)
						whichMove = 0;
				}
				Boolean mv = whichMove == 0;
				String lin = GamessSymb(nd.A).Trim() + nd.A.ID.ToString();
				if (lin.Length > 10)
					lin = lin.Substring(0, 10);
				else
					lin = lin.PadRight(10);

				if (n >= 1) {
					Atom bna = nd.BondAtom;
					double bnl = nd.BondLength;
					// Without a stored bond partner, the previous node is used and the length is
					// measured from coordinates; the angle and dihedral fallbacks below use nodes
					// n-2 and n-3 the same way.
					if (bna == null) {
						bna = zm.NthNode(n - 1).A;
						bnl = nd.A.Coordinate.DistanceTo(bna.Coordinate);
					}
					lin += bna.zID.ToString().PadLeft(5);
					if (mv)
						lin += " " + bnl.ToString("0.0000").PadLeft(10);
					else {
						// For the second node (n = 1) the name is "R2  ", and "R2  = " plus the
						// length with four decimals goes into the variable list.
						String r = "R" + ToString(n + 1, 4);
						lin += " " + r.PadLeft(10);
						rStr += r + "= " + bnl.ToString("0.0000").PadLeft(10) + "\n";
					}

					if (n >= 2) {
						Atom ana = nd.AngleAtom;
						double anl = nd.Angle;
						if (ana == null) {
							ana = zm.NthNode(n - 2).A;
							anl = XYZ.Angle(nd.A.Coordinate - bna.Coordinate, ana.Coordinate - bna.Coordinate);
						}
						lin += ana.zID.ToString().PadLeft(5);
						if (mv)
							lin += " " + anl.ToString("0.0000").PadLeft(10);
						else {
							String a = "A" + ToString(n + 1, 4);
							lin += "  " + a.PadLeft(10);
							aStr += a + "= " + anl.ToString("0.00").PadLeft(8) + "\n";
						}

						if (n >= 3) {
							Atom dna = nd.DihedralAtom;
							double dnl = nd.Dihedral;
							if (dna == null) {
								dna = zm.NthNode(n - 3).A;
								dnl = XYZ.Dihedral(nd.A.Coordinate, bna.Coordinate, ana.Coordinate, dna.Coordinate);
							}
							lin += dna.zID.ToString().PadLeft(5);
							if (mv)
								lin += " " + dnl.ToString("0.0000").PadLeft(10);
							else {
								String d = "D" + ToString(n + 1, 4);
								lin += "  " + d.PadLeft(10);
								dStr += d + "= " + dnl.ToString("0.00").PadLeft(8) + "\n";
							}
						}
					}
				}
				str += lin + "\n";
			}
			// The variable section appears only when at least one value was written as a variable;
			// its order is all R, then all A, then all D.
			if (rStr != null || aStr != null || dStr != null) {
				str += "\n";
				str += rStr;
				str += aStr;
				str += dStr;
			}
			return str + "\n";
		}

		/// <summary>
		/// Dummy atoms use the symbol X in GAMESS input.
		/// </summary>
		private String GamessSymb(Atom a) {
			String s = a.Symbol;
			if (s == "Du")	// dummy
				s = "X";
			return s;
		}

		private static Random gRand = new Random();
		/// <summary>
		/// Scales p by a random factor in [1 - range, 1 + range]; e.g. range 0.01 and NextDouble
		/// 0.25 give factor 1.005.
		/// </summary>
		private double Jiggle(double p, double range) {
			p *= 1.0 + (1.0 - 2.0 * gRand.NextDouble()) * range;
			return p;
		}

		/// <summary>
		/// One Cartesian line per non-null atom: the symbol in 10 characters, the atomic number as
		/// "6.0" padded to 5 (0.0 for unknown symbols), then X, Y and Z, each jiggled by up to 1%
		/// and written with 10 decimals in 15 characters.
		/// </summary>
		protected override String InputCartesian(Molecule mol) {
			String str = null;
			for (int n = 0; n < mol.AtomCount; ++n) {
				String lin = "";
				Atom a = mol.NthAtom(n);
				if (a != null) {
					String s = GamessSymb(a);
					lin = s.Trim();
					if (lin.Length > 10)
						lin = lin.Substring(0, 10);
					else
						lin = lin.PadRight(10);
					PeriodTable.Element elem = PeriodTable.GetElement(s);
					int zn = elem == null ? 0 : elem.AtomicNumber;
					lin += zn.ToString("0.0").PadLeft(5);
					lin += Jiggle(a.Coordinate.X, 0.01).ToString("0.0000000000").PadLeft(15);
					lin += Jiggle(a.Coordinate.Y, 0.01).ToString("0.0000000000").PadLeft(15);
					lin += Jiggle(a.Coordinate.Z, 0.01).ToString("0.0000000000").PadLeft(15);
					str += lin + "\n";
				}
			}
			return str + "\n";
		}

		#endregion Input Processing

		#region Output File Processing

		protected override TReaderArgs OpenOutputReader(String outputfile) {
			return new ReaderArgs(outputfile);
		}

		/// <summary>
		/// Returns false for reader arguments of any other type; otherwise a new Minimization reads
		/// the initial coordinates.
		/// </summary>
		protected override Boolean ReadOutputModel(TReaderArgs args, CEXML result) {
			if (!(args is ReaderArgs))
				return false;
			return new Minimization(this).ReadInitialCoordinates((ReaderArgs)args, result);
		}

		/// <summary>
		/// A fresh Minimization parses each update, so no parser state carries over between calls.
		/// </summary>
		protected override Boolean UpdateOutputModel(TReaderArgs args, CEXML result) {
			if (!(args is ReaderArgs))
				return false;
			return new Minimization(this).Reader(args, result);
		}

		#endregion Outut File Processing

		#region Keyword Template

		protected override void RunKeywordsHelpLink(out String text, out String link) {
			text = "<< Online GAMESS Keywords >>";
			link = "https://www.msg.chem.iastate.edu/gamess/GAMESS_Manual/input.pdf";
		}

		#endregion Keyword Template

		#region IDriver Members

		/// <summary>
		/// Explicit IDriver members forward straight to the TDriver implementations.
		/// </summary>
		void IDriver.About() {
			base.About();
		}

		void IDriver.About(IAppAgent agent) {
			base.About(agent);
		}

		LanveTec.EvneRex.COEA.IProperties IDriver.Properties() {
			return base.Properties();
		}

		bool IDriver.OnComputeResults(out CEXML results) {
			return base.OnComputeResults(out results);
		}

		bool IDriver.OnComputeStop() {
			return base.OnComputeStop();
		}

		#endregion
	}

	#endregion Driver
}
