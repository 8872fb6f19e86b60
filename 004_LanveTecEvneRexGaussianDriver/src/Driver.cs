/*
 * Drives the external Gaussian program as a compute driver. It finds an installation through the
 * Windows registry, offers menu commands and dialog-chosen keywords, writes geometry as Z-matrix
 * or Cartesian lines, runs the job and parses results back. OnCompute backs up the input file,
 * creates a per-job scratch folder, sets GAUSS_EXEDIR and then dispatches on the detected version.
 * The 03 path splits the input at --Link1-- lines and steps each section through a chain of link
 * executables; the 09 and 16 paths launch one executable and poll a runtime monitor. The steps
 * share scratchDir, JobTitle, selectedProperties and runtimeMonitor, so they must be called in
 * order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;

using LanveTec.EvneRex.DriverShared;
using LanveTec.EvneRex.COEA;


namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Keeps two kinds of state. The detected installation (directory, executable, app flag,
	/// version) persists. Per-run state (scratch folder, link property sets, NMR reference
	/// geometry) is reset by DialogRun, OnCompute and KillExtensionProcess before each job.
	/// </summary>
	public class Driver : TDriver, IDriver
    {
        #region local private variables and constants

        // Gaussian software executable dir and use executable
        private string gaussianExe;
        /// <summary>
        /// Folder that holds the main executable, the link executables and formchk. It is filled by
        /// FindLatestGaussianInstallation, and IsGaussianInstalled requires it to exist.
        /// </summary>
        private string gaussianDir;
        /// <summary>
        /// Set by SetGaussianApp to G64BIT or G32BIT and saved to the registry by GetGaussianDir.
        /// </summary>
        private string gaussianApp;
        /// <summary>
        /// Temporary copy of the input file, made before the run because AddFChkDirToInput rewrites
        /// the input in place. It is restored and deleted afterwards, and is null when no restore
        /// is pending.
        /// </summary>
        private string copyOfOriginalInputFile; //full path

        // true while a job is running
        private bool isRunning;

        // scratch directory of the current job, below the work folder
        private string scratchDir;

        // registered links, that should be run when -link1- specified
        private Dictionary<string, string> gaussianLinks;
        /// <summary>
        /// One property array per job section; the index matches the link counter in OnComputeG03.
        /// The 09 and 16 paths read every entry against the whole output.
        /// </summary>
        private List<TProperty[]> linkProperties;
        /// <summary>
        /// Reference geometry text for the NMR reference job. Nulling it forces a fresh one from
        /// NMRRef, and NmrRef strips its route section before use.
        /// </summary>
        private string geoTMS;

        // registry value names
        private const string kGaussianDir = "Gaussian Directory";
        private const string kGaussianExe = "Gaussian Executable";
        private const string kGaussianApp = "Gaussian Appversion";
        private const string kInstallDir = "InstallDir";

        /// <summary>
        /// Local-machine key whose subkeys are scanned for names shaped like G, two digits, any
        /// character, then .EXE.
        /// </summary>
        private const string kAppPaths = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";

        // gaussian file types
        private const string INPUTFILE = ".gjf";
        /// <summary>
        /// Extensions passed to MapFileName and used by InputFileExt and OutputFileExt; FCHKFILE
        /// names the formatted checkpoint that RegenerateFChk produces.
        /// </summary>
        private const string OUTPUTFILE = ".out";
        private const string CHKFILE = ".chk";
        private const string FCHKFILE = ".fchk";

        /// <summary>
        /// Checkpoint name found after %Chk= in a run-input-file job, or "gxx.chk" when the key has
        /// no name. Null means Gxxchkpoint falls back to JobTitle plus .chk.
        /// </summary>
        private string fCheckNameRead;

        // 32bit or 64bit
        private const string G64BIT = "64";
        private const string G32BIT = "34";

        // environment variables for running gaussian exe's
        private const string kGaussExeDir = "GAUSS_EXEDIR";
        private const string kGaussScrDir = "GAUSS_SCRDIR";

        // default gaussian link exe
        private const string L1EXE = "l1.exe";
        /// <summary>
        /// Scratch-folder file whose first line ReadLink parses to find the next link executable
        /// and its arguments.
        /// </summary>
        private const string GXXEXECDAT = "gxx-exec.dat";
        /// <summary>
        /// Per-section input written by NextLink and passed as the first argument to l1.exe.
        /// </summary>
        private const string GXXINP = "gxx.inp";
        private const string FORMCHK = "formchk.exe";

        // special jobs tag for NMR reference result
        private const string kNMRREFJOB = "~nmrref~";

        // g09 existence of this file indicates 'link' is starting
        private const string G09LINKFILE = "gxx.csg";

        /// <summary>
        /// String.Replace in AddFChkDirToInput is case-sensitive, so only this exact casing gets
        /// the scratch folder inserted.
        /// </summary>
        public const string CHKKEY = "%Chk=";
        #endregion

        /// <summary>
        /// Byte offset in the output file where the current section's text begins. OnComputeG03
        /// sets it to the current output length so parsers skip earlier sections; the 09 and 16
        /// paths use 0.
        /// </summary>
        public long outputStartPos;
        /// <summary>
        /// Counts L103 runs within a section; an iteration is sent from the second run on, so the
        /// first only increments the count.
        /// </summary>
        public int optLoopId;
        /// <summary>
        /// True for optimization routes or when runFileAddModel is set; it gates the L103 iteration
        /// reporting.
        /// </summary>
        public bool sendIterInfo;
        /// <summary>
        /// Chosen in FindLatestGaussianInstallation from the App Paths year. It selects the compute
        /// path in OnCompute, the link table in GetLinkFilename and the keyword link in
        /// RunKeywordsHelpLink.
        /// </summary>
        public enum GaussVersion
        {
        kGaussianUnknown = 0,
        kGaussian03 = 1,
        kGaussian09 = 2,
        kGaussian16 = 3
        }
        public GaussVersion kGaussianVersion;

        /// <summary>
        /// Written into the %Mem line of InputTemplate, giving "%Mem=20MW".
        /// </summary>
        public const int kMinMemoryMW = 20;

        /// <summary>
        /// Guarded by the static gG09RunTimeMonitorLOCK. DoGauss09Exe creates it; OnComputeStop
        /// closes and nulls it, which ends that method's polling loop on the next pass.
        /// </summary>
        private RuntimeMonitor gG09RunTimeMonitor;

        /// <summary>
        /// A failed registry lookup is swallowed, leaving the fields null. IsGaussianInstalled then
        /// reports false and AddCommands shows the reduced menu.
        /// </summary>
        public Driver() : base()
        {
            killTemporaryFiles = false;
            try
            {
                this.GetGaussianDir();
            }
            catch
            {
                // failed - but someone else could add it later
            }
            showOutput = true;
        }

        /// <summary>
        /// Deletes the scratch folder only when killTemporaryFiles is set, and swallows any
        /// exception so the finalizer cannot throw.
        /// </summary>
        ~Driver()
		{
			if ( scratchDir != null )
				try
				{
                    if( killTemporaryFiles )
                        Directory.Delete(scratchDir, true);
				}
				catch
				{
				}
		}

		/// <summary>
		/// "-" entries are separators. With no installation, only create and parse are offered, and
		/// only under alwaysShowMenus, followed by the buy entry.
		/// </summary>
		protected override void AddCommands(CEXML cexml)
		{
			if ( IsGaussianInstalled() )
			{
                cexml.AddCommand(kMinimization);
                cexml.AddCommand(kOptimizeToTransitionState);
                cexml.AddCommand(kComputeProperties);
                cexml.AddCommand(kFrequency);
				cexml.AddCommand("-");
                cexml.AddCommand(kPredictNMR);
                cexml.AddCommand(kPredictIRRaman);
                cexml.AddCommand(kPredictUVVis);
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
				if ( alwaysShowMenus )
				{
                    cexml.AddCommand(kCreateInputFile);
                    cexml.AddCommand(kParseOutputFile);
					cexml.AddCommand("-");
				}
				cexml.AddCommand("Buy Online or Learn More");
			}
		}

		/// <summary>
		/// Both outputs are cleared first so every path assigns them. Without an installation, only
		/// the buy, Locate, create-input and parse-output commands are enabled.
		/// </summary>
		public override void UpdateCommand(IAppAgent _appAgent, string cmd, out bool enable, out bool check)
		{
			enable = check = false;

			if ( IsGaussianInstalled() )
			{
				base.UpdateCommand(_appAgent, cmd, out enable, out check);
			}
			else
			{
				if ( cmd == "Buy Online or Learn More" || cmd == "Locate" || cmd == kCreateInputFile || cmd == kParseOutputFile )
					enable = true;
			}
		}

		/// <summary>
		/// Refreshes the requested memory before the base class prepares the run.
		/// </summary>
		public override bool OnComputePrepare(string cmd, IAppAgent appAgent, Messager messager)
		{
            this.UpdateMemory(); // update requested amount of memory
			return base.OnComputePrepare(cmd, appAgent, messager);
		}

		public override string Name
		{
			get{return "Gaussian Interface";}
		}

		public string HelpString
		{
			get{return "A Driver to drive Gaussian calculation.";}
		}

		/// <summary>
		/// Gaussian 03 gets its own keyword page; every other version, including unknown, gets the
		/// general one.
		/// </summary>
		protected override void RunKeywordsHelpLink(out string text, out string link)
		{
            if (this.kGaussianVersion == GaussVersion.kGaussian03)
            {
                text = "<< Online Gaussian 2003 Keywords >>";
                link = "http://www.gaussian.com/g_ur/g03mantop.htm";
            }
            else
            {
			    text = "<< Online Gaussian Keywords >>";
			    link = "http://gaussian.com/keywords/";
            }
		}
		
		protected override string LinkBuyOnline()
		{
			return "http://www.gaussian.com";
		}

		/// <summary>
		/// Returns null when the dialog is cancelled. The Z-matrix and move choices are kept only
		/// on OK.
		/// </summary>
		protected override string CreateInput()
		{
			string keywords = null;

			Gaussian gDialog = new Gaussian(this);
			gDialog.SetJobType(kCreateInputFile);
            gDialog.UseZMatrix = this.useZMatrix;
            gDialog.MoveWhich = this.moveWhich;
            if (gDialog.ShowDialog() == DialogResult.OK)
            {
                useZMatrix = gDialog.UseZMatrix;
                moveWhich = gDialog.MoveWhich;
                keywords = gDialog.Keywords;
            }
			gDialog.Dispose();

			return keywords;
		}

		/// <summary>
		/// Re-shows the dialog until the chosen folder is writable and ProcessUNCPath succeeds, or
		/// until the user cancels, which returns null. On OK, every dialog choice is copied back
		/// into the driver's fields.
		/// </summary>
		protected override string DialogRun(string cmd)
		{
			string keywords = null;
            bool askAgain = true;
            while (askAgain)
            {
                askAgain = false;
                Gaussian gDialog = new Gaussian(this);
                gDialog.ResultIn = workFolder;
                gDialog.DisplayIteration = this.displayIteration;
                gDialog.SendBackOutput = this.sendBackOutput;
                gDialog.ShowOutput = this.showOutput;
                gDialog.SetJobType(cmd);
                gDialog.UseZMatrix = this.useZMatrix;
                gDialog.MoveWhich = this.moveWhich;
                gDialog.KillTemporaryFiles = this.killTemporaryFiles;
                // Clearing both fields makes the next run compute a new NMR reference and create a
                // fresh scratch folder.
                geoTMS = null; // make the dialog compute a new one
                scratchDir = null;
                if (gDialog.ShowDialog() == DialogResult.OK)
                {
                    // The trailing slash lets CreateScratchDir append JobTitle directly to
                    // workFolder.
                    base.workFolder = PathAppendSlash(gDialog.ResultIn);
                    if( !HalfFileStream.IsDirectoryWritable(workFolder) ||
                        !base.ProcessUNCPath() )
                    {
                        askAgain = true;
                        System.Windows.Forms.MessageBox.Show("Cannot write to: " + this.workFolder + " - select another output directory");
                    }
                    else
                    {
                        this.useZMatrix = gDialog.UseZMatrix;
                        this.moveWhich = gDialog.MoveWhich;
                        displayIteration = gDialog.DisplayIteration;
                        this.sendBackOutput = gDialog.SendBackOutput;
                        this.showOutput = gDialog.ShowOutput;
                        selectedProperties = gDialog.SelectedProperties();
                        linkProperties = gDialog.LinkProperties();
                        this.killTemporaryFiles = gDialog.KillTemporaryFiles;
                        geoTMS = gDialog.GetTMS();
                        keywords = gDialog.Keywords;
                    }
                }
                gDialog.Dispose();
            }
			return keywords;
		}

		/// <summary>
		/// Reports this driver's own flag, not the base class process state, so the G03 link loop
		/// stops once KillExtensionProcess clears it.
		/// </summary>
		protected override bool IsRunning()
		{
			return isRunning;
		}

		/// <summary>
		/// scratchDir survives so CreateScratchDir can reuse it and the finalizer can delete it.
		/// </summary>
		protected override void KillExtensionProcess()
		{
			if ( base.IsRunning() )
				base.KillExtensionProcess();
			isRunning = false;
            geoTMS = null;
            // leave scratchDir alone
		}

		/// <summary>
		/// The formatted checkpoint is always removed, so a stale one is never parsed with new
		/// output.
		/// </summary>
		protected override void KillFiles(bool delInputFile, bool delOutputFile)
		{
			if ( delInputFile )
				TDriver.DeleteFile(InputFile());
			if ( delOutputFile )
				TDriver.DeleteFile(OutputFile());
            TDriver.DeleteFile(MapFileName(FCHKFILE));
		}

		/// <summary>
		/// Reuses the current folder while it still exists; otherwise it builds workFolder +
		/// JobTitle + "\". For example, workFolder "C:\w\" and JobTitle "h2o" give "C:\w\h2o\". The
		/// trailing backslash lets Gxxinp, Gxxdata and Gxxchkpoint append file names directly.
		/// </summary>
		private void CreateScratchDir()
		{
			if ( scratchDir == null || !Directory.Exists(scratchDir) )
			{
				scratchDir = this.workFolder + this.JobTitle + "\\";
				if ( !Directory.Exists(scratchDir) )
				{
					Directory.CreateDirectory(scratchDir);
				}
			}
		}

		/// <summary>
		/// Makes one attempt, then up to tries retries, each after sleeping sleep milliseconds.
		/// With 3 and 300 that is at most four attempts over about 900 ms. Returns null if all
		/// attempts fail.
		/// </summary>
		private FileStream OpenFileToWrite(string file, int tries, int sleep)
		{
			FileStream fs = TDriver.OpenForWriteText(file);
			int t=0;
			while ( fs == null && ++t <= tries )
			{
				System.Threading.Thread.Sleep(sleep);
				fs = TDriver.OpenForWriteText(file);
			}
			return fs;
		}

		/// <summary>
		/// Reads the next job section of the input file into gxx.inp. startLine holds the number of
		/// lines consumed; after a section it equals the line number of the --Link1-- separator
		/// that ended it. Returns false when no section follows. Exceptions are swallowed and the
		/// current result is returned.
		/// </summary>
		private bool NextLink(ref int startLine, out string jobSummary)
		{
			bool nextLink = false;
			jobSummary = null;
			if (File.Exists(InputFile()))
			{
				StreamReader sr = null;
				try
				{
					sr = File.OpenText(InputFile());
					if (sr != null)
					{
                        // Zero means the first call, so reading starts at the top with no
                        // separator expected.
                        bool linkNext = startLine == 0;
						if (!linkNext)
						{
							for (int i=0; i < startLine - 1; i++)
								sr.ReadLine();
							// Skips to the line where the previous section stopped; that line must
							// be the separator, otherwise no further section exists.
							linkNext = sr.ReadLine() == "--Link1--";
						}
						if (linkNext)
						{
							string jobContents = null;
							nextLink = true;

							string readLine = sr.ReadLine();
							startLine++;
							while (readLine != null && readLine != "--Link1--")
							{
								if (jobSummary == null)
								{
									string jobLine = readLine.TrimStart();
									// The first line starting with '#' opens the route block.
									// Route lines are joined without separators into jobSummary
									// and also copied into the section, up to the first blank
									// line.
									if (jobLine.Length > 0 && jobLine[0] == '#')
									{
										while (readLine.Trim().Length > 0)
										{
											jobSummary += readLine;
											jobContents += readLine + "\n";
											readLine = sr.ReadLine();
											startLine++;
										}
									}
								}
								jobContents += readLine + "\n";
								readLine = sr.ReadLine();
								startLine++;
							}

							// gxx.inp receives the section text up to, but excluding, the next
							// separator.
							WriteGxxinp(jobContents);
						}
					}
				}
				catch
				{
                    // ignored
				}
				if (sr != null)
					sr.Close();
			}

			return nextLink;
		}

		/// <summary>
		/// Parses the first line of gxx-exec.dat. The first quote must be at index 3 or later, and
		/// the space is searched backwards from two characters before it. For example,
		/// `C:\G\l202.exe -1 "in" "out"` has its quote at 17, the space is found at 13, exe becomes
		/// "l202.exe" and args "-1 "in" "out"". Returns false if the file is missing or empty, or
		/// either position is not found.
		/// </summary>
		private bool ReadLink(out string exe, out string args)
		{
			exe = args = null;
            if (!File.Exists(Gxxdata()))
            {
                return false;
            } 
			StreamReader sr = File.OpenText(Gxxdata());
			string line = sr.ReadLine();
			if (line != null)
				line = line.Trim();
			sr.Close();

			if (line == null || line.Length == 0 )
				return false;

			int quotePos = line.IndexOf('"');
			if (quotePos < 3)
				return false;

			int spacePos = line.LastIndexOf(' ', quotePos - 2);
			if (spacePos < 0)
				return false;

			exe = Path.GetFileName(line.Substring(0, spacePos).Trim());
			args = line.Substring(spacePos).Trim();

			return true;
		}

		/// <summary>
		/// Runs each input section in turn. The first link program of each section is l1.exe; after
		/// each one, the next program comes from ReadLink. An NMR reference job may be inserted
		/// before a section: doingNmrRef stays true after the reference run, so the next loop pass
		/// skips NextLink and restores the saved title, route and gxx.inp contents. Returns the
		/// result of the last section run, and stops at the first failure.
		/// </summary>
		private bool OnComputeG03()
		{
			bool bJobSucceed = false;

			this.outputStartPos = 0L;

			int link = 0;

			int dataLine = 0;
			string jobSummary = null;
			bool doingNmrRef = false;

			string jobsave = null, zsave= null;
			string jobnmrref = null;

			// The doingNmrRef operand comes first so the real section that follows a reference job
			// runs without reading a new section.
			while (doingNmrRef || NextLink(ref dataLine, out jobSummary))
			{
				// Sends an empty message to separate sections after the first.
				if (link != 0)
					SendMessage("");

				if (doingNmrRef)
				{
					doingNmrRef = false;
					this.JobTitle = jobsave;
					jobSummary = jobnmrref;
					WriteGxxinp(zsave);
				}
				else
				{
					// The section's property set is selected before the NMR test because
					// IsPropertyChosen reads selectedProperties.
					if (linkProperties != null && linkProperties.Count > link)
						selectedProperties = linkProperties[link];

					// A reference job is needed only when the route contains NMR and proton or
					// carbon-13 shifts are requested.
					doingNmrRef = jobSummary != null &&
						KeywordGroups.FindKey(jobSummary.ToUpper(),"NMR") > 0 &&
						(IsPropertyChosen(typeof(NMRH1)) || IsPropertyChosen(typeof(NMRC13)) );

					if ( doingNmrRef )
					{
						jobnmrref = jobSummary;
						// The route reused for the reference run drops Geom and Guess; its
						// geometry comes from geoTMS through NmrRef instead.
						jobSummary = KeywordGroups.RemoveKeyword(jobSummary, "Geom");
						jobSummary = KeywordGroups.RemoveKeyword(jobSummary, "Guess");

						if (geoTMS == null)
						{
							NMRRef nr = new NMRRef(this);
							geoTMS = nr.Geometry();
						}

						// Without a geometry or a route, the reference is abandoned and the
						// section runs with its original route.
						if (geoTMS == null || jobSummary == null)
						{
							doingNmrRef = false;
							jobSummary = jobnmrref;
							SendError("No NMR reference!", CEXML.ErrorLevel.Error);
						}
						else if (NMRGetSavedRef(jobSummary,ref gNmrRefH1,ref gNmrRefC13))
						{
							doingNmrRef = false;
							jobSummary = jobnmrref;
							SendMessage(">> Saved " + NMRRefMsg(gNmrRefH1, gNmrRefC13));
						}
						else
						{
							// Saves the title and the section text in zsave, then runs the
							// reference job under the kNMRREFJOB title with its own gxx.inp.
							jobsave = this.JobTitle;
							this.JobTitle = kNMRREFJOB;
							zsave = ReadGxxinp();
							WriteGxxinp(jobSummary + "\n" + NmrRef());
							SendMessage(">> NMR Reference: " + jobSummary);
							KillFiles(false, true);
						}
					}
				}

				if ( !doingNmrRef )
					SendMessage( (link + 1).ToString() + ") " + (link == 0 ? "Gaussian Job: " : "Link1: ") + jobSummary);

				// Output accumulates across sections, so parsing begins at the current length. For
				// example, if earlier sections wrote 50000 bytes, this section is parsed from byte
				// 50000.
				outputStartPos = HalfFileStream.GetFileLength(OutputFile());

				string exe = null, prevExe = L1EXE;
				// Arguments for l1.exe: the quoted gxx.inp path, the quoted output path and the
				// executable folder.
				string args = "\"" + Gxxinp() + "\" \"" + OutputFile() + "\" /exedir=" + "\"" + this.gaussianDir + "\"";
				this.sendIterInfo = this.runFileAddModel || KeywordGroups.FindKey(jobSummary.ToLower(),"opt") > 0;
				this.optLoopId = 0;
				// Ends when isRunning is cleared by a stop, when ReadLink names the program that
				// just ran, or when gxx-exec.dat cannot be parsed. DoGaussLink always returns
				// true, so it never ends the loop.
				while (isRunning && exe != prevExe && DoGaussLink(prevExe, args))
				{
                    // Each L103 run after the first sends the current iteration; the first only
                    // increments the counter.
                    if (this.sendIterInfo && prevExe.ToUpper() == "L103.EXE")
                    {
                        if (optLoopId > 0)
                        {
                            SendIteration(outputStartPos);
                        }
                        ++optLoopId;
                    }
					exe = prevExe;
					if (!ReadLink(out prevExe, out args))
						break;
				}

				// The section counts as successful only if the last link process exists and exited
				// with code 2048.
				bJobSucceed = extensionProcess != null && extensionProcess.ExitCode == 2048;

				if( bJobSucceed )
				{
                    if (!doingNmrRef)
                    {
                        SendIteration(outputStartPos);
                    }
				}
				else
				{
                    this.ComputeNotSucceed();
				}

                // disable property generation
                lock (TDriver.runtimeMonitorLOCK)
                {
                    // The monitor is closed and nulled after each section so SendIteration builds
                    // a new one for the next.
                    if (runtimeMonitor != null)
                    {
                        runtimeMonitor.Close();
                        runtimeMonitor = null;
                    }
                }

                // A failed section stops the remaining sections, and the method returns false.
                if (!bJobSucceed)
                    break;

				// After a reference run, the proton and carbon-13 reference values are read, saved
				// under the stripped route, and its input and output files are deleted.
				if (doingNmrRef)
				{
					gNmrRefH1 = gNmrRefC13 = 0.0;
					gNmrRefH1 = NMRReadResult("1H NMR Spectrum");
					gNmrRefC13 = NMRReadResult("13C NMR Spectrum");
                    this.NMRSaveRef(jobSummary, gNmrRefH1, gNmrRefC13);
                    KillFiles(true, true);

					// message what we got
					this.SendMessage(NMRRefMsg(gNmrRefH1, gNmrRefC13));
				}
				else
				{
                    // Results for a real section are parsed with that section's own property set
                    // and sent as a separate message.
                    if (linkProperties != null && linkProperties.Count > link)
                    {
                        CEXML results = this.CreateCEXML();
                        selectedProperties = linkProperties[link];
                        ReadResults(results, outputStartPos);
                        selectedProperties = null;
                        messager.SendMsg(results);
                    }
					// Only real sections advance the counter, so the linkProperties index skips
					// reference runs.
					link++;
				}
			}

			return bJobSucceed;
		}

        /// <summary>
        /// Rewrites every %Chk= in the input file to point into scratchDir; for example,
        /// "%Chk=h2o.chk" becomes "%Chk=" + scratchDir + "h2o.chk". In run-input-file mode, it
        /// first records the checkpoint name from the first line starting with the key. On any IO
        /// error, it reports the file and returns false.
        /// </summary>
        private bool AddFChkDirToInput()
        {
            bool success = true;

            StreamReader sr = null;
            StreamWriter sw = null;

            // Null tells Gxxchkpoint that no user name was found, so it uses JobTitle plus .chk.
            fCheckNameRead = null; // set this to NULL to know if the .fchk file has been set explictly by user

            try
            {
                sr = new StreamReader(this.InputFile());
                string inputFile = sr.ReadToEnd();
                sr.Close();
                sr = null;

                if (isRunInputFile)  // if the job is set as "run input file" 
                {
                    string[] oneLine = inputFile.Split('\n');
                    foreach (string s in oneLine)
                    {
                        s.Trim();
                        if (s.StartsWith(CHKKEY) == true)
                        {
                            fCheckNameRead = s.Substring(CHKKEY.Length).Trim();
                            if (fCheckNameRead != "" )
                            {
                                break;
                            }
                            // An empty name after the key is recorded as "gxx.chk".
                            fCheckNameRead = "gxx.chk";
                            break;
                        }
                    }
                }

                inputFile = inputFile.Replace(CHKKEY, CHKKEY + scratchDir);  // place the checkpoint file in the scratch directory

                sw = new StreamWriter(InputFile());
                sw.Write(inputFile);
                sw.Close();
                sw = null;
            }
            catch (Exception)
            {
                this.SendMessage("Failed to edit: " + this.InputFile());
                success = false;
            }

            if (sr != null)
            {
                sr.Close();
            }
            if (sw != null)
            {
                sw.Close();
            }
            return success;
        }
        /// <summary>
        /// Runs the whole input with the 16 executable in one process. It refuses when a matching
        /// process already runs or when an old output file cannot be deleted. On success, it sends
        /// the final iteration and parses every linkProperties set against the whole output from
        /// position 0.
        /// </summary>
        private bool OnComputeG16()
        {
            if (!AddFChkDirToInput()) // Force the location of the chkfile to a unique folder for each job (fixes Gaussian 16W 'Internal file type inconsistency' problem in GaussView)
                return false;

            // At present only support one gaussian instance at a time.
            if (TRuntimeMonitor.GetProcesses(new string[] { "^g16w" }).Count > 0)
            {
                SendMessage("Gaussian 16 is already running - only one instance permitted");
                return false;
            }

            // With version 16, gaussianExe is the file name taken from App Paths, so this is the
            // full path of the main executable.
            string exe = TDriver.PathAppendSlash(this.gaussianDir) + this.gaussianExe;
            string inputFile = InputFile();
            string outputFile = OutputFile();

            // Deleting the old output means parsing from position 0 sees only this run.
            if (File.Exists(outputFile))
            {
                try
                {
                    File.Delete(outputFile);
                }
                catch
                {
                    SendMessage("Output file " + outputFile + " is locked by another process");
                    return false;
                }
            }

            // Produces -INP="<input>" -OUT="<output>" -RUN.
            string arglist = "-INP=\"" + inputFile + "\"" + " -OUT=\"" + outputFile + "\"" + " -RUN";

            this.outputStartPos = 0L;
            bool bJobSucceed = DoGauss09Exe(exe, arglist);

            if (bJobSucceed)
            {
                this.SendIteration(this.outputStartPos);

                // disable property generation
                lock (TDriver.runtimeMonitorLOCK)
                {
                    if (runtimeMonitor != null)
                    {
                        runtimeMonitor.Close();
                        runtimeMonitor = null;
                    }
                }

                // Each property set is read from the same output and sent as its own results
                // message.
                if (linkProperties != null)
                {
                    foreach (TProperty[] props in linkProperties)
                    {
                        CEXML results = this.CreateCEXML();
                        selectedProperties = props;
                        ReadResults(results, this.outputStartPos);
                        selectedProperties = null;
                        messager.SendMsg(results);
                    }
                }
            }
            else
            {
                this.ComputeNotSucceed();
            }
            return bJobSucceed;
        }
        

		/// <summary>
		/// Same flow as OnComputeG16 except for the executable and the process pattern; the two
		/// must be changed together.
		/// </summary>
		private bool OnComputeG09()
		{
            if (!AddFChkDirToInput()) // Force the location of the chkfile to a unique folder for each job (fixes Gaussian 09W 'Internal file type inconsistency' problem in GaussView)
                return false;

            // At present only support one gaussian instance at a time.
            if( TRuntimeMonitor.GetProcesses(new string[] { "^g09w" }).Count > 0 )
            {
                SendMessage("Gaussian 09 is already running - only one instance permitted");
                return false;
            }

			string exe = TDriver.PathAppendSlash(this.gaussianDir) + this.gaussianExe;
			string inputFile = InputFile();
            string outputFile= OutputFile();

            if( File.Exists(outputFile) )
            {
                try
                {
                    File.Delete(outputFile);
                }
                catch
                {
                    SendMessage("Output file " + outputFile + " is locked by another process");
                    return false;
                }
            }

			string arglist = "-INP=\"" + inputFile + "\"" + " -OUT=\"" + outputFile + "\"" + " -RUN";

			this.outputStartPos = 0L;
			bool bJobSucceed = DoGauss09Exe(exe, arglist);

			if ( bJobSucceed )
			{
                this.SendIteration(this.outputStartPos);

                // disable property generation
                lock (TDriver.runtimeMonitorLOCK)
                {
                    if (runtimeMonitor != null)
                    {
                        runtimeMonitor.Close();
                        runtimeMonitor = null;
                    }
                }

                if (linkProperties != null)
                {
					foreach(TProperty[] props in linkProperties)
					{
						CEXML results = this.CreateCEXML();
						selectedProperties = props;
						ReadResults(results, this.outputStartPos);
						selectedProperties = null;
						messager.SendMsg(results);
					}
                }
			}
			else
			{
                this.ComputeNotSucceed();
			}
			return bJobSucceed;
		}

        //---------------------------------------------------
        // function: OnCompute
        // description: calculating Gaussian
        public override bool OnCompute()
		{
			// Sequence: clear old processes, delete the old output, back up the input, create the
			// scratch folder, set GAUSS_EXEDIR, run the version path, then restore the input.
			// Returns false when the input file is missing or the version is unknown.
			base.OnCompute();

			bool bJobSucceed = false;

			KillExtensionProcess();
			if (File.Exists(InputFile()))
			{
				isRunning = true;
                // Removes only the output; the input is still needed.
                KillFiles(false, true);

                // The backup is made only when the input is kept, because AddFChkDirToInput edits
                // it in place and the original is restored afterwards.
                if (!killInputFile)
                {
                    try
                    {
                        this.copyOfOriginalInputFile = Path.GetTempFileName();
                        StreamReader inStream = new StreamReader(this.InputFile());
                        string inputFileContents = inStream.ReadToEnd();
                        inStream.Close();
                        StreamWriter outStream = new StreamWriter(this.copyOfOriginalInputFile);
                        outStream.Write(inputFileContents);
                        outStream.Close();

                        FileInfo fi = new FileInfo(this.copyOfOriginalInputFile);
                        if (fi.IsReadOnly == false)
                        {
                            // The temporary copy is made read-only while the job runs.
                            fi.IsReadOnly = true; // to alert user
                        }
                    }
                    catch (System.Exception)
                    {
                        this.SendMessage("Failed to create input backup: " + this.copyOfOriginalInputFile);
                    }
                }

				CreateScratchDir();

                lock (TDriver.runtimeMonitorLOCK)
                {
                    // Nulling the monitor makes the first SendIteration create a new one for this
                    // run.
                    runtimeMonitor = null;
                }

                // _putenv changes this process's environment, which child processes inherit; it is
                // only called when the value differs from gaussianDir.
                string s = System.Environment.GetEnvironmentVariable(kGaussExeDir);
                if ( s == null || s != gaussianDir )
				{
					WinAPIs._putenv(kGaussExeDir + "=" + gaussianDir);
				}
                // An unknown version runs nothing, and the result stays false.
                switch (this.kGaussianVersion)
                {
                    case GaussVersion.kGaussian03:
                        bJobSucceed = OnComputeG03();
                        break;
                    case GaussVersion.kGaussian09:
                        bJobSucceed = OnComputeG09();
                        break;
                    case GaussVersion.kGaussian16:
                        bJobSucceed = OnComputeG16();
                        break;
                    default:
                        break;
                }
			}

            // Runs whatever the outcome, clearing isRunning and geoTMS.
            this.KillExtensionProcess();

            // Writes the backup back over the edited input, then deletes the backup. Any error is
            // swallowed, which leaves the backup in place.
            if (!this.killInputFile && this.copyOfOriginalInputFile != null)
            {
                try
                {
                    StreamReader inStream = new StreamReader(this.copyOfOriginalInputFile);
                    string inputFileContents = inStream.ReadToEnd();
                    inStream.Close();
                    StreamWriter outStream = new StreamWriter(this.InputFile());
                    outStream.Write(inputFileContents);
                    outStream.Close();
                    outStream.Dispose();

                    FileInfo fi = new FileInfo(this.copyOfOriginalInputFile);
                    // The read-only flag is cleared so the temporary copy can be deleted.
                    if (fi.IsReadOnly == true)
                    {
                        fi.IsReadOnly = false;
                    }

                    TDriver.DeleteFile(this.copyOfOriginalInputFile);
                    this.copyOfOriginalInputFile = null;
                }
                catch (System.Exception)
                {
                }
            }

			return bJobSucceed;
		}

		/// <summary>
		/// Kills every process whose main-module path matches an .exe in the top level of
		/// gaussianDir. Any exception, such as one when reading a module path, ends the scan
		/// without a message. Then it closes both monitors; nulling gG09RunTimeMonitor ends
		/// DoGauss09Exe's polling loop.
		/// </summary>
		public bool OnComputeStop()
		{
            try
            {
                string[] exeFiles = System.IO.Directory.GetFiles(this.gaussianDir, "*.exe", System.IO.SearchOption.TopDirectoryOnly);
                foreach (string exeFile in exeFiles)
                {
                    string procName = System.IO.Path.GetFileNameWithoutExtension(exeFile);
                    Process[] parallelProcs = Process.GetProcessesByName(procName);
                    if( parallelProcs.Length > 0 )
                    {
                        foreach(Process parallelProc in parallelProcs)
                        {
                            if( parallelProc.MainModule.FileName == exeFile )
                            {
                                parallelProc.Kill();
                            }
                        }
                    }
                }
            }
            catch
            {
                // nothing
            }
            lock (TDriver.runtimeMonitorLOCK)
            {
                if (runtimeMonitor != null)
                {
                    runtimeMonitor.Close();
                    runtimeMonitor = null;
                }
            }

            lock (gG09RunTimeMonitorLOCK)
            {
                if (gG09RunTimeMonitor != null)
                {
                    gG09RunTimeMonitor.Close();
                    gG09RunTimeMonitor = null;
                }
            }

			return base.OnComputeStop();
		}

		/// <summary>
		/// Returns geoTMS with everything up to and including the first blank line after its '#'
		/// route line removed, prefixed by a newline. For example, "#p hf\n\nT\n\n0 1\n..." becomes
		/// "\nT\n\n0 1\n...", so route + "\n" + result yields route, blank line, title. Text with
		/// no '#' line, or no blank line after it, is returned unchanged.
		/// </summary>
		private string NmrRef()
		{
			string ref_tms = geoTMS;

			TextReader rt = new StringReader(ref_tms);
			string line = rt.ReadLine();
			while(line != null)
			{
				line = line.Trim();
				if(line.Length > 0 && line[0] == '#')
				{
					line = rt.ReadLine();
					while(line != null)
					{
						line = line.Trim();
						if(line.Length == 0)
						{
							ref_tms = "\n" + rt.ReadToEnd();
							break;
						}
						line = rt.ReadLine();
					}
					break;
				}
	
				line = rt.ReadLine();
			}
			rt.Close();

			return ref_tms;
		}

		/// <summary>
		/// Produces the formatted checkpoint by running formchk on the scratch checkpoint and
		/// waiting for it to finish. Succeeds only if the new file then exists. Returns false when
		/// there is no checkpoint; an exception shows a message box and sends a fatal error.
		/// </summary>
		private bool RegenerateFChk()
		{
			bool success = false;

			string fchkFname = MapFileName(FCHKFILE);
			// The old file is deleted first so a leftover one cannot make the existence test pass.
			TDriver.DeleteFile(fchkFname);

			if( File.Exists(Gxxchkpoint()) && !File.Exists(fchkFname) )
			{
                string chkPath = Gxxchkpoint();
                
				try
				{
                    Process proc = StartExtensionProcess(TDriver.PathAppendSlash(gaussianDir) + FORMCHK, "\"" + chkPath + "\" \"" + fchkFname + "\"");
					if( proc != null )
					{
						proc.WaitForExit();
						success = File.Exists(fchkFname);
                        proc.Close();
                        proc.Dispose();
                        proc = null;
					}
				}
				catch // work around the Gaussian guess/formchk bug & report the issue to the user
				{
                    string errMsg = "Chem3D could not parse the calculation results in" + chkPath;
                    System.Windows.Forms.MessageBox.Show(errMsg, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                    this.SendError(errMsg, CEXML.ErrorLevel.Fatal);
				}
			}

			return success;
		}

        /// <summary>
        /// Creates the shared monitor lazily under the lock, points it at startOutputPos, and sends
        /// status only if Open succeeds. Coordinates go out only when iterations are displayed or
        /// the model is added; iteration info is always sent.
        /// </summary>
        public void SendIteration(long startOutputPos)
        {
            lock (TDriver.runtimeMonitorLOCK)
            {
                if (runtimeMonitor == null)
                {
                    runtimeMonitor = new RuntimeMonitor(this, OutputFile(), InputFile());
                    runtimeMonitor.AddModel = this.runFileAddModel;
                }
                if (runtimeMonitor.Open())
                {
                    ((RuntimeMonitor)runtimeMonitor).SetOutputStartPos(startOutputPos);
                    if (this.displayIteration || runtimeMonitor.AddModel)
                    {
                        runtimeMonitor.SendIterationCoord();
                    }
                    runtimeMonitor.SendIterationInfo();
                }
            }
        }
		
		//
		// name of the embedded link description resource
	    //
		private string GetLinkFilename()
		{
            // Picks the embedded link-description resource for the detected version; an unknown
            // version leaves the name null.
            string linkFilename = null;
            switch (this.kGaussianVersion)
            {
                case GaussVersion.kGaussian03:
                    linkFilename = GetType().Assembly.GetName().Name + ".GuassLinks.txt";
                    break;
                case GaussVersion.kGaussian09:
                    linkFilename = GetType().Assembly.GetName().Name + ".GuassLinks09.txt";
                    break;
                case GaussVersion.kGaussian16:
                    linkFilename = GetType().Assembly.GetName().Name + ".GuassLinks16.txt";
                    break;
                default:
                    break;
            }
            return linkFilename;
        }

        //
        // get gaussian link program full path
        //
        public string GaussLink(string linkexe)
        {
            string name;
            string link;

            // The table is loaded once per instance and never reloaded, even if the version
            // changes later.
            if (gaussianLinks == null)
            {
                gaussianLinks = new Dictionary<string, string>();
                string linkFile = GetLinkFilename();
                StreamReader srLinks = new StreamReader(GetType().Assembly.GetManifestResourceStream(linkFile));
                link = srLinks.ReadLine();
                while (link != null && link.Length > 0)
                {
                    int delim = link.IndexOf(' ');
                    // Each line splits at its first space into a key and a description, and
                    // loading stops at the first empty line. A line without a space, or a repeated
                    // key, throws here.
                    gaussianLinks.Add(link.Substring(0, delim), link.Substring(delim + 1));
                    link = srLinks.ReadLine();
                }
            }

            // Keys are matched after upper-casing and removing ".EXE", so "l101.exe" looks up
            // "L101". Returns null when the name is absent.
            name = linkexe.ToUpper().Replace(".EXE", "");
            return gaussianLinks.TryGetValue(name, out link) ? link : null;
        }

        /// <summary>
        /// Static, so one lock covers the monitor field of every Driver instance.
        /// </summary>
        private static object gG09RunTimeMonitorLOCK = new object();

        /// <summary>
        /// Runs the main 09 or 16 executable with scratchDir as the working directory. It polls the
        /// monitor once a second until the monitor is null or reports false, then waits for exit.
        /// Success requires a clean poll and exit code 0. Returns false if the process never
        /// started.
        /// </summary>
        private bool DoGauss09Exe(string exe, string args)
        {
            SendStatus(exe + " in process: ");
            string currdir = Directory.GetCurrentDirectory();
            // SetCurrentDirectory affects the whole process, so relative file names anywhere
            // resolve in scratchDir until it is restored below.
            Directory.SetCurrentDirectory(scratchDir);

            optLoopId = 0;

            bool success = false;

            extensionProcess = StartExtensionProcess(exe, args, false, true);

            // create a runtime monitor
            if (extensionProcess != null)
            {
                lock (gG09RunTimeMonitorLOCK)
                {
                    // Created under the lock so OnComputeStop sees either no monitor or a complete
                    // one.
                    gG09RunTimeMonitor = new RuntimeMonitor(extensionProcess, this, InputFile(), OutputFile(), InputFile());
                }

                bool monitorFailed = false;

                try
                {
                    bool monitoring = true;
                    while (monitoring)
                    {
                        System.Threading.Thread.Sleep(1000); // do nothing, but allow OS to gives us more CPU

                        lock (gG09RunTimeMonitorLOCK)
                        {
                            // A null monitor, set by OnComputeStop, ends the loop just like a
                            // false result.
                            monitoring = gG09RunTimeMonitor != null && gG09RunTimeMonitor.g09RunTimeMonitor();
                        }
                    }
                }
                catch (System.Exception)
                {
                    monitorFailed = true;
                }

                // wait for exit (if not already done)
                extensionProcess.WaitForExit();
                // If the monitor threw, the result stays false even when the exit code was 0.
                if (!monitorFailed)
                    success = extensionProcess != null && extensionProcess.ExitCode == 0;
            }

            lock (gG09RunTimeMonitorLOCK)
            {
                if (gG09RunTimeMonitor != null)
                {
                    gG09RunTimeMonitor.Close();
                    gG09RunTimeMonitor = null;
                }
            }

            // Restores the working directory on every path after a start attempt.
            Directory.SetCurrentDirectory(currdir);

            return success;
        }

		private bool DoGaussLink(string exe, string args)
		{
			// Drops the last four characters, so "l101.exe" is shown as "L101 in process: "
			// followed by its description from GaussLink.
			string procname = exe.Length > 4 ? exe.Substring(0, exe.Length - 4) : exe;
			SendStatus(procname.ToUpper() + " in process: " + GaussLink(exe));
			string currdir = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(scratchDir);
			// Runs in scratchDir, where gxx.inp and gxx-exec.dat are found, and blocks until the
			// link exits.
			extensionProcess = StartExtensionProcess( TDriver.PathAppendSlash(gaussianDir) + exe, args);
			if (extensionProcess != null)
			{
				extensionProcess.WaitForExit();
			}
			Directory.SetCurrentDirectory(currdir);
			// Always true, so the caller relies on isRunning, a repeated program or ReadLink to
			// stop.
			return true;
		}

        protected override string InputFileExt
        {
            get { return INPUTFILE; }
        }

        protected override string OutputFileExt
        {
            get { return OUTPUTFILE; }
        }

        /// <summary>
        /// No summary is produced for Gaussian inputs.
        /// </summary>
        protected override string JobSummary(string inputTemplate)
		{
			return null;
		}


		// create input file template
		public override string InputTemplate(KeywordGroups kgs, string title)
		{
			// [JobTitle] and [MolSpecific] stay as placeholders. With null kgs, title "x" and
			// maxCPU 4, the result is "%Chk=[JobTitle].chk\n%Mem=20MW\n%NProcShared=4\n# \n\nx\n\n
			// 0  1\n[MolSpecific]\n\n". A null title becomes "[No Title]".
			return
				"%Chk=" + "[JobTitle]" + CHKFILE +
				"\n" + "%Mem=" + kMinMemoryMW + "MW" +
                "\n" + "%NProcShared=" + this.maxCPU +
				"\n" + (kgs == null ? "# \n" : kgs.ToString()) +
				"\n" + (title == null ? "[No Title]" : title) +
				"\n\n 0  1\n[MolSpecific]\n\n";
		}

		/// <summary>
		/// Dummy atoms "Du" are written as "X"; every other symbol passes through.
		/// </summary>
		private string GaussSymb(string symb)
		{
			return symb == "Du" ? "X" : symb;
		}

		/// <summary>
		/// Left-aligns the number, for example ToString(3, 4) gives "3   ".
		/// </summary>
		private string ToString(int v, int wid)
		{
			return v.ToString().PadRight(wid);
		}

		/// <summary>
		/// Writes one line per node: the symbol padded to 3, then for node i (from 0) the bond
		/// reference with Ri+1, the angle reference with Ai+1 from the third node, and the dihedral
		/// reference with Di+1 from the fourth. Values appear below in a Variables section, then a
		/// Constants section; each section is written only if it has entries. An empty matrix
		/// returns null.
		/// </summary>
		protected override string InputZMatrix(ZMatrix zm)
		{
			string vars = null, vara = null, vard = null;
			string cons = null, cona = null, cond = null;

			string input = null;
			for (int i=0; i < zm.NodeCount; i++)
			{
				ZMatrix.ZNode node = zm.NthNode(i);
				int move = -1;
				// A node's values go to Constants when its selection state matches moveWhich;
				// otherwise, and under kNoMove, they go to Variables.
				if ( this.moveWhich != MoveAtoms.kNoMove )
				{
					if ( node.A.Selected )
					{
						if ( this.moveWhich == MoveAtoms.kMoveSelected )
							move = 0;
					}
					else
					{
						if ( this.moveWhich == MoveAtoms.kMoveUnselected )
							move = 0;
					}
				}
                string isLine = GaussSymb(node.A.Symbol).PadRight(3);
				bool bMove = move == 0;

				if ( i >= 1 )
				{
					Atom atom1 = node.BondAtom;
					double length1 = node.BondLength;
					// With no stored bond atom, the previous node is used and the length is
					// measured from the coordinates; the angle and dihedral fall back the same way
					// to nodes i-2 and i-3.
					if ( atom1 == null )
					{
						atom1 = zm.NthNode(i-1).A;
						length1 = node.A.Coordinate.DistanceTo(atom1.Coordinate);
					}
					isLine += atom1.zID.ToString().PadLeft(5);
					string rs = "R" + ToString(i + 1, 4);
					isLine += "  " + rs;
					string rrs = rs + "= " + length1.ToString("0.0000").PadLeft(10) + "\n";
					// For example, a length of 1.09 on the third node gives "R3   =     1.0900".
					if (bMove)
						cons += rrs;
					else
						vars += rrs;

					if ( i >= 2 )
					{
						Atom atom2 = node.AngleAtom;
						double angle = node.Angle;
						if ( atom2 == null )
						{
							atom2 = zm.NthNode(i-2).A;
							angle =
								XYZ.Angle(node.A.Coordinate - atom1.Coordinate,
								atom2.Coordinate - atom1.Coordinate);
						}
						isLine += atom2.zID.ToString().PadLeft(5);
						rs = "A" + ToString(i + 1, 4);
						isLine += "  " + rs;
						rrs = rs + "= " + angle.ToString("0.00").PadLeft(8) + "\n";
						if (bMove)
							cona += rrs;
						else
							vara += rrs;

						if ( i >= 3 )
						{
							Atom atom3 = node.DihedralAtom;
							double dihedral = node.Dihedral;
							if ( atom3 == null )
							{
								atom3 = zm.NthNode(i-3).A;
								dihedral =
									XYZ.Dihedral(node.A.Coordinate, atom1.Coordinate,
										atom2.Coordinate, atom3.Coordinate);
							}
							isLine += atom3.zID.ToString().PadLeft(5);
							rs = "D" + ToString(i + 1, 4);
							isLine += "  " + rs;
							rrs = rs + "= " + dihedral.ToString("0.00").PadLeft(8) + "\n";
							if (bMove)
								cond += rrs;
							else
								vard += rrs;
						}
					}
				}

				input += isLine + "\n";
			}

			if (vars != null || vara != null || vard != null)
			{
				input += "  Variables:\n";
				input += vars;
				input += vara;
				input += vard;
			}
			if (cons != null || cona != null || cond != null)
			{
				input += "  Constants:\n";
				input += cons;
				input += cona;
				input += cond;
			}

			return input;
		}

		protected override string InputCartesian(Molecule mol)
		{
			// One line per non-null atom: symbol, a flag, and X, Y, Z with four decimals, each
			// padded to 15. A molecule with no atoms returns null.
			string input = null;
			for (int i=0; i < mol.AtomCount; i++)
			{
				Atom a = mol.NthAtom(i);
				if ( a != null )
				{
					// The flag is "-1" when the atom's selection state matches moveWhich, and " 0"
					// otherwise or under kNoMove.
					string freeze = " 0";
					if ( this.moveWhich != MoveAtoms.kNoMove )
					{
						if ((this.moveWhich == MoveAtoms.kMoveUnselected &&
								!a.Selected) ||
								(this.moveWhich == MoveAtoms.kMoveSelected &&
										a.Selected))
							freeze = "-1";
					}
					string isLine = GaussSymb(a.Symbol);
					isLine.PadRight(3);
					isLine += " " + freeze + " ";
					isLine += a.Coordinate.X.ToString("0.0000").PadLeft(15);
					isLine += a.Coordinate.Y.ToString("0.0000").PadLeft(15);
					isLine += a.Coordinate.Z.ToString("0.0000").PadLeft(15);
					input += isLine + "\n";
				}
			}

			return input;
		}


        protected void GetGaussianDir()
        {

            // If the current fields do not describe an installation, it searches App Paths. It
            // saves the directory, executable and app flag only when the result is a valid
            // installation.
            RegControl reg = new RegControl(Name);

            if (IsGaussianInstalled() == false)
            {
                FindLatestGaussianInstallation();
            }

            if (IsGaussianInstalled())
            {
                reg.SaveValue(null, kGaussianDir, this.gaussianDir);
                reg.SaveValue(null, kGaussianExe, this.gaussianExe);
                reg.SaveValue(null, kGaussianApp, this.gaussianApp);
            }
        }

        /// <summary>
        /// Requires the activation check, the folder and the executable together. Directory.Exists
        /// returns false for a null path, so fields that were never set report not installed.
        /// </summary>
        private bool IsGaussianInstalled()
        {
            return IsEvneRexProfessionalActivated() &&
                Directory.Exists(gaussianDir) &&
                File.Exists(TDriver.PathAppendSlash(gaussianDir) + this.gaussianExe);
        }

        public override bool CanCompute
        {
            get { return this.IsGaussianInstalled(); }
        }

        /// <summary>
        /// Path of cubegen.exe inside the installation folder; whether the file exists is not
        /// checked.
        /// </summary>
        public string CubeGen()
        {
           return Path.Combine(this.gaussianDir, "cubegen.exe");
        }

        /// <summary>
        /// Picks the newest existing App Paths entry by the two-digit year in its name. Digits
        /// below 80 map to 20xx and the rest to 19xx, and only years up to 2016 count. For example,
        /// G16W.EXE gives 2016 and version 16, G09W.EXE gives 2009 and version 09, and G98W.EXE
        /// gives 1998 and version 03. G20W.EXE gives 2020 and is skipped, and a year of 00 is
        /// skipped as zero.
        /// </summary>
        private void FindLatestGaussianInstallation()
        {
            RegTool softwareKey = new RegTool();
            if (softwareKey.OpenLocalMachine(kAppPaths, false))
            {
                string[] subKeyNames = softwareKey.SubKeyNames();
                int appCount = subKeyNames == null ? 0 : subKeyNames.Length;
                if (appCount > 0)
                {
                    int latestAppYear = 0;
                    string latestApp = null;
                    for (int i = 0; i < appCount; ++i)
                    {
                        string subKeyName = subKeyNames[i];
                        string subKeyNameUC = subKeyName.ToUpper();
                        // Example: "G09W.EXE" has length 8, starts with G, has digits at positions
                        // 1 and 2, and ends with ".EXE".
                        if (subKeyNameUC.Length == 8 &&
                            subKeyNameUC[0] == 'G' &&
                            subKeyNameUC.Substring(4,4) == ".EXE" &&
                            char.IsDigit(subKeyNameUC[1]) &&
                            char.IsDigit(subKeyNameUC[2])
                            )
                        {
                            RegTool subKey = softwareKey.OpenSubKey(subKeyName);
                            if (subKey != null)
                            {
                                string appPath = subKey.ReadValue(null);
                                subKey.Close();

                                if (File.Exists(appPath))
                                {
                                    // The key's default value must name an existing file before
                                    // its year counts.
                                    int appYear = TextParser.ToInt(subKeyNameUC.Substring(1, 2));
                                    if (appYear != 0)
                                    {
                                        if (appYear < 80)
                                        {
                                            appYear += 2000;
                                        }
                                        else
                                        {
                                            appYear += 1900;
                                        }
                                        if (appYear > latestAppYear && appYear <= 2016)
                                        {
                                            latestApp = appPath;
                                            latestAppYear = appYear;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (latestApp != null)
                    {
                        this.gaussianDir = Path.GetDirectoryName(latestApp);
                        // Versions up to 2003 run through the link chain, so the executable
                        // becomes l1.exe rather than the App Paths file.
                        if (latestAppYear <= 2003)
                        {
                            this.gaussianExe = Driver.L1EXE;
                            this.kGaussianVersion = GaussVersion.kGaussian03;
                            SetGaussianApp(@"SOFTWARE\Gaussian, Inc.\Gaussian 03W");
                        }
                        else if (latestAppYear <= 2009)
                        {
                            this.gaussianExe = Path.GetFileName(latestApp);
                            this.kGaussianVersion = GaussVersion.kGaussian09;
                            SetGaussianApp(@"SOFTWARE\Gaussian, Inc.\Gaussian 09W");
                        }
                        else
                        {
                            this.gaussianExe = Path.GetFileName(latestApp);
                            this.kGaussianVersion = GaussVersion.kGaussian16;
                            SetGaussianApp(@"SOFTWARE\Gaussian, Inc.\Gaussian 16W");
                        }
                    }
                }
                softwareKey.Close();
            }
        }

        /// <summary>
        /// Defaults to G32BIT. If the given key has a Serial subkey with a non-empty "Serial No.",
        /// its second character decides the flag.
        /// </summary>
        private void SetGaussianApp(string gRegPath)
        {

            RegTool gaussKey = new RegTool();
            string gLicKey = null;

            //Default to 32bit
            gaussianApp = G32BIT;

            // the second character of the serial number marks a 64 bit installation
            if (gaussKey.OpenLocalMachine(gRegPath, false))
            {
                RegTool subKey;
                if ((subKey = gaussKey.OpenSubKey("Serial")) != null)
                {
                    gLicKey = subKey.ReadValue("Serial No.");

                    if (gLicKey.Length > 0)
                    {
                        if (gLicKey.Substring(1, 1) == "d")
                        {
                            gaussianApp = G64BIT;
                        }
                        else
                        {
                            gaussianApp = G32BIT;
                        }
                    }

                }

            }

        }

		protected override void ReadResults(CEXML results, long outputStartPos)
		{
            // With no properties selected there is nothing to parse, and no formatted checkpoint
            // is made.
            if (selectedProperties == null)
                return;
			// Properties are parsed only after a fresh formatted checkpoint has been produced.
			if (RegenerateFChk())
			{
                ReaderArgs args = new ReaderArgs(OutputFile(), MapFileName(FCHKFILE));
                // Moving the start position makes parsers see only the current section's output.
                if (args.OutStream.BaseStream is HalfFileStream)
                    ((HalfFileStream)args.OutStream.BaseStream).StartPos = outputStartPos;

				ParseProperties(args, results);

                args.Clean();
			}
		}

        /// <summary>
        /// Reads properties from the start of the output, then hands the whole output to
        /// ReadWholeOutput.
        /// </summary>
        protected override void FinalResults(CEXML results)
        {
            this.ReadResults(results, 0L);
            ReaderArgs args = (ReaderArgs)OpenOutputReader(this.OutputFile());
            ReadWholeOutput(results, args.OutStream);
            args.Clean();
        }

        protected override TReaderArgs OpenOutputReader(String outputfile)
        {
            return new ReaderArgs(outputfile, null);
        }

        /// <summary>
        /// Tries the minimization reader first and falls back to the last coordinates in the
        /// output; any other argument type returns false.
        /// </summary>
        protected override bool ReadOutputModel(TReaderArgs args, CEXML result)
		{
            ReaderArgs gArgs = args as ReaderArgs;
            if (gArgs == null)
                return false;
            return
                new Minimization(this).Reader(args, result) ||
				RuntimeMonitor.ReadLastCoord(gArgs.OutStream,result);
		}
		
		/// <summary>
		/// Registers every property this driver can report, each constructed with this driver.
		/// </summary>
		protected override void InitProperties()
		{
            this.properties.Add(new NMRC13(this));
            this.properties.Add(new NMRH1(this));
            this.properties.Add(new SCFEnergy(this));
            this.properties.Add(new RMSForce(this));
            this.properties.Add(new Dipole(this));
            this.properties.Add(new Charges(this));
            this.properties.Add(new ElectronDensity(this));
            this.properties.Add(new MolecularSurfaces(this));
            this.properties.Add(new SpinDensity(this));
            this.properties.Add(new HyperfineCouplingConstants(this));
			this.properties.Add(new Polarizability(this));
			this.properties.Add(new HyperPolarizability(this));
			this.properties.Add(new IonizationPotential(this));
            this.properties.Add(new MolecularVolume(this));
            this.properties.Add(new UVVisible(this));
            this.properties.Add(new ThermodynamicEnergy(this));
			this.properties.Add(new HeatCapacity(this));
			this.properties.Add(new Entropy(this));
            this.properties.Add(new ZeroPointEnery(this));
            this.properties.Add(new MolecularMass(this));
			this.properties.Add(new IRSpectrum(this));
			this.properties.Add(new RamanSpectrum(this));
            this.properties.Add(new Frequencies(this));
            this.properties.Add(new Minimization(this));
            this.properties.Add(new OptimizeToTS(this));
			this.properties.Add(new CubeGen(this));
		}

		/// <summary>
		/// Dialog filter pairs of description and pattern: "*.gjf|*.gjf|All files (*.*)|*.*".
		/// </summary>
		protected override string InputFileFilters()
		{
			return "*" + INPUTFILE + "|*" + INPUTFILE + "|" + "All files (*.*)" + "|*.*";
		}

		/// <summary>
		/// Fills the dialog lists from the configuration. Methods are split from the job's map
		/// entry. Basis sets, solvents and solvent models each get kNone at index 0 followed by the
		/// configured entries, so two solvents give an array of three, and none gives one.
		/// </summary>
		internal void GetMethods(string job, out string[] methods,
			out string[] basissets, out string[] solventmodels,
			out string[] solvents)
		{
			methods = null;
            basissets = null;
			solventmodels = null;
			solvents = null;

            string[] solventS;
            string[] solventMS;
			Dictionary<string, string> jobMethodMap = new Dictionary<string,string>();
			PairList<string, string> basisSetList = new PairList<string, string>();
            Link1.ReadGaussConfig(typeof(Driver), jobMethodMap, basisSetList, out solventMS, out solventS);
    		string strMethods = jobMethodMap[job];
			if(strMethods != null)
				methods = TextParser.Split(strMethods, Link1.kValueSeparator);
			// The extra slot holds kNone; the configured keys are copied from index 1.
			basissets = new string[basisSetList.Count + 1];
			basissets[0] = Link1.kNone;
			basisSetList.Keys.CopyTo(basissets, 1);
			solvents = new string[solventS == null ? 1 : solventS.Length + 1];
			solvents[0] = Link1.kNone;
			if (solventS != null)
				solventS.CopyTo(solvents, 1);
			solventmodels = new string[solventMS == null ? 1 : solventMS.Length + 1];
			solventmodels[0] = Link1.kNone;
			if (solventMS != null)
				solventMS.CopyTo(solventmodels, 1);
		}

		#region gaussian files

		// gaussian input file
		private string Gxxinp() {return scratchDir + GXXINP;}

		/// <summary>
		/// The scratch-folder path of gxx-exec.dat, read by ReadLink.
		/// </summary>
		private string Gxxdata()
		{
			return scratchDir + GXXEXECDAT;
		}

		/// <summary>
		/// Uses the user's checkpoint name only in run-input-file mode when one was found;
		/// otherwise it uses JobTitle plus .chk. Both live in scratchDir, where AddFChkDirToInput
		/// redirected the checkpoint.
		/// </summary>
		private string Gxxchkpoint()
		{
            if( isRunInputFile == true && this.fCheckNameRead != null && this.fCheckNameRead != "")  // if the job is set as "run input file" and names its own checkpoint file
            {
                return scratchDir + this.fCheckNameRead;   // use the user's filename
            }
            else
            {
			    return scratchDir + this.JobTitle + CHKFILE;  // use the auto-generated filename
            }
		}
		
		/// <summary>
		/// Returns null when the file cannot be opened.
		/// </summary>
		private string ReadGxxinp()
		{
			string s = null;
			HalfFileStream fs = HalfFileStream.OpenSharedFile(Gxxinp());
			if ( fs != null )
			{
				StreamReader sr = new StreamReader(fs);
				s = sr.ReadToEnd();
				sr.Close();
				fs.Close();
			}
			return s;
		}

		/// <summary>
		/// Uses up to three retries 300 ms apart; returns false when the file never opens.
		/// </summary>
		private bool WriteGxxinp(string s)
		{
			FileStream fs = OpenFileToWrite(Gxxinp(), 3, 300);
			if ( fs != null )
			{
				StreamWriter sw = new StreamWriter(fs);
				sw.Write(s);
				sw.Close();
				fs.Close();
			}
			return fs != null;
		}
        #endregion

        //
        // on g09 "gxx.csg" file changed (job link changed)
        //
        private void OnG09CsgFileChanged(object sender, FileSystemEventArgs e)
        {
            // The relative name resolves against the current directory, which DoGauss09Exe sets to
            // scratchDir. The first line is the name of the current link program.
            StreamReader sr = File.OpenText(G09LINKFILE);
            string exe = sr.ReadLine();
            if (exe != null)
                exe = exe.Trim();
            sr.Close();

            { // print out on the screen
                string procname = exe.Length > 4 ? exe.Substring(0, exe.Length - 4) : exe;
                SendStatus(procname.ToUpper() + " in process: " + GaussLink(exe));
            }

            // link given
            // check if want to catch iteration status
            if (sendIterInfo && exe.ToUpper() == "L103.EXE")
            {
                // Same L103 counting as the G03 loop: each run after the first sends the current
                // iteration.
                if (optLoopId > 0)
                {
                    SendIteration(outputStartPos);
                }
                ++optLoopId;
            }
        }

        /// <summary>
        /// Static, so the last proton and carbon-13 reference values are shared by all instances.
        /// OnComputeG03 overwrites them after a reference run or from a saved reference.
        /// </summary>
        public static double gNmrRefH1 = 0.0;
        public static double gNmrRefC13 = 0.0;

        #region overrides from IDriver inherit

        // implement the interface required methods
        void IDriver.About()
        {
            // These explicit interface members only forward to the base implementations.
            base.About();
        }

        void IDriver.About(IAppAgent agent)
        {
            base.About(agent);
        }

        IProperties IDriver.Properties()
        {
            return base.Properties();
        }

        /// <summary>
        /// results is cleared first so it is assigned even if the base call fails.
        /// </summary>
        bool IDriver.OnComputeResults(out CEXML results)
        {
            results = null;
            return base.OnComputeResults(out results);
        }

        #endregion
	}
}
