/*
 * Shows a small window that reports a docking job's state from a lock file, and turns a finished
 * docking log (.dlg) into a timestamped result directory. prepareResult drives the work: it finds
 * the receptor file, creates the directory and copies the inputs into it. parseDLGFile then yields
 * the log's DOCKED records, rewriting ATOM lines with a per-model group tag through the shared
 * modelGroup dictionary and the static currentModel. createSYBLMOL2files writes one mol2 file per
 * model from a JSON template, and parseDLGRecordsForLigandDetails writes the per-model energies to
 * DockingDetails.json. Last, a batch file runs summarize_docking.py, whose output summarizeResult
 * reads back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Linq;
using System.Web.Script.Serialization;
using System.Drawing;

namespace LanveTec
{
    public class AutoDockResults : AutoDock
    {
        /// <summary>
        /// Maps a script file name to its quoted full path; a name stays mapped to "" until the
        /// AutoDockTools_PATH setter finds the file.
        /// </summary>
        private Dictionary<string, string> pythonScripts = new Dictionary<string, string>();
        private IContainer components;
        public Button buttonBrowseHistory;
        public TextBox textHistoryPath;
        public Button buttonStatusResult;
        public Label label1;
        public MaskedTextBox maskedTBWorkingDir;
        private Button buttonKillJob;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        public StatusStrip statusStrip_AutodockResults;
        private ToolStripStatusLabel toolStripStatusLabel1;
        /// <summary>
        /// Backing field for Chem3DStatusFlag; nothing in this class reads it.
        /// </summary>
        private int _chem3DStatusFlag;

        public string workingDir;
        /// <summary>
        /// Set by CreateResultDir; the target of every copy and generated file, and the working
        /// directory of StartScriptProcess.
        /// </summary>
        public string resultDirectory;
        public string status;
        /// <summary>
        /// Full path to python.exe, or null when setPythonPath finds no installation.
        /// </summary>
        private string python;
        private string adt_PATH;
        public DefinedGroups namedGroups;
        public List<string> groupLabels;
        public LigandsEnergy lE;
        public string resSummary = "";
        /// <summary>
        /// Static, so it is shared by every instance; setNumericGroupIfAtom sets it on each MODEL
        /// line and modAtomRecord reads it for the ATOM lines that follow.
        /// </summary>
        private static string currentModel;
        /// <summary>
        /// Model number text to group tag text, e.g. "1" to "101"; recreated empty on each
        /// parseDLGFile call and filled as its query is enumerated.
        /// </summary>
        private Dictionary<string, string> modelGroup;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The result button starts disabled, and only the Load handler enables
        /// it. Of the buttons, only the kill button gets a Click handler here.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonStatusResult = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.maskedTBWorkingDir = new System.Windows.Forms.MaskedTextBox();
            this.textHistoryPath = new System.Windows.Forms.TextBox();
            this.buttonBrowseHistory = new System.Windows.Forms.Button();
            this.buttonKillJob = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.statusStrip_AutodockResults = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.statusStrip_AutodockResults.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStatusResult
            // 
            this.buttonStatusResult.Enabled = false;
            this.buttonStatusResult.Location = new System.Drawing.Point(54, 65);
            this.buttonStatusResult.Name = "buttonStatusResult";
            this.buttonStatusResult.Size = new System.Drawing.Size(100, 25);
            this.buttonStatusResult.TabIndex = 0;
            this.buttonStatusResult.Text = "Prepare Result";
            this.buttonStatusResult.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Working Directory:";
            // 
            // maskedTBWorkingDir
            // 
            this.maskedTBWorkingDir.Location = new System.Drawing.Point(10, 39);
            this.maskedTBWorkingDir.Name = "maskedTBWorkingDir";
            this.maskedTBWorkingDir.ReadOnly = true;
            this.maskedTBWorkingDir.Size = new System.Drawing.Size(250, 20);
            this.maskedTBWorkingDir.TabIndex = 2;
            // 
            // textHistoryPath
            // 
            this.textHistoryPath.Location = new System.Drawing.Point(6, 39);
            this.textHistoryPath.Name = "textHistoryPath";
            this.textHistoryPath.ReadOnly = true;
            this.textHistoryPath.Size = new System.Drawing.Size(250, 20);
            this.textHistoryPath.TabIndex = 4;
            // 
            // buttonBrowseHistory
            // 
            this.buttonBrowseHistory.Location = new System.Drawing.Point(156, 65);
            this.buttonBrowseHistory.Name = "buttonBrowseHistory";
            this.buttonBrowseHistory.Size = new System.Drawing.Size(100, 25);
            this.buttonBrowseHistory.TabIndex = 5;
            this.buttonBrowseHistory.Text = "Browse Results";
            this.buttonBrowseHistory.UseVisualStyleBackColor = true;
            // 
            // buttonKillJob
            // 
            this.buttonKillJob.Location = new System.Drawing.Point(160, 65);
            this.buttonKillJob.Name = "buttonKillJob";
            this.buttonKillJob.Size = new System.Drawing.Size(100, 25);
            this.buttonKillJob.TabIndex = 7;
            this.buttonKillJob.Text = "Kill Job";
            this.buttonKillJob.UseVisualStyleBackColor = true;
            this.buttonKillJob.Click += new System.EventHandler(this.buttonKillJob_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonKillJob);
            this.groupBox1.Controls.Add(this.maskedTBWorkingDir);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.buttonStatusResult);
            this.groupBox1.Location = new System.Drawing.Point(10, 9);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(269, 103);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Docking Job Status";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.buttonBrowseHistory);
            this.groupBox2.Controls.Add(this.textHistoryPath);
            this.groupBox2.Location = new System.Drawing.Point(317, 9);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(269, 103);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Previous Results";
            // 
            // statusStrip_AutodockResults
            // 
            this.statusStrip_AutodockResults.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip_AutodockResults.Location = new System.Drawing.Point(0, 126);
            this.statusStrip_AutodockResults.Name = "statusStrip_AutodockResults";
            this.statusStrip_AutodockResults.Size = new System.Drawing.Size(599, 22);
            this.statusStrip_AutodockResults.TabIndex = 12;
            this.statusStrip_AutodockResults.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // AutoDockResults
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(599, 148);
            this.Controls.Add(this.statusStrip_AutodockResults);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.Name = "AutoDockResults";
            this.Text = "AutoDock Results";
            this.Load += new System.EventHandler(this.AutoDockResults_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.statusStrip_AutodockResults.ResumeLayout(false);
            this.statusStrip_AutodockResults.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Setting the install root resolves each script already registered in pythonScripts
        /// against its Utilities24 folder. So the keys must be added before this setter runs.
        /// </summary>
        public string AutoDockTools_PATH
        {
            get { return adt_PATH; }
            set
            {
                adt_PATH = value;
                string errF = "";
                // With the default root this gives "<ProgramFiles>\MGLTools
                // 1.5.4\MGLToolsPckgs\AutoDockTools\Utilities24\", with a trailing separator so a
                // file name can be appended.
                string chekPath = adt_PATH + "\\MGLToolsPckgs\\AutoDockTools\\Utilities24\\";
                bool allScriptsfilesFound = true;
                List<string> foundScripts = new List<string>();
                foreach (string ptFile in pythonScripts.Keys)
                {
                    if (File.Exists(chekPath + ptFile))
                    {
                        errF += ptFile + " : found at " + chekPath + ptFile + " \r\n\r\n";
                        foundScripts.Add(ptFile);
                    }
                    else
                    {
                        allScriptsfilesFound = false;
                        errF += ptFile + ": not found.\r\n";
                    }
                }
                // One missing script is enough for the warning; scripts that were found are still
                // updated below.
                if (!allScriptsfilesFound)
                {
                    this.toolStripStatusLabel1.Text = "Script files missing. Please install Autodock Tools.";
                }
                foreach (string fname in foundScripts)
                {
                    // Quoted so that spaces in Program Files survive when the path is written into
                    // a batch command line.
                    pythonScripts[fname] = "\"" + chekPath + fname + "\"";
                }
            }
        }

        /// <summary>
        /// Plain storage; setting it has no side effect in this class.
        /// </summary>
        public int Chem3DStatusFlag
        {
            get { return _chem3DStatusFlag; }
            set { _chem3DStatusFlag = value; }
        }
        public AutoDockResults()
        {
            // Runs before InitializeComponent, passing both window titles this program uses for
            // status and results to closeForm.
            closeForm("AutoDock Status");
            closeForm("AutoDock Results");
            InitializeComponent();
            python = setPythonPath();
            // "python.exe" is appended directly, so setPythonPath must return a folder ending in a
            // path separator.
            if (python != null)
                python += "python.exe";
            else
            {
                MessageBox.Show("Please install python 2.5", "Error");
                // Closing is deferred to Load because a form cannot close itself from inside its
                // constructor.
                this.Load += (sender, e) => this.Close();
            }
            // Registered before the next line on purpose: the AutoDockTools_PATH setter only
            // resolves keys that already exist.
            pythonScripts["summarize_docking.py"] = "";
            string progfiles = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
            AutoDockTools_PATH = progfiles + "\\MGLTools 1.5.4";
        }
        /// <summary>
        /// Runs a batch file in resultDirectory and blocks the UI thread until it exits. If Start
        /// throws, the unstarted Process is returned without waiting.
        /// </summary>
        public Process StartScriptProcess(string batFile, bool showruntimemsg)
        {

            Process proc = new Process();

            proc.StartInfo.FileName = batFile;
            proc.StartInfo.WorkingDirectory = resultDirectory;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            // Output redirection needs UseShellExecute false. Without it the shell-execute default
            // applies, where WindowStyle rather than CreateNoWindow hides the window.
            if (showruntimemsg)
            {
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.RedirectStandardOutput = true;
            }
            try
            {
                proc.Start();
            }
            catch (Exception ex)
            {
                string err = ex.Message;
                return proc;
            }
            proc.WaitForExit();
            return proc;
        }
        /// <summary>
        /// Reads the lock file written for a running job and sets the buttons and label to match;
        /// any exception is swallowed and leaves the form as designed.
        /// </summary>
        private void AutoDockResults_Load(object sender, EventArgs e)
        {
            try
            {
                #region work on lock file part
                //check where the autodock is running 
                if (File.Exists(lockFilePath))
                {
                    this.workingDir = parseLockFile("Path");
                    this.status = parseLockFile("Status");
                    this.maskedTBWorkingDir.Text = workingDir;
                    label1.ForeColor = Color.Black;
                    int autoDockPID;
                    bool isADRunning = true;
                    // An unparsable or zero PID leaves autoDockPID at 0, so isADRunning stays true
                    // and only the Status field decides.
                    int.TryParse(this.parseLockFile("Autodock-PID"), out autoDockPID);
                    if (autoDockPID > 0)
                    {
                        isADRunning = processRunning(autoDockPID);

                    }

                    // A job counts as finished when the lock says Done or when its recorded
                    // process is gone. The lock file is then deleted, so a later Load shows "No
                    // docking job running currently".
                    if (status == "Done" || !isADRunning)
                    {
                        this.buttonStatusResult.Text = "Prepare Results";
                        this.buttonStatusResult.Enabled = true;
                        label1.ForeColor = Color.Red;
                        this.label1.Text = "Docking job completed:";
                        this.buttonKillJob.Enabled = false;
                        File.Delete(lockFilePath);
                    }
                    else if (status == "Running")
                    {
                        label1.ForeColor = Color.Red;
                        this.label1.Text = "Docking job is currently running.";
                    }
                }
                else
                {
                    this.buttonStatusResult.Enabled = true;
                    this.buttonKillJob.Enabled = false;
                    label1.ForeColor = Color.Red;
                    this.label1.Text = "No docking job running currently";
                }
                #endregion

            }
            catch (Exception ex)
            {
                string err = ex.Message;

            }
        }

        // this function reads the summary of results written by the python script
        // and stores it in a string.
        public string summarizeResult(string rDir)
        {
            // The name "summary_of_results_1.0" is the output file that summarize_docking.py
            // writes into the result directory.
            string summarypath = Path.Combine(rDir, "summary_of_results_1.0");
            try
            {
                resSummary = File.ReadAllText(summarypath);
                return resSummary;
            }
            catch
            { return ""; }
        }

        #region ParseResults
        /// <summary>
        /// Takes a .dlg path and returns the new result directory, or "" on any failure. The status
        /// label shows the step that failed. Steps run in this order: receptor lookup, directory
        /// creation, copying, mol2 generation, energy JSON, summary script, lock file removal.
        /// </summary>
        public string prepareResult(string file)
        {

            string aResultFile = "";
            string aRecptFilePath = "";
            string aNamedGroupFileName = "NamedGroups.json";

            //copy the selected docking result, the receptor file and
            //the namedGroupFile to the created directory.

            try
            {
                if (File.Exists(file))
                {
                    string currentDirectory = Path.GetDirectoryName(file);
                    string fileName = Path.GetFileNameWithoutExtension(file);
                    //Get the receptor file
                    aRecptFilePath = GetReceptorFile(fileName, currentDirectory);
                    // A missing receptor stops the work before any directory is created.
                    if (aRecptFilePath == null)
                    {
                        toolStripStatusLabel1.Text = "Could not find the receptor file in " + currentDirectory + ".";
                        return "";
                    }

                    //create the result directory			
                    try
                    {
                        CreateResultDir(fileName, currentDirectory);
                        toolStripStatusLabel1.Text = "Creating result directory, " + resultDirectory;
                    }
                    catch
                    {
                        toolStripStatusLabel1.Text = "Could not create directory in " + currentDirectory;
                        return "";
                    }

                    // Returns the path of the copied log inside resultDirectory, so every later
                    // step works on the copy, where the template and group files were also copied.
                    aResultFile = copyFilesToResultDir(file, aNamedGroupFileName, aRecptFilePath);

                    if (aResultFile == null)
                    {
                        return "";
                    }
                }

                //parse the dlg file to seperate each models/ligands and partition them as per
                //their RMSD Cluster number.
                toolStripStatusLabel1.Text = "Parsing the result file" + aResultFile + "...";
                string dlgFileName = Path.GetFileNameWithoutExtension(aResultFile);
                // Equals resultDirectory after a successful copy; createSYBLMOL2files looks for
                // Mol2Template.json here.
                string curFileLoc = Path.GetDirectoryName(aResultFile);

                IEnumerable<string> modelCollection = parseDLGFile(aResultFile);
                if (modelCollection != null)
                {
                    //convert model records to mol2 files.
                    toolStripStatusLabel1.Text = "Generating ligand pdb files...";

                    bool filesCreated;
                    // This and parseDLGRecordsForLigandDetails each enumerate the deferred query,
                    // so the log is processed twice. The ContainsKey check in
                    // setNumericGroupIfAtom keeps the second pass from adding groups twice.
                    filesCreated = createSYBLMOL2files(modelCollection, dlgFileName, curFileLoc);

                    if (!filesCreated)
                    {
                        return "";
                    }
                    // A model number missing from modelGroup throws inside this call, and the
                    // outer catch then returns "".
                    parseDLGRecordsForLigandDetails(modelCollection, dlgFileName, curFileLoc);
                }
                //Run python script and store the summary in one of the directory		
                toolStripStatusLabel1.Text = "Summarizing docking results...";
                string summarizeRes = summarizeDockingScript(aResultFile);
                // Waits for the script, so the summary file exists before this method returns.
                this.StartScriptProcess(summarizeRes, false);


                if (File.Exists(lockFilePath))
                {
                    File.Delete(lockFilePath);
                }


                toolStripStatusLabel1.Text = "Importing docking results to the model window...";
            }
            catch
            { return ""; }
            return resultDirectory;
        }

        /// <summary>
        /// Copies the log (required), then the receptor, template and named-group files (each
        /// skipped if absent). File.Copy does not overwrite, so an existing destination fails the
        /// step. Returns the copied log path, or null after setting the status label.
        /// </summary>
        private string copyFilesToResultDir(string file, string ngFileName, string receptorFile)
        {
            string mol2TemplateFile = "Mol2Template.json";
            string dlgFileName = Path.GetFileName(file);
            string destFileName = Path.Combine(resultDirectory, dlgFileName);

            toolStripStatusLabel1.Text = "Copying necessary files to the new directory.";

            //copy named group json file
            string srcNgFileName = "";
            srcNgFileName = System.IO.Path.GetDirectoryName(file) + "\\" + ngFileName;
            string destNgFileName = "";
            destNgFileName = System.IO.Path.Combine(resultDirectory, ngFileName);

            //Copy mol2 template file
            string srcMol2 = "";
            srcMol2 = System.IO.Path.GetDirectoryName(file) + "\\" + mol2TemplateFile;
            string destMol2 = "";
            destMol2 = System.IO.Path.Combine(resultDirectory, mol2TemplateFile);


            try
            {
                System.IO.File.Copy(file, destFileName);
            }
            catch
            {
                toolStripStatusLabel1.Text = "Could not copy " + file + " to the result directory";
                return null;
            }
            //copy receptor file if it exists
            try
            {
                if (File.Exists(receptorFile))
                {
                    string recptFileName = Path.GetFileName(receptorFile);
                    string destPath = Path.Combine(resultDirectory, recptFileName);
                    System.IO.File.Copy(receptorFile, destPath);
                }

            }
            catch
            {
                toolStripStatusLabel1.Text = "Could not copy " + receptorFile + " to the result directory";
                return null;
            }
            //copy mol2 file
            try
            {
                if (System.IO.File.Exists(srcMol2))
                {
                    System.IO.File.Copy(srcMol2, destMol2);
                }
            }
            catch
            {
                toolStripStatusLabel1.Text = "Could not copy " + srcMol2 + " to the result directory";
                return null;
            }
            //copy named group file
            try
            {
                if (File.Exists(srcNgFileName))
                {
                    System.IO.File.Copy(srcNgFileName, destNgFileName);
                }
            }
            catch
            {
                toolStripStatusLabel1.Text = "Could not copy " + srcNgFileName + " to the result directory";
                return null;
            }
            return destFileName;
        }


        private void CreateResultDir(string fileName, string currentDirectory)
        {
            // Example: log "LIG_REC_1" gets a directory named "LIG_REC_1_result-" plus a
            // yyMMdd_hhmmss stamp. hh is the 12-hour clock, with no AM/PM marker.
            string dateTimeStr = String.Format("_result-{0:yyMMdd_hhmmss}", DateTime.Now);
            string resultName = fileName + dateTimeStr;
            resultDirectory = System.IO.Path.Combine(currentDirectory, resultName);
            System.IO.Directory.CreateDirectory(resultDirectory);

        }
        /// <summary>
        /// Takes the second-to-last underscore part of the log name. "LIG_REC_1" gives "REC", so
        /// the search is for "REC_adv_DockedReceptor.c3xml". Returns null unless exactly one match
        /// exists. A name with no underscore makes f[lFp - 2] throw, and the caller's catch handles
        /// it.
        /// </summary>
        private string GetReceptorFile(string fileName, string currentDirectory)
        {
            string retStr = null;
            string[] f = fileName.Split(new[] { '_' });
            int lFp = f.Length;
            string recptName = f[lFp - 2] + "_adv_DockedReceptor.c3xml";
            string[] filePath = Directory.GetFiles(currentDirectory, recptName, System.IO.SearchOption.TopDirectoryOnly);
            if (filePath.Length == 1)
            {
                retStr = filePath[0];
            }
            return retStr;
        }

        /// <summary>
        /// Prefers the first .dlg found in the folder, then the first "*_DockedLigand.mol2" file,
        /// the kind createSYBLMOL2files writes. Returns the text before the first underscore, or
        /// null if neither exists.
        /// </summary>
        public string GetCurrentLigandPartName(string currentDirectory)
        {
            string retStr = null;
            string grepdlgPath = "*.dlg";
            string[] filePath = Directory.GetFiles(currentDirectory, grepdlgPath, System.IO.SearchOption.TopDirectoryOnly);
            if (filePath.Length < 1)
            {
                string mol2Path = "*_DockedLigand.mol2";
                string[] mol2FilePath = Directory.GetFiles(currentDirectory, mol2Path, System.IO.SearchOption.TopDirectoryOnly);
                if (mol2FilePath.Length >= 1)
                {
                    retStr = GetLigandName(Path.GetFileNameWithoutExtension(mol2FilePath[0]));
                }
            }
            else
                retStr = GetLigandName(Path.GetFileNameWithoutExtension(filePath[0]));
            return retStr;
        }

        /// <summary>
        /// Builds a deferred query: nothing is read until the caller enumerates it. Remove(0, 8)
        /// drops the "DOCKED: " prefix. Records are rewritten in file order, so each MODEL line
        /// sets currentModel before the ATOM lines that belong to it.
        /// </summary>
        private IEnumerable<string> parseDLGFile(string dlgFilename)
        {
            try
            {
                modelGroup = new Dictionary<string, string>();
                IEnumerable<string> parsedResultRecords = AutoDock.ReadLinesEnumerable(dlgFilename).Where(line => line.StartsWith("DOCKED:")).Select(line => line.Remove(0, 8));

                IEnumerable<string> pdbRecords = from record in parsedResultRecords
                                                 select record.StartsWith("ATOM") ? modAtomRecord(record) : (record.StartsWith("MODEL") ? setNumericGroupIfAtom(record) : record);
                return pdbRecords;
            }
            catch
            {
                return null;
            }
        }
        //**** Extract all the ligand details and create a list.
        private void parseDLGRecordsForLigandDetails(IEnumerable<string> pdbCollection, string dlgfileName, string filePath)
        {
            // Keeps MODEL lines and lines mentioning "Energy". The 8 characters removed from a
            // USER line are "USER" and its padding, leaving e.g. "Estimated Free Energy of Binding
            // = -7.23 kcal/mol".
            IEnumerable<string> parsedPDBLines = from record in pdbCollection
                                                 where (record.StartsWith("MODEL") || (record.Contains("Energy")))
                                                 select record.StartsWith("USER") ? record.Remove(0, 8) : record;

            int xCounter = 0;
            // Parsed the Detailed lines into a list containing each model parameters.      
            var modelDetails = parsedPDBLines.GroupBy(x => x.Contains("MODEL") ? ++xCounter : xCounter);

            // Cleaned up each model details and packaged them into a list.
            LigandsEnergy l = new LigandsEnergy();
            List<EnergyProperties> e = new List<EnergyProperties>();
            foreach (var x in modelDetails)
            {
                // Each group becomes one entry. Fields not found in its lines keep their defaults.
                EnergyProperties mE = new EnergyProperties();
                foreach (string r in x)
                {
                    // The first matching test wins, so a line naming two terms is filed under the
                    // earlier one, e.g. an intermolecular line that also says "Energy".
                    if (r.Contains("MODEL"))
                    {
                        // "MODEL        1 ..." splits on whitespace to ["MODEL", "1", ...], giving
                        // model "1", group "101" and name "<log name>_1".
                        string[] modelDetail = Regex.Split(r, @"\s+");
                        string modelNumber = modelDetail[1].Trim();
                        mE.model = modelNumber;
                        mE.group = modelGroup[modelNumber];
                        mE.name = Path.GetFileNameWithoutExtension(dlgfileName) + "_" + modelNumber;
                    }
                    else if ((r.Contains("Intermolecular") && (r.Contains("="))))
                    {
                        double interMolE = splitEnergyString(r);
                        mE.intermolecular = interMolE;
                    }
                    else if ((r.Contains("Electrostatic") && (r.Contains("="))))
                    {
                        double electroE = splitEnergyString(r);
                        mE.electrostatic = electroE;
                    }
                    else if ((r.Contains("Internal") && (r.Contains("="))))
                    {
                        double interE = splitEnergyString(r);
                        mE.intern = interE;
                    }
                    else if ((r.Contains("Torsional") && (r.Contains("="))))
                    {
                        double torsE = splitEnergyString(r);
                        mE.torsional = torsE;
                    }
                    else if ((r.Contains("Unbound") && (r.Contains("="))))
                    {
                        double unBndE = splitEnergyString(r);
                        mE.unbound = unBndE;
                    }
                    else if ((r.Contains("Binding") && (r.Contains("="))))
                    {
                        double bndE = splitEnergyString(r);
                        mE.binding = bndE;
                    }
                }
                e.Add(mE);
            }
            l.Energy = e;
            {
                var serializer = new JavaScriptSerializer();
                {
                    var jsonData = serializer.Serialize(l);
                    {
                        string jsonFileName = Path.Combine(filePath, "DockingDetails.json");
                        // Written next to the copied log, overwriting any earlier
                        // DockingDetails.json.
                        File.WriteAllText(@jsonFileName, jsonData);
                    }
                }
            }
        }
        /// <summary>
        /// Returns false only if the template is missing or something throws. A model whose atoms
        /// do not match the template is skipped, and the method still returns true.
        /// </summary>
        private bool createSYBLMOL2files(IEnumerable<string> pdbCollection, string fileName, string filePath)
        {
            bool btnRet = false;
            try
            {
                int tCounter = 0;
                // Same MODEL-counter grouping as in parseDLGRecordsForLigandDetails. Each group
                // starts with its MODEL line unless records come before the first MODEL.
                var models = pdbCollection.GroupBy(x => x.Contains("MODEL") ? ++tCounter : tCounter);

                Mol2Template mol2Template = GetLigandTemplate(fileName, filePath);
                if (mol2Template == null)
                {
                    return btnRet;
                }
                int mCounter = 1;
                List<Mol2AtomTemplate> mTmp = new List<Mol2AtomTemplate>();
                mTmp = mol2Template.mTmp;

                foreach (var model in models)
                {
                    // ElementAt(0) is the MODEL line. A record with no second whitespace token
                    // makes GetModelNumber return null, and the running file count is used
                    // instead.
                    var modelLbl = model.ElementAt(0);
                    string modelNo = GetModelNumber(modelLbl);

                    if (modelNo == null)
                    {
                        modelNo = mCounter.ToString();
                    }

                    List<String> pdbRecords = new List<String>();
                    pdbRecords = convertPDBRecordToMol2(model, mTmp);

                    if (pdbRecords.Count > 0)
                    {
                        string ligID = fileName + "_" + modelNo;
                        List<string> header = mol2Template.header.ToList<string>();
                        header.RemoveAt(1);
                        header.Insert(1, ligID);
                        List<string> bondline = mol2Template.bond.ToList<string>();
                        // Union is a set operation: a line repeated later (e.g. the empty line
                        // ending the atom block) is written only once.
                        IEnumerable<string> lines = header.Union(pdbRecords).Union(bondline);
                        string[] ligandLines = lines.ToArray<string>();
                        // Example: "LIG_REC_1" model 3 becomes "LIG_REC_1_3_DockedLigand.mol2"; an
                        // existing file is overwritten.
                        string gdir = fileName + "_" + modelNo + "_DockedLigand.mol2";
                        string ligandSYBYlFileNamePath = Path.Combine(filePath, gdir);
                        System.IO.File.WriteAllLines(@ligandSYBYlFileNamePath, ligandLines);
                        pdbRecords.Clear();
                        // Counts only written files, so the fallback number skips models that
                        // produced no records.
                        mCounter++;
                    }
                }
                btnRet = true;
            }
            catch
            {
                return btnRet;
            }
            return btnRet;
        }

        /// <summary>
        /// Returns the second whitespace-separated token of the record, or null when there is none.
        /// </summary>
        private string GetModelNumber(string modelRecord)
        {
            string retStr = null;
            try
            {
                string[] modelHeader = Regex.Split(modelRecord, @"\s+");
                retStr = modelHeader[1].Trim();
            }
            catch
            { }
            return retStr;
        }

        /// <summary>
        /// Builds a mol2 ATOM block ordered by each template entry's aIdx. Returns an empty list
        /// when any aIdx is not an integer, or when the final atom count differs from the
        /// template's.
        /// </summary>
        private List<string> convertPDBRecordToMol2(IGrouping<int, string> pdbRecords, List<Mol2AtomTemplate> mol2AtomIdentifiers)
        {
            List<string> mol2Records = new List<string>();
            var atomRecords = from record in pdbRecords
                              where (record.StartsWith("ATOM"))
                              select record;

            // Stay 0.0 if no heavy atom matches the template, so added hydrogens then sit at the
            // origin.
            double hX = 0.0, hY = 0.0, hZ = 0.0;
            bool btnCoordInit = false;
            try
            {
                SortedDictionary<int, string> dictMol2AtomRec = new SortedDictionary<int, string>();

                foreach (string line in atomRecords)
                {
                    //                 1         2         3         4         5         6         7
                    //       01234567890123456789012345678901234567890123456789012345678901234567890123456789
                    //ATOM      1 CG1  VAL I 250     -11.944  26.464   1.538  1.00  6.05        -0.118 C   
                    //take values 13 to 17.. count them from 1 (trim it)
                    string atomName = line.ToString().Substring(12, 4);
                    // PDB columns 13-16 hold the atom name; columns 31-54 below hold x, y and z, 8
                    // characters each.
                    atomName = atomName.Trim();
                    string coordinate = line.ToString().Substring(30, 24);
                    //ATOM     CD * UNL     1      -0.010  -0.450   0.007  1.9000    0.170 
                    Mol2AtomTemplate atomMatch = new Mol2AtomTemplate();
                    try
                    {
                        int atomNamePos = mol2AtomIdentifiers.FindIndex(template => template.uAtNm.Equals(atomName, StringComparison.Ordinal));
                        // An unmatched name gives index -1 and this indexer throws. A repeated
                        // aIdx makes Add throw. The empty catch below skips that atom in either
                        // case, and the count check later rejects the model.
                        atomMatch = mol2AtomIdentifiers[atomNamePos];
                        string mol2Str = atomMatch.aNm + " " + coordinate + " " + atomMatch.aTp;
                        int mol2RecPos = 0;
                        try
                        {
                            mol2RecPos = Int32.Parse(atomMatch.aIdx);
                        }
                        catch
                        {
                            mol2Records.Clear();
                            return mol2Records;
                        }
                        dictMol2AtomRec.Add(mol2RecPos, mol2Str);

                        //based on 'aTp' determining the init coordinate point of Hydrogen atoms (X,Y,Z)
                        if (!btnCoordInit && (!(atomMatch.aTp.Equals("H") || atomMatch.aTp.Equals("H.spc") || atomMatch.aTp.Equals("H.t3p"))))
                        {
                            // Only the first heavy atom sets the coordinates; the btnCoordInit
                            // flag keeps later atoms from changing them.
                            CalculateHAtomInitCoordinates(coordinate, out hX, out hY, out hZ);
                            btnCoordInit = true;
                        }
                    }
                    catch
                    { }
                }
                //add Hydrogen atom : missing in the PDB records
                List<Mol2AtomTemplate> hydrogenAtoms = mol2AtomIdentifiers.FindAll(hAtom => (hAtom.aTp.Equals("H") || hAtom.aTp.Equals("H.spc") || hAtom.aTp.Equals("H.t3p")));
                foreach (Mol2AtomTemplate hatom in hydrogenAtoms)
                {
                    int hAtomPos = 0;
                    try
                    {
                        hAtomPos = Int32.Parse(hatom.aIdx);
                    }
                    catch
                    {
                        mol2Records.Clear();
                        return mol2Records;
                    }
                    // Only hydrogens the log did not supply get a placeholder line with type "Du"
                    // at the shifted coordinate.
                    if (!dictMol2AtomRec.Keys.Contains(hAtomPos))
                    {
                        string hAtmCoordinate = hX.ToString() + " " + hY.ToString() + " " + hZ.ToString();
                        string mol2Str = hatom.aNm + " " + hAtmCoordinate + " Du";
                        dictMol2AtomRec.Add(hAtomPos, mol2Str);
                    }
                }
                // Every template atom must be present exactly once, either from the log or as an
                // added hydrogen.
                if (mol2AtomIdentifiers.Count != dictMol2AtomRec.Count)
                {
                    mol2Records.Clear();
                    return mol2Records;
                }
                // Emits "aIdx name x y z type" lines in ascending aIdx. The trailing '\n' makes
                // Split add a final empty string.
                string mol2AtomRec = dictMol2AtomRec.Aggregate("", (keyString, pair) => keyString + pair.Key.ToString() + " " + pair.Value + '\n');
                string[] mol2AtomRecArry = mol2AtomRec.Split('\n');
                mol2Records = mol2AtomRecArry.ToList();
                mol2Records.Insert(0, "@<TRIPOS>ATOM");
            }
            catch
            {
                toolStripStatusLabel1.Text = "Failed to parse the ligand ";
                mol2Records.Clear();
            }
            return mol2Records;
        }
        /// <summary>
        /// Places hydrogens 7.0 from the first heavy atom on each axis: "-11.944 26.464 1.538"
        /// gives -4.944, 33.464, 8.538. Text that does not split into three parseable numbers gives
        /// 1.0 on every axis.
        /// </summary>
        private void CalculateHAtomInitCoordinates(string coordinates, out double hX, out double hY, out double hZ)
        {
            try
            {
                string[] cordinate = Regex.Split(coordinates.Trim(), "\\s+");
                hX = double.Parse(cordinate[0].Trim());
                hY = double.Parse(cordinate[1].Trim());
                hZ = double.Parse(cordinate[2].Trim());
                hX = hX + (7.0);
                hY = hY + (7.0);
                hZ = hZ + (7.0);
            }
            catch
            {
                hX = 1.0000;
                hY = 1.0000;
                hZ = 1.0000;
            }
        }

        /// <summary>
        /// Looks in filePath for Mol2Template.json and picks the first template whose ligNm starts
        /// with the ligand name, the text before the first underscore of fileName. With a prefix
        /// match, "LIG" also matches "LIG2" if that template comes first.
        /// </summary>
        private Mol2Template GetLigandTemplate(string fileName, string filePath)
        {
            string templateFilePath = filePath + "\\Mol2Template.json";
            if (File.Exists(templateFilePath))
            {
                try
                {
                    Mol2LigandTemplates mol2LigTemplates = new Mol2LigandTemplates();
                    mol2LigTemplates = (Mol2LigandTemplates)createJSONObjectBy<Mol2LigandTemplates>(templateFilePath);
                    if (mol2LigTemplates != null)
                    {
                        Mol2Template mol2Template = new Mol2Template();
                        string fileNow = Path.GetFileNameWithoutExtension(fileName);
                        string ligName = GetLigandName(fileNow);
                        int tmp;
                        try
                        {
                            // No match gives -1, and the indexer below throws into the catch that
                            // reports the missing template.
                            tmp = (mol2LigTemplates.mol2Template).FindIndex(template => template.ligNm.StartsWith(ligName));
                            mol2Template = mol2LigTemplates.mol2Template[tmp];
                        }
                        catch
                        {
                            toolStripStatusLabel1.Text = "Failed! Template of the ligand missing in the template file.";
                            return null;
                        }
                        return mol2Template;
                    }
                    else
                    {
                        toolStripStatusLabel1.Text = "Parsing of template file failed!";
                        return null;
                    }
                }
                catch
                {
                    toolStripStatusLabel1.Text = "Parsing of template file failed!";
                    return null;
                }
            }
            else
            {
                toolStripStatusLabel1.Text = "Failed! Mol2 template file missing in the result directory.";
                return null;
            }
        }
        /// <summary>
        /// Matches "&lt;first part&gt;*_Ligand.mol2" in the folder. Returns the first hit, "" if
        /// none, or null if the search throws.
        /// </summary>
        private string GetLigandFilePath(string filePath, string fileName)
        {
            try
            {
                string retStr = "";
                string[] hf = fileName.Split(new[] { '_' });
                string lp = hf[0] + "*_Ligand.mol2";
                string[] ligFile = Directory.GetFiles(filePath, lp, System.IO.SearchOption.TopDirectoryOnly);
                if (ligFile.Length >= 1)
                {
                    retStr = ligFile[0];
                }
                return retStr;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// "LIG_REC_1" gives "LIG"; a name with no underscore is returned whole; null input gives
        /// null.
        /// </summary>
        private string GetLigandName(string fileName)
        {
            try
            {
                string[] hf = fileName.Split(new[] { '_' });
                return hf[0];
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region parseStringsFromDockedPDBRecords
        /// <summary>
        /// Replaces the chain character at index 21 with "x", cuts the record to 69 characters,
        /// then puts the model's group tag in place of the 3-character residue name at index 17. If
        /// a step throws, the record is returned with the earlier steps applied.
        /// </summary>
        private string modAtomRecord(string aRecord)
        {
            try
            {
                aRecord = aRecord.Insert(21, "x");
                aRecord = aRecord.Remove(22, 1);
                aRecord = aRecord.Remove(69);
                string grpStr = modelGroup[currentModel];
                // Group "101" exactly fills the residue-name field, so the following column
                // positions do not move.
                aRecord = aRecord.Insert(17, grpStr.ToString());
                aRecord = aRecord.Remove(20, 3);
            }
            catch
            { }
            return aRecord;
        }
        /// <summary>
        /// Only MODEL lines are acted on, and each is returned unchanged. Model "1" registers group
        /// "101"; the first registration of a model number is kept. A non-integer model number
        /// still becomes currentModel but gets no group, so the ATOM lookups after it fail.
        /// </summary>
        private string setNumericGroupIfAtom(string aRecord)
        {
            //MODEL        1    ;Model = 1    RMS from reference structure = 0.000 A
            if (aRecord.StartsWith("MODEL"))
            {
                try
                {
                    string[] modelDetail = Regex.Split(aRecord, @"\s+");
                    string key = modelDetail[1].Trim();
                    currentModel = key;
                    int modelKeyNumeric = int.Parse(key);
                    int groupKey = 100 + modelKeyNumeric;
                    if (!modelGroup.ContainsKey(key))
                    { modelGroup.Add(key, groupKey.ToString()); }
                }
                catch
                { }
            }
            return aRecord;
        }

        //Extract the energy value from an energy line of the DLG file
        public double splitEnergyString(string eS)
        {
            double ret = 0;
            try
            {
                // "... = -7.23 kcal/mol" splits to "-7.23 kcal/mol" and yields -7.23. The first
                // '=' followed by a number counts, so "Unbound System's Energy  [=(2)] = -0.51"
                // yields -0.51. A line with no such '=' yields 0.
                string[] a = eS.Split(new[] { '=' });
                for (int i = 1; i < a.Length; i++)
                {
                    string s = a[i].Trim();
                    string[] realE = Regex.Split(s, "\\s+");
                    // A failed TryParse sets ret to 0 before the next segment is tried, so a line
                    // with no numeric segment returns 0.
                    if (double.TryParse(realE[0], out ret))
                        break;
                }
            }
            catch
            { }
            return ret;
        }

        /// <summary>
        /// Loads NamedGroups.json from the given folder into namedGroups. Returns true only when it
        /// exists and deserializes to a non-null value.
        /// </summary>
        public bool parseNamedGroups(string namedGroupsFilePath)
        {
            string namedGroupsFile = namedGroupsFilePath + "\\NamedGroups.json";
            if (File.Exists(namedGroupsFile))
            {
                try
                {
                    StreamReader sR = new StreamReader(namedGroupsFile);
                    string ngString = sR.ReadToEnd();
                    sR.Close();
                    var serializer = new JavaScriptSerializer();
                    namedGroups = serializer.Deserialize<DefinedGroups>(ngString);
                    if (namedGroups != null)
                        return true;
                    else
                        return false;
                }
                catch
                { return false; }
            }
            else
                return false;
        }

        #endregion

        #region reRuns And Get matrix and energy values.
        //write the summarize of the docking results        
        private string summarizeDockingScript(string file)
        {
            // Recreated on each call inside resultDirectory, where StartScriptProcess also runs
            // it.
            string fileLoc = string.Format("{0}\\{1}", resultDirectory, "summarizeDockingResults.bat");
            if (File.Exists(fileLoc))
            {
                File.Delete(fileLoc);
            }
            StreamWriter sw = new StreamWriter(fileLoc);
            // Command shape: <python> "<script path>" -l "<log>". The script part is empty if
            // summarize_docking.py was not found.
            string batString = string.Format("{0} {1} -l \"{2}\"", python, pythonScripts["summarize_docking.py"], file);
            sw.WriteLine(batString);
            sw.Close();
            return fileLoc;
        }

        #endregion

        /// <summary>
        /// The label and button change only when killAutodock reports success; on failure the form
        /// stays as it was.
        /// </summary>
        private void buttonKillJob_Click(object sender, EventArgs e)
        {
            if (killAutodock())
            {
                label1.Text = "Job stopped!";
                buttonKillJob.Enabled = false;
            }
        }
    }
}
