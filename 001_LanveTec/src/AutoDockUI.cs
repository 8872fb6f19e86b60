/*
 * Drives the docking workflow by running batch files from the working directory on background
 * workers, then checking the files those runs should have produced. Each DoWork handler builds a
 * batch path from workingDIR and returns quietly when a needed script entry, the folder or the
 * batch file is missing. Otherwise it calls StartScriptProcess, which blocks that worker thread
 * until the process exits and streams its output to the data handlers. Most of the matching
 * RunWorkerCompleted handlers run on the UI thread, look for the expected output files, log
 * success or errors, set the prepared flags and re-enable their buttons. The docking run also
 * records its process ID and status in the lock file, and its completion handler scans the tail of
 * each docking log before marking the lock file done and raising the results event.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Linq;



namespace LanveTec
 
{
    public partial class AutoDockUI : AutoDock
    {
        /// <summary>
        /// Private delegate fields behind the public events at the end of the class. Subscriptions
        /// made through those events are stored here, and handlers such as the docking completion
        /// invoke these fields directly.
        /// </summary>
        private SelectionBooleanEvent SThreeDFlag;
		private SelectionEvent bAtomSel;
		private AtomLabelEvent SAtomLabelEvent;
		private ReceptorC3XMLEvent retrieveReceptorC3XMLEvent;
        private ShowResultsEvent showResultsEvent;
        private C3XMLAtomPropertyEvent C3XMLAtomPropertyEvent;

        private string autodockEXE;
        private string autogridEXE;
        private string adt_PATH;
        private string autodock_PATH;
        private string dlgPathName;
        /// <summary>
        /// Paths of the docking log files. The docking completion handler checks them in list order
        /// and raises the results event only after the last one passes.
        /// </summary>
        private List<string> dlgPathNames = new List<string>();
        /// <summary>
        /// minutes, hours and the two add flags form the elapsed-time clock kept by
        /// backgroundWorkerAutoDock_ProgressChanged. That handler counts minute and hour rollovers
        /// itself because it reads only the seconds part of each progress value.
        /// </summary>
        private int minutes;
        private int hours;
        private bool addMinute;
        private bool addHour;
        
        private String python;
        private string dpfTemplateFile;
        public AutoGridParamers agParameters;


        // to ensure the console window is displayed in a full screen, ensure the full screen is set to false first
        private bool runDosInFullScreen_checkonce = false; 
        /// <summary>
        /// Holds what DisableFullScreen returned on the first script run. This is the previous
        /// console FullScreen registry value, or null when it already matched and nothing was
        /// written.
        /// </summary>
        private object runDosInFullScreen;

        private bool ActiveGroup;
        private int x;
        private int y;
        private int nameSymbol;
        private ToolTip toolTip;
        /// <summary>
        /// Process ID of the prepareAutoDock script, recorded by StartScriptProcess at the same
        /// time as the lock file entry.
        /// </summary>
        private int autodockID;
        private bool dcFlagReceptorBox;
        private bool dcFlagReceptorBoxOnce;
        private bool dcFlagLigandBox;
        private bool dcFlagLigandBoxOnce;
        private bool dcFlagGPFBox;
        private bool dcFlagGPFBoxOnce;
        private bool dcFlagDPFBox;
        private bool dcFlagDPFBoxOnce;
        public bool updateTemplateGPFStatus;
        public bool updateTemplateDPFStatus;
        public bool templateGPFCreated;
        public bool templateDPFCreated;
        public bool receptorPrepared;
        public bool ligandsPrepared;
        public bool ligandsRunDone;
        public bool dpfPrepared;
        public bool gpfPrepared;
        public bool ligandListUpdating;
        public bool ligandListChanged;
        public int chem3DStatusFlag;
        public Receptor receptor;
        public List<Ligand> ligands;
        /// <summary>
        /// Set once a status-log update throws during docking progress reporting; after that,
        /// progress reports stop logging.
        /// </summary>
        private bool closingAutodock;
        /// <summary>
        /// Started, with autogridStartTime reset, when the prepareAutoDock script launches, and
        /// again after the AutoGrid batch returns.
        /// </summary>
        private System.Timers.Timer autogridTimer;
        private DateTime autogridStartTime;

        private IContainer components;
        public Button button_ImportReceptorFromChem3D;
        public Button button_LoadReceptorFile;
        public Button button_LoadLigandFiles;
        public TabControl tabControl1;
        public CheckBox checkBox_DisplayGridBox;
        public TextBox textBox_spacing;
        public NumericUpDown numericUpDown_numberOfPointsZ;
        public Button button_LoadLigandFromChem3D;
        public NumericUpDown numericUpDown_numberOfPointsY;
        public NumericUpDown numericUpDown_numberOfPointsX;
        public NumericUpDown numericUpDown_centerZ;
        public NumericUpDown numericUpDown_centerY;
        public NumericUpDown numericUpDown_centerX;
        public ListView listView_Ligands;
        public Button button_defineGridCenterFromChem3DSelection;
        public Panel panelDefineControls;
        private Button buttonClose;
        private SplitContainer splitContainer1;
        private BackgroundWorker backgroundWorkerAutoDock;
        private BackgroundWorker backgroundWorkerAutoGrid;
        private FolderBrowserDialog folderBrowserDialog1;
        private ToolTip toolTip1;
        private BackgroundWorker backgroundWorker_PrepareLigand;
        private BackgroundWorker backgroundWorker_PrepareReceptor;
        private BackgroundWorker backgroundWorker_PreparePreReceptor;
        private BackgroundWorker backgroundWorker_PrepareGPF;
        private BackgroundWorker backgroundWorker_PrepareDPF;
        private BackgroundWorker backgroundWorker_writeConformation;
        private TabPage tabReceptor;
        /// <summary>
        /// When checked, the -C option is added when the receptor script is regenerated after
        /// pre-preparation.
        /// </summary>
        private CheckBox checkBox_Receptor_PreserveCharge;
        private Label label_ReceptorFile;
        private Button button_RunPrepareReceptorScript;
        private TabPage tabLigand;
        private Button button_RunPrepareLigandScript;
        private GroupBox groupBox5;
        private GroupBox groupBox4;
        private TabPage tabPrepareGPF;
        private Label label19;
        private Label label14;
        private Label label15;
        private Label label16;
        private Label label13;
        private Label label12;
        private Label label11;
        private TabPage tabRunAutoDock;
        private ListBox listBox_Ligands;
        private Button buttonEditDPF;
        private Button buttonRunAutoDock;
        private TabPage tabGeneral;
        private GroupBox groupBox_WorkingDir;
        private Button button_ChangeWorkingDirectory;
        private GroupBox groupBox2;
        private Button button_SetAutoDockToolsDirectory;
        private LinkLabel linkLabel_downloadADT;
        private Button button_SetAutoDockPath;
        private LinkLabel linkLabel_downloadAutoDock;
        private TabPage tabDefineGroup;
        private GroupBox groupBox12;
        private Button AddNewGroup;
        private GroupBox groupBox3;
        private ScriptEditor receptorCommandText;
        private GroupBox groupBox8;
        private GroupBox groupBox14;
        private GroupBox groupBox13;
        private GroupBox groupBox15;
        private GroupBox groupBox17;
        private GroupBox groupBox16;
        private GroupBox groupBox18;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ScriptEditor ligandCommandText;
        private GroupBox groupBox20;
        private GroupBox groupBox21;
        private GroupBox groupBox22;
        private RichTextBox statusTxtBox;
        private TabPage tabPrepareDPF;
        private TextBox textAutoGridOutput;
        private TextBox textAutoGridError;
        private Button buttonEditGPF;
        private GroupBox groupBox25;
        private ScriptEditor gpfCommandtxt;
        private Button button_runPrepareGPF;
        private GroupBox groupBox26;
        private GroupBox Parameters;
        private Button button_prepareDPF;
        private ScriptEditor scriptEditor2;
        private Button button4;
        private MaskedTextBox txtBox_GPF;
        private GroupBox groupBox6;
        private MaskedTextBox maskedTextBox_editDPF;
        private GroupBox groupBox7;
        private GroupBox groupBox10;
        private ScriptEditor ligandDPFCommandText;
        private MaskedTextBox maskedTextBox_template_dpf;
        private Button button_editTemplateDPF;
        private Label label2;
        private Label label1;
        private NumericUpDown numericUpDown_docking;
        private NumericUpDown numericUpDown_generations;
        private NumericUpDown numericUpDown_evaluations;
        private NumericUpDown numericUpDown_population;
        private GroupBox groupBox19;
        private Label label4;
        private Label label3;
        private Button button6;
        private Button button_saveLog;
        private Panel panel1;
        private Button button_editTemplateGPF;
        private MaskedTextBox maskedTextBox_templateGPF;
        private Button button_browseWorkFolder;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem copyToolStripMenuItem;
        public ColorButton buttonColor;
        private FileSystemWatcher fileSystemWatcher_WorkFolderEmpty;
        private DataGridView dataGridView1;
        private DataGridView dataGridView2;
        private GroupBox groupbox_AtodockPath;
        private DataGridViewTextBoxColumn ad_executables;
        private DataGridViewTextBoxColumn ad_script_path_grid;
        private DataGridViewTextBoxColumn ad_status_grid;
        private DataGridViewTextBoxColumn ad_scripts_grid;
        private DataGridViewTextBoxColumn ad_mglscripts_path;
        private DataGridViewTextBoxColumn ad_scripts_status_grid;
        /// <summary>
        /// When this is unchecked, the GPF completion handler rewrites the npts line of the
        /// generated file from the three point-count spinners.
        /// </summary>
        private CheckBox checkBox_GridBoxDefault;
        private GroupBox groupBox1;
        private GroupBox groupBox9;
        private GroupBox groupBox11;
        private GroupBox groupBox23;
        private TextBox textBox_WorkingDirectory;



    //////////////////////////////////////////////////////////////////////////////////////////
    //  This is the main function that actually runs the batch files
    //  We require an additional flag to see if we want to display error messages
    //  This is further passed to the other errorhandler functions
    public Process StartScriptProcess(String batFile, bool showruntimemsg)
    {
        // to ensure the console window is displayed in a full screen, ensure the full screen is set to false first
        if (!runDosInFullScreen_checkonce)
        {
            // The flag is set before the registry call, so the registry is touched only on the
            // first run, even if that call throws.
            runDosInFullScreen_checkonce = true;
            runDosInFullScreen = AutoDockUI.DisableFullScreen(0);
        }

        // Runs batFile with workingDIR as its working directory and a hidden window, then blocks
        // the calling thread in WaitForExit. Every shown caller is a DoWork handler, so the UI
        // thread is not the one waiting.
        Process scriptprocess = new Process();

        scriptprocess.StartInfo.FileName = batFile;
        scriptprocess.StartInfo.WorkingDirectory = workingDIR;
        scriptprocess.StartInfo.CreateNoWindow = true;
        scriptprocess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        
        if(showruntimemsg)
        {
            // Capturing output needs UseShellExecute off and both streams redirected. Each line
            // then reaches ErrorDataHandler or OutputDataHandler on a thread-pool thread.
            scriptprocess.ErrorDataReceived += new DataReceivedEventHandler(ErrorDataHandler);
            scriptprocess.OutputDataReceived += new DataReceivedEventHandler(OutputDataHandler);
            scriptprocess.StartInfo.UseShellExecute = false;
            scriptprocess.StartInfo.RedirectStandardError = true;
            scriptprocess.StartInfo.RedirectStandardOutput = true;
        }
        
        try
        {
            // A failed start is swallowed here; the exception message is only kept in a local.
            scriptprocess.Start();
        }
        catch (Exception e)
        {
            string s = e.Message;
        }

        if (scriptprocess != null)
        {
            if (showruntimemsg)
            {
                string scriptName = System.IO.Path.GetFileNameWithoutExtension(batFile);
                try
                {
                    // Only the docking script gets this bookkeeping. Two tab-separated lines are
                    // appended to the lock file: Autodock-PID with the process ID, and Status with
                    // Running. writeDoneStatus later rewrites that status, and the docking
                    // completion deletes the file on failure.
                    if (scriptName != null && scriptName == "prepareAutoDock")
                    {
                        StreamWriter writer = System.IO.File.AppendText(lockFilePath);
                        writer.WriteLine("Autodock-PID\t" + scriptprocess.Id);
                        autodockID = scriptprocess.Id;
                        writer.WriteLine("Status\tRunning");
                        writer.Close();
                        autogridStartTime = System.DateTime.Now;
                        autogridTimer.Start();
                    }
                }
                catch (Exception err)
                {
                    ProcessErrorStatusLog("An error occured while saving process ID, " + err.Data);
                }
                // Asynchronous reading has to begin after Start and before WaitForExit. Without
                // these calls the data handlers never fire, and a full redirected pipe could stall
                // the child.
                scriptprocess.BeginErrorReadLine();
                scriptprocess.BeginOutputReadLine();
                
            }
        }
        // Waits with no timeout. After asynchronous reading has started, the parameterless
        // WaitForExit also waits for the output events to finish.
        scriptprocess.WaitForExit();
        return scriptprocess;
    }
        



    private void AutoGrid_DoWork(object sender, DoWorkEventArgs e)
    {
        // workingDIR is joined without a separator here, as it is in the completion handlers, so
        // it is expected to end with one. The handlers that format with a backslash between folder
        // and name then get a doubled separator.
        string batFile = String.Format("{0}{1}", workingDIR, "prepareAutoGrid.bat");
        if (!File.Exists(batFile))return;
        // Cancellation is checked only before the script starts. Once StartScriptProcess is
        // running, the worker waits for the process to exit.
        if (backgroundWorkerAutoGrid.CancellationPending)
        {
            e.Cancel = true;
        }
        else
        {
                StartScriptProcess(batFile, true);
                // StartScriptProcess returns only after the script exits, so the start time and
                // timer are reset at that point.
                autogridStartTime = System.DateTime.Now;
                autogridTimer.Start();  
        }
    }

 

    private void AutoGrid_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        // The progress value is read as whole seconds and turned into a time of day for display.
        // ToShortTimeString drops the seconds, so 125 shows as 00:02 in a 24-hour culture.
        TimeSpan timeFromSeconds = TimeSpan.FromSeconds(e.ProgressPercentage);
        DateTime dtForFlyawayNotify = new DateTime(timeFromSeconds.Ticks);
        string message = dtForFlyawayNotify.ToShortTimeString();
        // elapsed time shown in the flyaway notification
        this.SuccessStatusLog(message);
            
    }

    private void AutoGrid_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        if (e.Error != null)
        {
            return;
        }

      bool cancelled = e.Cancelled;
    }

    private void backgroundWorkerAutoDock_DoWork(object sender, DoWorkEventArgs e)
    {
        // Follows the same pattern as AutoGrid_DoWork. The batch name prepareAutoDock is what
        // makes StartScriptProcess write the PID and Running status to the lock file.
        string batFile = String.Format("{0}{1}", workingDIR, "prepareAutoDock.bat");
        if (!File.Exists(batFile)) return;
       if (backgroundWorkerAutoDock.CancellationPending)
        {
            e.Cancel = true;
        }
        else
        {
                StartScriptProcess(batFile, true);
        }
    }

    private void backgroundWorkerAutoDock_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        /*------------------------------------------------------------*/
         TimeSpan timeFromSeconds = TimeSpan.FromSeconds(e.ProgressPercentage);
        
         // Only the seconds part (0 to 59) of the reported total is used. A minute is counted when
         // a report past 40 s is followed by one under 20 s, so a missed window loses that minute.
         // For example, reports at 45 s and then 05 s raise minutes from 3 to 4.
         if (timeFromSeconds.Seconds > 40)
         {
             addMinute = true;
         }
         if (timeFromSeconds.Seconds < 20)
         {
             if (addMinute)
             {
                 minutes++;
                 addMinute = false;
             }
         }
         
         // The hour rollover happens in the same call as the minute one. With minutes at 59, a
         // report at 45 s followed by one at 05 s takes minutes to 60 and sets addHour. The second
         // check then resets minutes to 0 and adds an hour.
         if (minutes > 59)
         {
            addHour = true;
         }
         if (timeFromSeconds.Seconds < 20)
         {
            if (addHour)
            {
                minutes = 0;
                hours++;
                addHour = false;
            }
         }
        int actual_secs =   timeFromSeconds.Seconds;
        // Each part is padded to two digits, so 1 hour, 4 minutes and 7 seconds gives 01h:04m:07s.
        TimeSpan elapsed = new TimeSpan(hours, minutes, actual_secs);
        string time = string.Format("{0:D2}h:{1:D2}m:{2:D2}s", elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
        /*------------------------------------------------------------*/

         string message = "AutoDock Computation - Elapsed Time: " + time;

         try
         {
             // Any exception from the log update marks the form as closing, so later progress
             // reports skip logging instead of throwing again.
             if (!this.closingAutodock)
             {
                 UpdateStatusLog(message);
             }
         }
         catch
         {
             this.closingAutodock = true;
         }
    }
    
    private void backgroundWorkerAutoDock_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // Runs on the UI thread after the docking batch exits, so the run button is re-enabled
        // whatever the outcome.
        this.buttonRunAutoDock.Enabled = true;
        bool _process_interupted = false;

        // Every ligand's log is checked in turn; the results are shown once the last one passes.
        // With no log at all, the null path fails the check as before.
        int checkedLogs = 0;
        foreach (string dlgPathName in dlgPathNames.DefaultIfEmpty(null))
        {
        // The first failing log stops the loop, so at most one error box is shown per run.
        if (_process_interupted) break;
        checkedLogs++;
        if (System.IO.File.Exists(dlgPathName))
        {
            try
            {
                using (StreamReader reader = File.OpenText(dlgPathName))
                {
                    // Only the last 400 bytes of each log are searched for the completion marker.
                    // A log shorter than that makes the seek position negative, which throws and
                    // is treated by the catch as a failed job.
                    reader.BaseStream.Position = reader.BaseStream.Length - 400;
                    if (reader.ReadToEnd().Contains("Successful Completion"))
                    {
                        // checkedLogs counts every log visited, so this is true only at the last
                        // path. The lock file is therefore marked done, and the results event
                        // fires, once, after all logs have passed.
                        if (checkedLogs == dlgPathNames.Count)
                        {
                            writeDoneStatus();
                            showResultsEvent();
                        }
                    }
                    else
                    {
                        _process_interupted = true;
                        MessageBox.Show("Docking job not been properly completed", "Error!");
                    }
                }
            }
            catch
            {
                _process_interupted = true;
                MessageBox.Show("Docking job not been properly completed", "Error!");
            }
        }
        else
        {
            _process_interupted = true;
            MessageBox.Show("Docking job not been properly completed", "Error!");
        }
        }

        // On any failure the lock file is removed instead of being marked done.
        if (_process_interupted && System.IO.File.Exists(lockFilePath))
        {
            deleteFile(lockFilePath);
        }
    }

    private void writeDoneStatus()
    {
        // Rewrites the lock file: any line containing the tab-separated Running status becomes
        // exactly the Done status, and other lines are copied as they are. With no such line, the
        // file is left untouched.
        if (System.IO.File.Exists(lockFilePath))
        {
            string[] existingText = System.IO.File.ReadAllLines(lockFilePath);
            string statusRunning = "Status\tRunning";
            string statusDone = "Status\tDone";

            string[] resultsText = new string[existingText.Length];
            bool isDone = false;
            int i = 0;
            for (; i < existingText.Count(); i++)
            {
                resultsText[i] = existingText[i];
                if (existingText[i].Contains(statusRunning))
                {
                    resultsText[i] = statusDone;
                    isDone = true;
                }
            }
            if (!isDone) return;
            for (int j = i + 1; j < existingText.Count(); j++)
            {
                resultsText[j - 1] = existingText[j];
            }
            System.IO.File.WriteAllLines(lockFilePath, resultsText);

        }

    }

    private void backgroundWorker_PrepareLigand_DoWork(object sender, DoWorkEventArgs e)
    {
        // An empty entry for prepare_ligand4.py stops the run. The completion handler still fires
        // and checks whatever ligand output files are present.
        if(pythonScripts["prepare_ligand4.py"]== "") return;
       if (backgroundWorkerAutoGrid.CancellationPending)
        {
            e.Cancel = true;
            return;
        }
        if (ligands.Count == 0)
        {
            return;
        }
       if (!System.IO.Directory.Exists(workingDIR))  return;
       string batFile = String.Format("{0}\\{1}", workingDIR, "prepareLigand.bat");
       if (!System.IO.File.Exists(batFile)) return;

       StartScriptProcess(batFile, true);
    }
    
    private void backgroundWorker_PrepareLigand_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        if (ligands == null)
         {
            return;
         }

        // ligandFileNames is rebuilt from scratch, so it lists only checked ligands whose output
        // file exists. ligandsPrepared becomes true if at least one exists and is not cleared here
        // otherwise.
        ligandFileNames.Clear();
        foreach (Ligand lig in ligands)
        {
            if (lig.isChecked)
            {
                string ligOutputFile = workingDIR + lig.outputFileName;
                if (!File.Exists(ligOutputFile))
                {
                    string liginfo = "Prepration of ligand output file \"" + lig.outputFileName + "\" failed. Please verify the input file.";
                    this.ErrorStatusLog(liginfo);
                }
                else
                {
                    ligandsPrepared = true;
                    ligandFileNames.Add(lig.outputFileName);
                    string liginfo = "Ligand output file \"" + lig.outputFileName + "\" created in the working directory.";
                    this.SuccessStatusLog(liginfo);
                }
            }
        }


        // When ligand_dict.py is present in the working directory, it is parsed for the derived
        // atom types and each checked ligand's torsion count.
        String ligDictPath = workingDIR + "ligand_dict.py";
        if (File.Exists(ligDictPath))
        {
            LigandDict ld = new LigandDict(ligDictPath);
            ld.LDParse();
            if (ld.error != null)
            {
                String errorString = "Error in 'ligand_dict.py' file. Please verify the file in the working directory.";
                this.ErrorStatusLog(errorString);
            }
            else
            {
                String[] tmp = new String[ld.atomTypes.Keys.Count];
                ld.atomTypes.Keys.CopyTo(tmp, 0);
                String typeString = String.Join(", ", tmp);
                this.SuccessStatusLog("Derived Atom Types are: " + typeString);

            }


            foreach (Ligand lig in ligands)
            {
                
                if (lig.isChecked)
                {
                    // Torsion keys carry single quotes, so ligand abc is looked up as 'abc'. A
                    // missing key leaves torCount at 0, since TryGetValue writes the default. This
                    // loop runs even when parsing reported an error.
                    String ligName = "'" + lig.name + "'";
                    int torCount = 0;
                    ld.torsions.TryGetValue(ligName, out torCount);
                    lig.numTorsion = torCount;
                }
            }
         
        }
        
        // These run even when no ligand succeeded, so the list view is refreshed and the button
        // comes back after every attempt.
        ligandsRunDone = true;
        UpdateLigandListView();
        this.button_RunPrepareLigandScript.Enabled = true;

    }

    private void backgroundWorker_PrepareReceptor_DoWork(object sender, DoWorkEventArgs e)
    {
        if (pythonScripts["prepare_receptor4.py"] == "") return;
        if (backgroundWorker_PrepareReceptor.CancellationPending)
        {
            e.Cancel = true;
            return;
        }
        if (!System.IO.Directory.Exists(workingDIR)) return;
        string batFile = String.Format("{0}\\{1}", workingDIR, "prepareReceptor.bat");
  
        if (!System.IO.File.Exists(batFile)) return;

        // Any exception from the script run is swallowed, so the completion handler still runs and
        // reports from its file check.
        try
        {

            StartScriptProcess(batFile, true);
        }
        catch
        {
        }
     }

    private void backgroundWorker_PrepareReceptor_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
           
        // outputFileName is used as is, not joined with workingDIR, because the pre-preparation
        // completion has already set it to a full path ending in _adv.pdbqt.
        string rectOutputFile = receptor.outputFileName;
        if (!File.Exists(rectOutputFile))
        {
            string infrect = "Prepration of receptor file " + receptor.outputFileName + " failed. Please verify the input files.";
            this.ErrorStatusLog(infrect);
        }
        else
        {
            string infrect = "Receptor pdbqt '" + rectOutputFile + "' generated in the working directory";
            this.SuccessStatusLog(infrect);
            receptorPrepared = true;
        }
        this.button_RunPrepareReceptorScript.Enabled = true;
}

    private void backgroundWorker_PreparePreReceptor_DoWork(object sender, DoWorkEventArgs e)
    {
        // Pre-preparation needs the same prepare_receptor4.py entry as the main receptor step, but
        // runs receptorPrePrepration.bat.
        if (pythonScripts["prepare_receptor4.py"] == "") return;
        if (backgroundWorker_PrepareReceptor.CancellationPending)
        {
            e.Cancel = true;
            return;
        }
        if (!System.IO.Directory.Exists(workingDIR)) return;
        string batFile = String.Format("{0}\\{1}", workingDIR, "receptorPrePrepration.bat");
        if (!System.IO.File.Exists(batFile)) return;

        try
        {

            StartScriptProcess(batFile, true);
        }
        catch
        {
        }

    }

    private void backgroundWorker_PreparePreReceptor_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {

        // The intermediate file is looked for under workingDIR. On success it becomes the input of
        // the main step and the output is renamed; for example, name 1abc gives 1abc_adv.pdbqt in
        // the working directory. The receptor script is then regenerated into the editor.
        string rectOutputFile = System.IO.Path.Combine(workingDIR, receptor.outputFileName);
        if (!File.Exists(rectOutputFile))
        {
            string infrect = "Generation of " + receptor.outputFileName + " failed. Please verify the input files and restart the setup again.";
            this.ErrorStatusLog(infrect);
        }
        else
        {
            string infrect = "Intermediate pdbqt file " + receptor.outputFileName + " generated from the input pdb file.";
            this.SuccessStatusLog(infrect);
            receptor.inputFileName = System.IO.Path.Combine(workingDIR, receptor.outputFileName);
            receptor.outputFileName = System.IO.Path.Combine(workingDIR, receptor.name + "_adv.pdbqt");
            String prefixAtom = "";
            // With preserve charge checked, -C is passed as the prefix to generateReceptorScript;
            // otherwise an empty prefix is passed.
            if (checkBox_Receptor_PreserveCharge.Checked) prefixAtom = "-C";
            string scristr = generateReceptorScript(prefixAtom);
            this.receptorCommandText.Text = scristr;
        }
        this.button_RunPrepareReceptorScript.Enabled = true;

    }

    private void backgroundWorker_PrepareGPF_DoWork(object sender, DoWorkEventArgs e)
    {
        if (pythonScripts["prepare_gpf4.py"] == "") return;
        if (backgroundWorker_PrepareGPF.CancellationPending)
        {
            e.Cancel = true;
            return;
        }
        if (!System.IO.Directory.Exists(workingDIR)) return;
        string batFile = String.Format("{0}\\{1}", workingDIR, "prepareGPF.bat");
        if (!System.IO.File.Exists(batFile)) return;

      
            StartScriptProcess(batFile, true);    
    }
    
    private void backgroundWorker_PrepareGPF_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // The button is re-enabled before the file check, so it comes back even when the GPF is
        // missing.
        this.button_runPrepareGPF.Enabled = true;
        string fileName = workingDIR + receptor.gpfFileName;
        if (!File.Exists(fileName))
        {
            string infrect = "Prepration of GPF file " + receptor.gpfFileName + " failed. Please verify the input files.";
            this.ErrorStatusLog(infrect);
            return;
           }

        // User defined npts does not get set when the GPF is prepared once the work area grid box is unchecked,
        // so explicitly set the npts now.
        if (!checkBox_GridBoxDefault.Checked)//only when the determine grid box size option is enabled
        {
            AddUserNPTSToGPF();
        }
       gpfPrepared = true;
       string infrecta = "Grid parameter file \"" + receptor.gpfFileName + "\" created in the working directory.";
       this.SuccessStatusLog(infrecta);
       // The GPF path in txtBox_GPF is updated only after a successful run.
       txtBox_GPF.Text = fileName;
     }

    private void AddUserNPTSToGPF()//when the gpf is prepared explicitly set the npts (user defined ) again.
    {
        string fileName = workingDIR + receptor.gpfFileName;
        string[] existingText = System.IO.File.ReadAllLines(fileName);
        string[] resultsText = new string[existingText.Length];

        // Builds the replacement line from the spinners; for example, 40, 50 and 60 points give
        // npts 40 50 60 followed by the grid-points comment. Every line containing npts anywhere
        // is replaced by it.
        string statusText = String.Format("{0} {1} {2} {3} {4}", "npts", numericUpDown_numberOfPointsX.Value.ToString(), numericUpDown_numberOfPointsY.Value.ToString(), numericUpDown_numberOfPointsZ.Value.ToString(), "       # num.grid points in xyz");
        bool isDone = false;
        int i = 0;
        for (; i < existingText.Count(); i++)
        {
            if (existingText[i].Contains("npts"))
            {
                resultsText[i] = statusText;
                isDone = true;
            }
            else
            {
                resultsText[i] = existingText[i];
            }
        }
        // When no line contains npts, the file is not rewritten.
        if (!isDone) return;
        for (int j = i + 1; j < existingText.Count(); j++)
        {
            resultsText[j - 1] = existingText[j];
        }
        System.IO.File.WriteAllLines(fileName, resultsText);
    }

    private void backgroundWorker_PrepareDPF_DoWork(object sender, DoWorkEventArgs e)
    {
        if (pythonScripts["prepare_dpf4.py"] == "") return;
        if (backgroundWorker_PrepareDPF.CancellationPending)
        {
            e.Cancel = true;
            return;
        }
        if (!System.IO.Directory.Exists(workingDIR)) return;
        string batFile = String.Format("{0}\\{1}", workingDIR, "prepareDPF.bat");
        if (!System.IO.File.Exists(batFile)) return;

        StartScriptProcess(batFile, true);
    }

    private void backgroundWorker_PrepareDPF_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        this.button_prepareDPF.Enabled = true;
        // Each checked ligand gets its own success or error line. dpfPrepared becomes true if any
        // DPF exists and is not cleared here.
        foreach (Ligand lig in ligands)
        {
            if (lig.isChecked)
            {
                string fileName = workingDIR + lig.dpfFileName;
                if (!File.Exists(fileName))
                {
                    string infocol = "Prepration of DPF file " + lig.dpfFileName + " failed. Please verify the input files.";
                    this.ErrorStatusLog(infocol);

                }
                else
                {
                    dpfPrepared = true;
                    string infocol = "Docking parameter file \"" + lig.dpfFileName + "\" created in the working directory.";
                    this.SuccessStatusLog(infocol);
                }
            }
        }

    }

    private void backgroundWorker_writeConformation_DoWork(object sender, DoWorkEventArgs e)
    {
        // Unlike the other steps, this one checks no script entry or folder, only the batch file.
        if (backgroundWorker_writeConformation.CancellationPending)
        {
            e.Cancel = true;
            return;
        }
        
        string batFile = String.Format("{0}\\{1}", workingDIR, "writeConformations.bat");
        if (!System.IO.File.Exists(batFile)) return;
    
        StartScriptProcess(batFile, true);
    }

    private void backgroundWorker_writeConformation_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        
        
    }
        
    private void backgroundWorker_writeConformation_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {

        // Prepends an elapsed-time line so the newest message is at the top. TimeSpan.ToString
        // gives hh:mm:ss, so 125 becomes 00:02:05.
        TimeSpan timeFromSeconds = TimeSpan.FromSeconds(e.ProgressPercentage);
        DateTime dtForFlyawayNotify = new DateTime(timeFromSeconds.Ticks);
        String time = timeFromSeconds.ToString();

        string frommsg = statusTxtBox.Text;
        statusTxtBox.Text = "Writing Conformations - Elapsed Time: " + time;
        statusTxtBox.Text = statusTxtBox.Text + "\n" + frommsg;
    }

    private static object DisableFullScreen(object o)
    {
        // A null target leaves the registry alone and returns null.
        if (o == null) return null;
        Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Console", true);
        object ret = null;
        if (key != null)
        {
            ret = key.GetValue("FullScreen");
            // Values are compared as integers. If FullScreen already equals the target, null is
            // returned and nothing is written; otherwise the target is written and the earlier
            // value is returned. A missing value reads as null and converts to 0, so it counts as
            // already matching a target of 0.
            if (ToInt(ret) == ToInt(o))
            {
                ret = null;
            }
            else
            {
                key.SetValue("FullScreen", o);
            }
            key.Close();
        }
        return ret;
    }




    /// <summary>
    /// Any value Convert.ToInt32 rejects becomes 0, so unreadable registry data compares equal to a
    /// target of 0.
    /// </summary>
    static int ToInt(object o)
    {
        int i = 0;
        try
        {
            i = Convert.ToInt32(o);
        }
        catch
        {
        }
        return i;
    }


     /// <summary>
     /// Each event forwards add and remove to its private delegate field. For example,
     /// showAutodockResults is raised through showResultsEvent once every docking log has passed.
     /// </summary>
     public event SelectionBooleanEvent bSelected
		{
            add { SThreeDFlag += value; }
            remove { SThreeDFlag -= value; }
		}

		public event SelectionEvent bAtomSelected
		{
            add { bAtomSel += value; }
			remove { bAtomSel -= value; }
		}

		public event AtomLabelEvent SAtomLabel
		{
            add { SAtomLabelEvent += value; }
            remove { SAtomLabelEvent -= value; }
		}

        public event ReceptorC3XMLEvent importReceptorAsC3XML
		{
            add { retrieveReceptorC3XMLEvent += value; }
            remove { retrieveReceptorC3XMLEvent -= value; }
		}

        public event ShowResultsEvent showAutodockResults
		{
            add { showResultsEvent += value; }
            remove { showResultsEvent -= value; }
		}

        public event C3XMLAtomPropertyEvent removeC3XMLAtomProperty
		{
            add { C3XMLAtomPropertyEvent += value; }
            remove { C3XMLAtomPropertyEvent -= value; }
		}

        /// <summary>
        /// Wraps the public chem3DStatusFlag field, so it can be read or set through either the
        /// field or this property.
        /// </summary>
        public int Chem3DStatusFlag
        {
            get { return chem3DStatusFlag; }
            set { chem3DStatusFlag = value; }
        }

    }

}
