/*
 * Sets up a docking run: it finds the AutoDock executables and the AutoDockTools Python
 * preparation scripts and shows their status in two grids. It turns a loaded receptor and the
 * chosen ligand files into command lines for those scripts, writes the commands as batch files in
 * the working folder and starts background workers to run them. Ligands are rewritten as mol2
 * files with unique atom names, and their parsed templates are kept in mol2LigTemplates and saved
 * as JSON when ligand preparation starts. Receptor atom groups get a row of controls each, and
 * their values are saved into dictionaries keyed by control names. The constructor must fill
 * pythonScripts' keys before AutoDockTools_PATH is set, because that setter only checks scripts
 * already listed there.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace LanveTec
{
    public partial class AutoDockUI : AutoDock
    { 
        // Dictionary with Python scripts to be executed based on user operation
        private System.Collections.Generic.Dictionary<String, String>
            pythonScripts = new System.Collections.Generic.Dictionary<String, String>();
        /// <summary>
        /// Starts as the user's personal folder; AutoDockUI_Load replaces it with
        /// autodockWorkFolder through the WorkingDIR property.
        /// </summary>
        private string workingDIR = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        public bool showGridBox = true ;		
        //  dictDefinedGroup holds the groups defined on the Assignment panel indexed by a key built from the names of the group's controls.
        private System.Collections.Generic.Dictionary<string,DefinedGroup> 
            dictDefinedGroup = new System.Collections.Generic.Dictionary<string,DefinedGroup>();
        // lstgroupName holds the list of Group Names assigned to groups.
        private System.Collections.Generic.List<String> lstgroupName =
            new System.Collections.Generic.List<String>();
        // dictGroupName holds the groupname indexed by group key.
        private System.Collections.Generic.Dictionary<string, string> dictGroupName = 
            new System.Collections.Generic.Dictionary<string,string>(); 
        //  Hold the groupname and atoms name of the group.
        private System.Collections.Generic.Dictionary<string, string> controlIDGroupID = new System.Collections.Generic.Dictionary<string,string>();
        // Holds the flag to check whether any job has been defined or not on the application.
        public bool workFolderEmpty = true;
        // Holds the list of ligands chosen for docking.
        private System.Collections.Generic.List<String> ligandFileNames = 
            new System.Collections.Generic.List<String>();
        /// <summary>
        /// Receives one Mol2Template for each ligand that AddLigand converts successfully; the
        /// whole object is serialized to Mol2Template.json when ligand preparation starts.
        /// </summary>
        private Mol2LigandTemplates mol2LigTemplates = new Mol2LigandTemplates();

        public AutoDockUI()
        {
            InitializeComponent();

            // x and y are the layout cursor for group rows in panelDefineControls; AddControls
            // resets y to 77 when no group exists yet.
            x = panelDefineControls.Bounds.X + 2;
            y = panelDefineControls.Bounds.Y - 30;
            // "python.exe" is appended straight onto the folder text that setPythonPath returns,
            // with no separator added here.
            python = setPythonPath() ;
            if (python != null)
                python += "python.exe";
            else
            {
                MessageBox.Show("Please install python 2.5", "Error");
                noPython = true;
            }

            // Default autogrid location in the system folder; the Autodock_PATH setter replaces it
            // when autogrid4.exe is found in the chosen folder.
            autogridEXE = Environment.GetFolderPath(System.Environment.SpecialFolder.System) + "\\autogrid4.exe";
            
            // The timer raises OnTimedEvent once a second but is not started here.
            autogridTimer = new System.Timers.Timer();
            autogridTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);
            autogridTimer.Interval = 1000;
            // A lock file found on disk at startup is removed before anything else uses it.
            if (File.Exists(lockFilePath))
            {
                deleteFile(lockFilePath);
            }
            ligands = new System.Collections.Generic.List<Ligand>();
            mol2LigTemplates.mol2Template = new System.Collections.Generic.List<Mol2Template>();
			receptor = null;
			agParameters = new AutoGridParamers ();

            #region Default Python scripts to be used to create batch scripts for autogrid/autodock execution.
            // These keys are the only scripts AutoDockTools_PATH checks for; each value stays
            // empty until the script is found and is then replaced by its quoted full path.
            pythonScripts["prepare_ligand4.py"] = "";
            pythonScripts["prepare_receptor4.py"] = "";
            pythonScripts["prepare_gpf4.py"] = "";
            pythonScripts["prepare_dpf4.py"] = "";
            pythonScripts["write_conformations_from_dlg.py"] = "";
            pythonScripts["summarize_docking.py"] = "";
            pythonScripts["pdbqt_to_pdb.py"] = "";
            #endregion
            // Assigning the properties runs their setters, which clear and refill dataGridView1
            // and dataGridView2, so InitializeComponent must have run first.
            AutoDockTools_PATH = AutoDockPaths.AutoDockToolsFolder_PATH ;
            Autodock_PATH = AutoDockPaths.AutoDockExeFolder_PATH ;
        }

        /// <summary>
        /// Copies only the autodock executable path from another instance; InitializeComponent is
        /// not called here.
        /// </summary>
        public AutoDockUI(AutoDockUI ui)
        {
            autodockEXE = ui.autodockEXE;
        }

        #region UI events handling
        private void AutoDockUI_Load(object sender, EventArgs e)
        {
            closeForm("AutoDock Status");
            // The WorkingDIR setter also updates the text box; the folder is then created if it
            // does not exist.
            WorkingDIR = autodockWorkFolder;
            if (!System.IO.Directory.Exists(workingDIR))
            {
                System.IO.Directory.CreateDirectory(workingDIR);
            }
            textBox_WorkingDirectory.Text = workingDIR ;
            checkWorkingDirectoryOK();

            // Each download label's first link is replaced by one spanning the whole label text,
            // so a click anywhere on the label carries the download address as its link data.
            linkLabel_downloadAutoDock.Links.Remove(linkLabel_downloadAutoDock.Links[0]);
            linkLabel_downloadAutoDock.Links.Add(0, linkLabel_downloadAutoDock.Text.Length, "http://autodock.scripps.edu/downloads/previous-releases/autodock-4-2.3-1");
            linkLabel_downloadADT.Links.Remove(linkLabel_downloadADT.Links[0]);
            linkLabel_downloadADT.Links.Add(0, linkLabel_downloadADT.Text.Length, "http://mgltools.scripps.edu/downloads/previous-releases/mgltools-1-5.4/mgltools-1-5.4");
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
        }
        #endregion

        #region Program Properties (EXE Path, Scripts folder, Working folder)
        public string Autodock_PATH 
        { 
            get
            {
                return autodock_PATH;
            }
            set
            {
                // Clearing first keeps the grid at exactly two rows, one per executable, for the
                // folder just assigned.
                if (dataGridView1.Rows.Count > 0)
                {
                    dataGridView1.Rows.Clear();
                }
                autodock_PATH = value;
                // For a folder "C:\AD" the checked path is "C:\AD\autodock4.exe"; a trailing
                // separator in the folder would give a doubled backslash.
                String t = autodock_PATH + "\\" + "autodock4.exe";
                if (System.IO.File.Exists(t))
                {
                    // autodockEXE is only replaced when the file exists; otherwise it keeps its
                    // previous value and the row reads NOT FOUND.
                    autodockEXE = t;
                    dataGridView1.Rows.Add("autodock.exe", t, "OK");
                }
                else
                {
                    dataGridView1.Rows.Add("autodock.exe", t, "NOT FOUND");                    
                }
                t = autodock_PATH + "\\" + "autogrid4.exe";
                if (System.IO.File.Exists(t))
                {
                    autogridEXE = t;
                    dataGridView1.Rows.Add("autogrid.exe", t, "OK");
                    // Green is the column's default colour, while a missing file sets red on its
                    // own cell, and a cell style overrides the column default.
                    dataGridView1.Columns["ad_status_grid"].DefaultCellStyle.ForeColor = System.Drawing.Color.Green;
                    
                }
                else
                {
                    dataGridView1.Rows.Add("autogrid.exe", t, "NOT FOUND");
                    int x = dataGridView1.RowCount;
                    // RowCount - 1 is the row just added.
                    dataGridView1.Rows[x-1].Cells[2].Style.ForeColor = System.Drawing.Color.Red;
                }
            }
        }

        public string AutoDockTools_PATH
        {
            get
            {
                return adt_PATH;
            }
            set
            {
                if (dataGridView2.Rows.Count > 0)
                {
                    dataGridView2.Rows.Clear();
                }
                adt_PATH = value;
                // p ends with a backslash, so p + scriptName is a full file path inside
                // Utilities24.
                String p = adt_PATH + "\\MGLToolsPckgs\\AutoDockTools\\Utilities24\\";
                System.Collections.Generic.List<String> lstFound = new System.Collections.Generic.List<String>();
                // Values cannot be changed while enumerating Keys, so found names are gathered in
                // lstFound and their values updated in a second loop.
                foreach (String scriptName in pythonScripts.Keys)
                {
                    if (System.IO.File.Exists(p + scriptName))
                    {
                        lstFound.Add(scriptName);
                        dataGridView2.Rows.Add(scriptName, p, "OK");
                        dataGridView2.Columns["ad_scripts_status_grid"].DefaultCellStyle.ForeColor = System.Drawing.Color.Green;
                    }
                    else
                    {
                        dataGridView2.Rows.Add(scriptName, p, "NOT FOUND");
                        int x = dataGridView2.RowCount;
                        dataGridView2.Rows[x - 1].Cells[2].Style.ForeColor = System.Drawing.Color.Red;
                        ErrorStatusLog("'" + scriptName + "' script not found in the directory '" + p + "'.");
                    }
                }
                //Update prepare_filexxx scripts with the AutoDock tools path
                foreach (String f in lstFound)
                {
                    // The path is quoted because it is pasted directly into command lines and may
                    // contain spaces; scripts that were not found keep whatever value they had
                    // before.
                    pythonScripts[f] = "\"" + p + f + "\"";
                }
            }
        }

        private void button_SetAutoDockPath_Click(object sender, EventArgs e)
        {
            if (autodock_PATH != "")
            {
                folderBrowserDialog1.SelectedPath = autodock_PATH;
            }


            // On OK the setter rechecks both executables, and the folder is saved to the registry
            // under "EXEPath".
            if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Autodock_PATH = folderBrowserDialog1.SelectedPath;
                writeToRegistry(AutoDockPaths.regAutodockKey, "EXEPath", Autodock_PATH);
            }
        }

        public string WorkingDIR
        {
            get
            {
                return workingDIR;
            }
            set
            {
                // Only the field and the text box change; the folder is not created here.
                workingDIR = value;
                textBox_WorkingDirectory.Text = workingDIR;
            }
        }
        #endregion

        #region Program Properties Change events
        private void button_SetAutoDockToolsDirectory_Click(object sender, EventArgs e)
        {
            if (AutoDockTools_PATH != "")
            {
                folderBrowserDialog1.SelectedPath = AutoDockTools_PATH;
            }

            // On OK the setter rechecks every script and rebuilds their paths, and the folder is
            // saved under "TOOLSPath".
            if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AutoDockTools_PATH = folderBrowserDialog1.SelectedPath;
                writeToRegistry(AutoDockPaths.regAutodockKey, "TOOLSPath", AutoDockTools_PATH);
            }
        }
        #endregion

        #region Properties Status Logging events
        private void ThreadProcSafe()
        {
            this.SetText("This text was set safely.");
        }
        #endregion

        #region Receptor preparation dialog events
        public void ProcessReceptorPDB(String file)
        {
			// Each call replaces any previous receptor with a new one built from this file.
			try
			{
				// Create a new empty receptor
				receptor = new Receptor ();
				String s = Path.GetFileNameWithoutExtension (file);
				receptor.name = s;
				receptor.inputFileName = file;
				label_ReceptorFile.Text = "Receptor: " + receptor.inputFileName;

				// Show the user that the receptor pdb file is being converted to a special pdbqt format which can be used for input for docking.
				if (Path.GetExtension (file) != ".pdbqt")
				{
					// If the user wants preserve the changes made by Chemdraw 3D, then a intermediate pdbqt file will be created and used for the actual creation of the pdbqt file.
					receptor.outputFileName = s + "_gen.pdbqt";
					// The output file name has no folder part: for "prot.pdb" it is
					// "prot_gen.pdbqt", and generateReceptorScript keeps it because it is not
					// empty.
					String cmd = generateReceptorScript ("");
					writeReceptorScript ("receptorPrePrepration.bat", cmd);
					button_RunPrepareReceptorScript.Enabled = false;
					ErrorStatusLog ("Preparing intermediate pdbqt file...");
					// If the worker is already busy the batch file is still rewritten but not
					// started again.
					if (!backgroundWorker_PreparePreReceptor.IsBusy) {
						backgroundWorker_PreparePreReceptor.RunWorkerAsync ();
					}
				}
                else
                {
                    // A file that is already pdbqt only gets a command shown for the user to run,
                    // for example "C:\in\prot.pdbqt" gives an output of workingDIR\prot_adv.pdbqt.
                    receptor.outputFileName = Path.Combine(workingDIR, s + "_adv.pdbqt");
                    String arg = "";
                    if (checkBox_Receptor_PreserveCharge.Checked)
                    {
                        arg = "-C";
                    }
                    String cmd = generateReceptorScript(arg);
                    receptorCommandText.Text = cmd;
                }
			}
			catch
			{
			}

            #region Copy PDB to working folder
            try
            {
                // The copy name is built by appending to workingDIR directly, e.g. "prot" gives
                // workingDIR + "prot_adv_DockedReceptor.pdb", and an existing copy is overwritten;
                // the copy runs even when the steps above threw.
                String rnm = workingDIR + Path.GetFileNameWithoutExtension(file) + "_adv_DockedReceptor.pdb";
                System.IO.FileInfo fInfo = new System.IO.FileInfo(file);
                fInfo.CopyTo(rnm, true);
            }
            catch (Exception x)
            {
                ErrorStatusLog(x.Message); 
            }
            #endregion
        }

        /// <summary>
        /// Rebuilds the command whenever the box is toggled; -C is passed through to
        /// prepare_receptor4.py, and with no receptor loaded the text box is cleared because an
        /// empty command comes back.
        /// </summary>
        private void checkBox_Receptor_PreserveCharge_CheckedChanged(object sender, EventArgs e)
        {
            String flags = "" ;
            if (checkBox_Receptor_PreserveCharge.Checked)
            {
                flags = "-C";
            }
            String cmd = generateReceptorScript(flags);
            receptorCommandText.Text = cmd;
        }
        #endregion

        #region Receptor Script Handling events
        /// <summary>
        /// Returns "" when there is no receptor, its input name is empty or the file is missing;
        /// otherwise it gives python, the quoted script path, -r "input", -o "output" and the
        /// flags, e.g. for input "C:\r.pdb" and an empty output name: ...prepare_receptor4.py" -r
        /// "C:\r.pdb" -o "&lt;workingDIR&gt;r.pdbqt" -C. The chosen output name is written back
        /// into the receptor.
        /// </summary>
        private String generateReceptorScript(String flags)
        {
            String cmd = "";

            if (receptor == null)
                return cmd;

            if (receptor.inputFileName == "")
                return cmd;

            if (!System.IO.File.Exists(receptor.inputFileName))
                return cmd;

            String fl = flags; // -C -v

            String optOut = receptor.outputFileName == "" ? workingDIR + receptor.name + ".pdbqt" : receptor.outputFileName;
			cmd = String.Format("{0} {1} -r \"{2}\" -o \"{3}\" {4}", python, pythonScripts["prepare_receptor4.py"], receptor.inputFileName, optOut, fl);
			receptor.outputFileName = optOut;
            return cmd ;
        }

        private void button_RunPrepareReceptorScript_Click(object sender, EventArgs e)
        {
            // The text box contents are run as they stand, so edits the user made to the command
            // are kept.
            if (receptorCommandText.Text.Trim() != "" && receptor != null)
            {
                writeReceptorScript ("prepareReceptor.bat", receptorCommandText.Text);

                if (!backgroundWorker_PrepareReceptor.IsBusy)
                {
                    button_RunPrepareReceptorScript.Enabled = false;
                    backgroundWorker_PrepareReceptor.RunWorkerAsync();
                }
                
            }
            else
            {
                String s = "Please load the receptor for preparing pdbqt.";
                ErrorStatusLog(s);
            }
        }

        private void writeReceptorScript (String fileName, String command)
        {
            // The batch file always goes into the working folder under the given name; an existing
            // file of that name is deleted first.
            String path = String.Format("{0}\\{1}", workingDIR, fileName);
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            System.IO.StreamWriter sh = new System.IO.StreamWriter(path);
            sh.WriteLine(command);
            sh.Close();
        }
        
        /// <summary>
        /// Writes the no-flag command to prepareReceptor.bat and opens it in Notepad;
        /// button_RunPrepareReceptorScript_Click later rewrites this file from receptorCommandText
        /// before running it.
        /// </summary>
        private void button_GenerateEditPrepareReceptorScript_Click(object sender, EventArgs e)
        {
            // Nothing is done when no receptor has been loaded.
            if (receptor == null || receptor.inputFileName == "")
                return;

            if (!System.IO.File.Exists(receptor.inputFileName))
                return;

            String path = String.Format("{0}\\{1}", workingDIR, "prepareReceptor.bat");
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            System.IO.StreamWriter sh = new System.IO.StreamWriter(path);
            String flags = "";
			String optOut = receptor.outputFileName == "" ? workingDIR + receptor.name + ".pdbqt" : receptor.outputFileName;
			String cmd = String.Format("{0} {1} -r \"{2}\" -o \"{3}\" {4}", python, pythonScripts["prepare_receptor4.py"], receptor.inputFileName, optOut, flags);
			receptor.outputFileName = optOut;
            sh.WriteLine(cmd);
            sh.Close();

            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = "notepad.exe";
            process.StartInfo.Arguments = path;
            process.Start();
            // WaitForExit blocks the UI thread until Notepad is closed.
            process.WaitForExit();
        }
        #endregion

        #region Ligand preparation dialog events
        public void AddLigand(String file, String name)
        {
            // The ligand is added before conversion and removed again if conversion fails or
            // throws; numTorsion -1 is shown as "undefined" in the list.
            Ligand l = new Ligand();
            l.name = name;
            l.inputFileName = file;
            l.isChecked = true;
            l.numTorsion = -1;
            l.outputFileName = "";
            ligands.Add(l);
            // Clearing ligandsPrepared makes UpdateLigandListView rebuild the preparation
            // commands.
            ligandsPrepared = false;			
			Mol2Template tmp_ligand = new Mol2Template ();
            #region Copy PDB/mol files to working folder
            try
            {
                // For "C:\lig\abc.mol2" the rewritten copy is workingDIR + "abc.mol2";
                // CreateMol2LigandTemplate parses the input by its @<TRIPOS> section markers.
                String dockingLigand = workingDIR + Path.GetFileNameWithoutExtension(l.inputFileName) + ".mol2" ; // Save as mol2
                tmp_ligand = CreateMol2LigandTemplate (dockingLigand, l.inputFileName);
                
                if (tmp_ligand ==  null)
                {
                    l.isChecked = false;
                    ligands.Remove(l);
                    ErrorStatusLog("Could not process the input ligand " + l.inputFileName + ".");
                    return;
                }
                tmp_ligand.ligNm = l.name;
				// From here on the ligand points at the rewritten copy, so the preparation
				// commands use the file with unique atom names.
				l.inputFileName = dockingLigand ;
                mol2LigTemplates.mol2Template.Add (tmp_ligand);
            }
            catch (Exception x)
            {
                ErrorStatusLog(x.Message);
                ligands.Remove(l);
            }
            #endregion
        }

        public void UpdateLigandListView()
        {
            try
            {
                // Setting Checked on added items raises ItemChecked; the flag makes
                // updateLigandsOnCheckedChanged return at once during the rebuild.
                ligandListUpdating = true;
                listView_Ligands.Items.Clear(); 
                foreach (Ligand l in ligands)
                {
                    ListViewItem tmpItem = new ListViewItem(l.name);
                    String t = (l.numTorsion == -1) ? "undefined" : l.numTorsion.ToString() ;
                    tmpItem.SubItems.Add(t);
                    tmpItem.SubItems.Add(l.inputFileName);
                    tmpItem.SubItems.Add(l.outputFileName);
                    tmpItem.Checked = l.isChecked;
                    listView_Ligands.Items.Add(tmpItem);
                }
                // ligandsRunDone skips one rebuild of the commands and is then reset, so the next
                // update rebuilds them again unless ligands are prepared.
                if (!ligandsPrepared && !ligandsRunDone)
                {
                    createLigandPreprationCommands();
                }
                ligandsRunDone = false;
                ligandListUpdating = false;
            }
            catch
            {
            }
        }

        private void updateLigandsOnCheckedChanged(object sender, ItemCheckedEventArgs e)
        {
            if (ligandListUpdating)
                return;
            
            try
            {
                ListViewItem item = e.Item ;
                foreach (Ligand l in ligands)
                {
                    // Matching is by name, so every ligand sharing the item's name takes the new
                    // checked state.
                    if (l.name == item.Text)
                    {
                        l.isChecked = item.Checked;
                    }
                }
                ligandsPrepared = false ;
                createLigandPreprationCommands();
            }
            catch
            {
            }
        }

        public void createLigandPreprationCommands()
        {
			try {
				// Rebuilds the whole command text: one line per checked ligand whose input file
				// exists.
				ligandCommandText.Text = "";
				bool modeSelected = false;
				ligandListChanged = true;
				if (ligands.Count > 0)
				{
				foreach (Ligand l in ligands)
				{
					if (l.isChecked)
					{
						modeSelected = true;
						// A checked ligand with a missing file still counts as selected, so it
						// suppresses the "choose" message while producing no command.
						if (l.inputFileName == "" || !System.IO.File.Exists(l.inputFileName))
							continue;

						String options = "-d ligand_dict.py" ;
						// The default output has no folder: ligand "abc" gives "abc.pdbqt", and
						// the name is stored back so later rebuilds reuse it.
						String optOut = l.outputFileName == "" ? l.name + ".pdbqt" : l.outputFileName;
						String cmd = String.Format("{0} {1} -l \"{2}\" -o \"{3}\" {4}", python, pythonScripts["prepare_ligand4.py"], l.inputFileName, optOut, options);
						ligandCommandText.Text += cmd + "\n";
						l.outputFileName = optOut;
					}
				}
				}
				else
				{
					String s = "Please load the ligand(s) to process." ;
					ErrorStatusLog (s);
				}
				if (ligands.Count > 0 && !modeSelected)
				{
					String s = "Please choose the ligand(s) to process.";
					ErrorStatusLog(s);
				}
            }
            catch
            {
            }
        }

        /*Takes the input ligand mol2 file and changes the atomnames of repeated atoms to make them unique.
         * */
        private Mol2Template CreateMol2LigandTemplate (String dockingLigand, String p)
        {
            // These queries are deferred, so each use below (ToArray, both foreach loops and the
            // Union) runs ReadLinesEnumerable over the source again.
            var filledInLines = from line in AutoDock.ReadLinesEnumerable (p)
                                         select line;
            // Header is every line before the first "@<TRIPOS>ATOM" line; atoms are the lines
            // between that marker and "@<TRIPOS>BOND"; bondLines starts at the BOND marker and
            // runs to the end, so any later sections are included in it.
            var headerLines = filledInLines.TakeWhile (line => !line.Contains ("@<TRIPOS>ATOM"));
            var atomLines = filledInLines.SkipWhile ( line => !line.Contains ("@<TRIPOS>ATOM")).Skip (1)
                .TakeWhile (line => !line.Contains ("@<TRIPOS>BOND"));
            var bondLines = filledInLines.SkipWhile (line => !line.Contains ("@<TRIPOS>BOND"));
            Mol2Template mTmp = new Mol2Template () ;          
            mTmp.mTmp= new System.Collections.Generic.List<Mol2AtomTemplate> () ;
            mTmp.header = headerLines.ToArray () ;

            //sample : 2 C             0.3320    -2.2140     0.8578 C.ar    2 LIG     0.0000
            // 1. Find the atom names of the atoms forming particular functional group (XX)
            System.Collections.Generic.Dictionary<string,System.Collections.Generic.List<string>> atomIdsByName = 
                new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> ();
            foreach (String atom in atomLines)
            {
                // After splitting on whitespace, field 0 is the atom id, field 1 the atom name and
                // field 5 the atom type, as in the sample above.
                string[] trimmedAtom = System.Text.RegularExpressions.Regex.Split (atom.Trim(), "\\s+");// Remove any whitespaces

                // Groups atom ids by name, e.g. ids 2 and 5 both named C give C -> [2, 5], while O
                // with id 3 alone gives O -> [3].
                if (atomIdsByName.ContainsKey (trimmedAtom[1]))
                {
                    atomIdsByName[trimmedAtom[1]].Add (trimmedAtom[0]) ; 
                }
                else
                {
                    System.Collections.Generic.List<String> atomIds = new System.Collections.Generic.List<string> () ;
                    atomIds.Add (trimmedAtom[0]) ;
                    atomIdsByName.Add (trimmedAtom[1], atomIds) ;

                }
            }
            System.Collections.Generic.Dictionary<string,string> newNameByAtomId = new System.Collections.Generic.Dictionary<string, string> () ;
            // Change the atom names
            foreach (var item in atomIdsByName)
            {
                // Assign new atom number
                if (item.Value.Count > 1)
                {
                    // Names used more than once get a counter: C with ids 2 and 5 becomes C1 and
                    // C2.
                    var s = 1 ;
                    foreach (string x in item.Value) 
                    {
                        String z = item.Key + s.ToString () ;
                        // Only the original names are checked for a clash: if the file already has
                        // an atom named C1, z grows "C1" -> "C11", and past 10 characters the
                        // ligand is refused.
                        while (atomIdsByName.Keys.Contains (z))
                        {
                            z = z + s.ToString () ;
                            // Multiple subscripting not available in GA, so return null (skip ligand for preparation)
                            if (z.Length > 10)
                            {
                                ErrorStatusLog ("Atom name cannot be identified") ;
                                return null;
                            }
                        }
                        // An atom id that appears twice throws here; AddLigand's catch logs the
                        // message and drops the ligand.
                        newNameByAtomId.Add(x,z) ;
                        s++ ;
                    }
                }

                // Assign same atom number (without grouped subscript)
                else
                {
                    try
                    {
                        // A name used once keeps its name; Add only throws if this id was already
                        // given a name, and then the ligand is refused.
                        newNameByAtomId.Add(item.Value[0], item.Key) ;
                    }
                    catch
                    {
                        ErrorStatusLog ("Atom name cannot be identified");
                        return null ; 
                    }
                }
            }
            // Reformat the atom template
            System.Collections.Generic.List<string> newAtomTemplate = new System.Collections.Generic.List<string> () ;
            // The marker is added back because atomLines skipped it.
            newAtomTemplate.Add ("@<TRIPOS>ATOM") ;
            foreach (var item in atomLines)
            {
                string[] trimmedAtom = System.Text.RegularExpressions.Regex.Split (item.Trim(), "\\s+");// Remove any whitespaces
                Mol2AtomTemplate atomTmp = new Mol2AtomTemplate ();
                // Each atom keeps its id, original name, new unique name and type, which are the
                // values serialized into Mol2Template.json.
                atomTmp.aIdx = trimmedAtom[0] ;
                atomTmp.aNm = trimmedAtom[1].Trim() ;
                atomTmp.uAtNm = newNameByAtomId[trimmedAtom[0]];
                // Pick the right atom type for functional groups. (So Ex: C.ar will be taken instead of C.1 from original file)
                atomTmp.aTp = trimmedAtom[5];
                trimmedAtom[1] = newNameByAtomId[trimmedAtom[0]] ;
                // Fields are rejoined with tabs, so the original column spacing is replaced while
                // every other field keeps its value.
                String item1 = string.Join (System.Convert.ToString ('\t'), trimmedAtom);

                newAtomTemplate.Add (item1);
                mTmp.mTmp.Add (atomTmp) ;
            }

            // Union is a set union, so a line that appears more than once across header, atoms and
            // bonds is written only once, at its first position.
            var q3 = headerLines.Union (newAtomTemplate).Union (bondLines);
            String[] str = q3.ToArray () ;
            // bond keeps the BOND marker and every line after it.
            mTmp.bond = bondLines.ToArray();

            // The rewritten ligand overwrites any file already at the docking path.
            File.WriteAllLines(dockingLigand, str);
            return mTmp ;
        }

        private void writeLigandCommand()
        {
            // The whole command text, one line per ligand, becomes prepareLigand.bat in the
            // working folder.
            String path = String.Format("{0}\\{1}", workingDIR, "prepareLigand.bat");
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            System.IO.StreamWriter sh = new System.IO.StreamWriter(path);
            sh.WriteLine(ligandCommandText.Text);
            sh.Close();
        }
        
        private void button_RunPrepareLigandScript_Click(object sender, EventArgs e)
        {
            // Remove the existing ligand dictionary file
            String fNm = workingDIR + "ligand_dict.py";
            // The dictionary file is named by appending to workingDIR directly and is removed so
            // that the run does not start with one left on disk.
            if (System.IO.File.Exists (fNm)) {
                System.IO.File.Delete (fNm);
            }
            if (ligandCommandText.Text.Trim() != "" && ligands != null)
            {
				writeLigandCommand ();
                if (!backgroundWorker_PrepareLigand.IsBusy)
                {
                    button_RunPrepareLigandScript.Enabled = false;
                    // The JSON is written only when the worker is actually started, and it is
                    // written while the worker runs.
                    backgroundWorker_PrepareLigand.RunWorkerAsync();
                    // The whole mol2LigTemplates object is serialized, one template for each
                    // successful AddLigand call.
                    var serializer = new System.Web.Script.Serialization.JavaScriptSerializer ();
                    string file = serializer.Serialize (mol2LigTemplates);
                    
                    string m2TJson = Path.Combine (workingDIR, "Mol2Template.json");
                    File.WriteAllText (m2TJson, file);
                }
            }
            else
            {
                String s = "Please load the ligand(s).";
                ErrorStatusLog(s);
            }
        }
        #endregion
        #region Receptor torsion modification
        private void AddNewGroup_Click(object sender, EventArgs e)
        {
			// Groups can only be created once a receptor has been loaded.
			if (receptor == null) {
				ErrorStatusLog ("Please load the receptor file for creating groups.");
				return;
			}
            bool flag = false;
            // SThreeDFlag's result decides between building a row and showing the selection
            // warning.
            flag = SThreeDFlag.Invoke();
            //Save previous controls values
            bool valuesSaved = SavePreviousValues();
            //If user changes nothing and creates a group then valuesSaved returns false because
            //new group id been created but txtAtomName and txtGroupName are null. 
            //So we have to come out of this method. Otherwise it will delete the previous group and creates the new group.
            if (!valuesSaved)
            {
                return;
            }
            if (flag == true)
            {
                //Group on label as been chosen with help of mouse              
                string str_atomLabel="";
                str_atomLabel=SAtomLabelEvent.Invoke();
                // An empty label from SAtomLabelEvent means no row is created.
                if (str_atomLabel == "")
                {
                    ErrorStatusLog("Could not create a group as the atoms selected are improper");
                    return;
                }
                // While ActiveGroup is false, the panel is enabled and DefineLabels runs before
                // the row is added.
                if (!ActiveGroup)
                {
                    panelDefineControls.Enabled = true;
                    DefineLabels();
                    toolTip = new ToolTip();
                }
                try
                {
                    string[] strLabels=str_atomLabel.Split(':');
                    // The third ':'-separated part of the label is stored under the current
                    // nameSymbol, the same number AddControls gives the row; a label with fewer
                    // parts or a repeated key throws and is ignored.
                    controlIDGroupID.Add(nameSymbol.ToString(), strLabels[2]);
                }
                catch
                {
                }
                AddControls(str_atomLabel);
            }
            else
            {
                MessageBox.Show("Please make a selection using the pointer tool.", "ChemBio3D Ultra", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }


        /// <summary>
        /// Builds one row of six controls in a GroupBox, each named with nameSymbol as a suffix so
        /// SavePreviousValues can find them by name. With panel X = P, the controls sit at P+2,
        /// P+110, P+218, P+261, P+324 and P+387.
        /// </summary>
        private void AddControls(string strAtomLabel)
        {

            // The first row goes at y 77, and later rows are 53 apart (50 tall plus a 3 pixel
            // gap).
            if (dictDefinedGroup.Count < 1)
                y = 77;

            x = panelDefineControls.Bounds.X + 1;


            GroupBox grpControl = new GroupBox();
            grpControl.Location = new System.Drawing.Point(x, y);
            grpControl.Size = new System.Drawing.Size(427, 50);
            grpControl.Name = "grpControl" + nameSymbol.ToString();
            grpControl.Visible = true;
            grpControl.Enabled = true;
            grpControl.Leave += new EventHandler(this.grpControl_Leave);
            grpControl.GotFocus += new EventHandler(this.grpControl_GotFocus);
            grpControl.KeyPress += new KeyPressEventHandler(this.grpControl_KeyPress);
            grpControl.KeyDown += new KeyEventHandler(this.grpControl_KeyDown);
            panelDefineControls.Controls.Add(grpControl);

            // To define the XX group name.
            x = panelDefineControls.Bounds.X + 2;
            TextBox txtAtomName = new TextBox();
            txtAtomName.Location = new System.Drawing.Point(x, 15);
            txtAtomName.Size = new System.Drawing.Size(100, 30);           
            txtAtomName.Name = "txtAtomName" + nameSymbol.ToString();
            txtAtomName.Visible = true;
            txtAtomName.ReadOnly = true;
            // The atom label comes from the selection and cannot be edited.
            txtAtomName.Text = strAtomLabel;

            txtAtomName.GotFocus += new EventHandler(this.txtAtomName_GotFocus);
            grpControl.Controls.Add(txtAtomName);

            x = x + 100 + 8;
            // To define the group name.
            TextBox txtGroupName = new TextBox();
            txtGroupName.Location = new System.Drawing.Point(x, 15);
            txtGroupName.Size = new System.Drawing.Size(100, 30);
            txtGroupName.Visible = true;
            txtGroupName.Enabled = true;
            txtGroupName.Text = "Group " + nameSymbol.ToString();
            txtGroupName.SelectionStart = 0;
            // MaxLength 10 is the same limit that txtGrpName_KeyPress warns about.
            txtGroupName.MaxLength = 10;
            txtGroupName.Name = "txtGrpName" + nameSymbol.ToString();
            txtGroupName.TextChanged += new EventHandler(this.txtGrpName_TextChanged);
            txtGroupName.KeyPress += new KeyPressEventHandler(this.txtGrpName_KeyPress);
            grpControl.Controls.Add(txtGroupName);

            x = x + 100 + 8;
            // To define Radius factor for tethering.
            TextBox txtRadius = new TextBox();
            txtRadius.Location = new System.Drawing.Point(x, 15);
            txtRadius.Size = new System.Drawing.Size(30, 30);
            txtRadius.Visible = true;
            txtRadius.Enabled = true;
            txtRadius.Name = "txtRadius" + nameSymbol.ToString();
            // SavePreviousValues refuses a radius that is empty, not a number or zero, so the
            // default starts valid.
            txtRadius.Text = "3.5";
            txtRadius.TextChanged += new EventHandler(this.txtRadius_TextChanged);
            grpControl.Controls.Add(txtRadius);

            x = x + 35 + 8;
            // To choose the inside position.
            RadioButton ChkPosInside = new RadioButton();
            ChkPosInside.Location = new System.Drawing.Point(x, 15);
            ChkPosInside.Size = new System.Drawing.Size(50, 30);
            ChkPosInside.Name = "ChkPosInside" + nameSymbol.ToString();
            ChkPosInside.Checked = false;
            ChkPosInside.Visible = true;
            ChkPosInside.Enabled = true;
            grpControl.Controls.Add(ChkPosInside);

            x = x + 55 + 8;
            // To choose the outside position.
            RadioButton ChkPosOutside = new RadioButton();
            ChkPosOutside.Location = new System.Drawing.Point(x, 15);
            ChkPosOutside.Size = new System.Drawing.Size(50, 30);
            ChkPosOutside.Name = "ChkPosOutside" + nameSymbol.ToString();
            // Both radio buttons share this GroupBox, so they are mutually exclusive, and Outside
            // starts selected.
            ChkPosOutside.Checked = true;
            ChkPosOutside.Visible = true;
            ChkPosOutside.Enabled = true;
            grpControl.Controls.Add(ChkPosOutside);//To OutSide

            x = x + 55 + 8;
            //To delete the Group Control
            Button btnDeleteGrp = new Button();
            btnDeleteGrp.Location = new System.Drawing.Point(x, 15);
            btnDeleteGrp.Size = new System.Drawing.Size(30, 30);
            btnDeleteGrp.Text = " X ";
            btnDeleteGrp.Name = "btnDeleteGroup" + nameSymbol.ToString();
            btnDeleteGrp.Visible = true;
            btnDeleteGrp.Enabled = true;
            btnDeleteGrp.Click += new System.EventHandler(this.btnDeleteGroup_Click);
            grpControl.Controls.Add(btnDeleteGrp);
            grpControl.Focus();
            // Numbers are not reused when rows are deleted; SavePreviousValues resets nameSymbol
            // to 0 only when no rows remain.
            nameSymbol = nameSymbol + 1;
            y = y + 53;

            // When the next position would pass the panel height, y steps back one row so it stays
            // inside the panel.
            if (panelDefineControls.Height < y)
            {
                y = y - 53;
            }
        }

        private void txtGrpName_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBox txtGroupName = (TextBox)sender;
            // Keys.Back and Keys.Return convert to backspace (8) and carriage return (13), which
            // never trigger the warning.
            if (e.KeyChar == Convert.ToChar(Keys.Back) || e.KeyChar == Convert.ToChar(Keys.Return))
            {
            }
            else
            {
                // With 10 characters already there, MaxLength blocks the key and the message
                // explains why.
                if (txtGroupName.Text.Length == 10)
                {
                    MessageBox.Show("Invalid input. Value must be <=10 characters");
                }
            }

        }

        private void grpControl_KeyDown(object sender, KeyEventArgs e)
        {

        }
        private void grpControl_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void txtAtomName_GotFocus(object sender, EventArgs e)
        {
            TextBox txtAtomName = (TextBox)sender;
            // The tooltip shows the full label, which may not fit the 100 pixel box, and the label
            // is then passed to bAtomSel.
            toolTip1.SetToolTip(txtAtomName, txtAtomName.Text);
            String strAtomLabel = txtAtomName.Text;
            bAtomSel.Invoke(strAtomLabel);
        }

        private void grpControl_GotFocus(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Scans ids 0 to nameSymbol - 1, reads each existing row's controls by name and stores a
        /// DefinedGroup under "txtAtomName{n}txtGrpName{n}", e.g. "txtAtomName2txtGrpName2" for row
        /// 2, replacing any earlier entry. It stops at the first empty group name or zero radius,
        /// so rows before that one stay saved.
        /// </summary>
        private bool SavePreviousValues()
        {
            bool boolReturn = true;
            int totalGrpControl = 0;
            if (nameSymbol > 0)
            {
                int nameSymbol1 = new int();
                for (int loop = 0; loop < nameSymbol; loop++)
                {
                    if (panelDefineControls.Controls.ContainsKey("grpControl" + loop))
                    {
                        nameSymbol1 = (int)loop;
                        String str_Count = nameSymbol1.ToString();
                        GroupBox previousGroup = null;
                        if (panelDefineControls.Controls.ContainsKey("grpControl" + str_Count))
                        {
                            Control[] control = panelDefineControls.Controls.Find("grpControl" + str_Count, true);
                            if (control.Length == 0)
                            {
                                continue;
                            }
                            previousGroup = (GroupBox)control[0];
                        }
                        String txtAtomLabel = null;
                        String txtStr_GrpName = null;
                        float radius = 0;
                        bool j_isChkPosInside = false;
                        bool j_isChkPosOutside = false;

                        if (previousGroup != null)
                        {
                            foreach (Control Current in previousGroup.Controls)
                            {
                                if (Current.Name.CompareTo("txtAtomName" + str_Count) == 0)
                                {
                                    txtAtomLabel = Current.Text;
                                }
                                else if (Current.Name.CompareTo("txtGrpName" + str_Count) == 0)
                                {
                                    if (Current.Text == "")
                                    {
                                        MessageBox.Show("Groupname should not be null", "ChemBio3D Ultra", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                        return false;
                                    }
                                    else
                                    {
                                        txtStr_GrpName = Current.Text;
                                    }
                                }
                                else if (Current.Name.CompareTo("txtRadius" + str_Count) == 0)
                                {
                                    // Text that is not a number is read as zero and refused below.
                                    if (Current.Text == "")
                                    {
                                        radius = 0;
                                    }
                                    else
                                    {
                                        // Text that is not a number is read as zero and refused
                                        // below.
                                        float.TryParse(Current.Text, out radius);
                                    }
                                    if (radius == 0)
                                    {
                                        MessageBox.Show("Radius should be > 0", "ChemBio3D Ultra", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                        return false;
                                    }
                                }
                                else if (Current.Name.CompareTo("ChkPosInside" + str_Count) == 0)
                                {
                                    RadioButton checkBox = (RadioButton)Current;
                                    if (checkBox.Checked)
                                    {
                                        j_isChkPosInside = true;
                                    }
                                }
                                else if (Current.Name.CompareTo("ChkPosOutside" + str_Count) == 0)
                                {
                                    RadioButton checkBox = (RadioButton)Current;
                                    if (checkBox.Checked)
                                    {
                                        j_isChkPosOutside = true;
                                    }
                                }
                            }
                            DefinedGroup objGroupObject = new DefinedGroup();
                            objGroupObject.atomName = txtAtomLabel;
                            objGroupObject.Groupname = txtStr_GrpName;
                            objGroupObject.raduis = radius;
                            objGroupObject.posinside = j_isChkPosInside;
                            objGroupObject.posOutside = j_isChkPosOutside;
                            // lstgroupName gets one entry for every saved row on every call.
                            lstgroupName.Add(txtStr_GrpName);
                            if (dictDefinedGroup.ContainsKey("txtAtomName" + str_Count + "txtGrpName" + str_Count))
                            {
                                dictDefinedGroup.Remove("txtAtomName" + str_Count + "txtGrpName" + str_Count);
                                dictGroupName.Remove("txtAtomName" + str_Count + "txtGrpName" + str_Count);

                            }
                            dictDefinedGroup.Add("txtAtomName" + str_Count + "txtGrpName" + str_Count, objGroupObject);
                            dictGroupName.Add("txtAtomName" + str_Count + "txtGrpName" + str_Count, txtStr_GrpName);
                        }
                        totalGrpControl++;
                    }
                }
            }
            // When no rows remain, numbering restarts from 0 for the next row.
            if (totalGrpControl == 0)
            {
                nameSymbol = 0;
            }
            return boolReturn;
        }
        #endregion Load Coordinates
    }    
}
