/*
 * Drives the docking workflow from the form: it checks the prepared state, writes batch files that
 * run autogrid and autodock, starts background workers, and opens parameter files in Notepad for
 * hand edits. All user feedback goes to statusTxtBox, which shows the newest entry at the top.
 * Error text is red and other text is in the normal control colour. Threaded helpers route process
 * output to the UI thread through Invoke. A flag named workFolderEmpty, set by the
 * working-directory check and by a file watcher, keeps every tab but the general tab locked until
 * the work folder is writable, has no files and has no spaces in its path.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.Management;
using System.Timers;

namespace LanveTec
{
	public partial class AutoDockUI : AutoDock
	{
		private void numericUpDown_generations_ValueChanged(object sender, EventArgs e)
		{
			// A new generation count clears updateTemplateDPFStatus, so later code can tell that
			// the DPF template no longer matches the controls.
			setUpdateDPFTemplateStatus(false);
		}

		private void numericUpDown_docking_ValueChanged(object sender, EventArgs e)
		{
			// Same effect as the generations handler: a change to the docking count also marks the
			// DPF template status as cleared.
			setUpdateDPFTemplateStatus(false);
		}

		private void setUpdateDPFTemplateStatus(bool p)
		{
			// The flag is set to false whatever value is passed in.
			updateTemplateDPFStatus = false;
		}

        private void buttonEditGPF_Click(object sender, EventArgs e)
        {
            // The GPF can be edited only after both the receptor object and its prepared pdbqt
            // exist, and after the GPF itself has been prepared.
            if((receptor == null) || (receptorPrepared == false))
            {
                ErrorStatusLog("Please prepare the receptor pdbqt file.");
                return;
            }

            if (gpfPrepared == false)
            {
                ErrorStatusLog("Please prepare the gpf.");
                return;
            }

			// The GPF path is workingDIR joined straight to the file name, so workingDIR must end
			// with a separator.
			if (File.Exists(workingDIR + receptor.gpfFileName))
			{
			    try
			    {
                    // Notepad is started without waiting, so this handler returns at once while
                    // the file is still open for editing.
                    System.Diagnostics.Process proc = new System.Diagnostics.Process();

			        proc.StartInfo.FileName = "notepad.exe";
			        proc.StartInfo.Arguments = workingDIR + receptor.gpfFileName;
			        proc.Start();
			    }
			    catch
			    {
			    }
			}
			else
			{

				ErrorStatusLog("GPF file not found.");
			    return;
			}

            // The warning is logged only when the file exists; the missing-file branch returns
            // before this point.
            string msg = "You are modifying the script manually. If done incorrectly, this may cause the job to not be performed properly.";
            ErrorStatusLog(msg);
        }

        private void buttonRunAutoGrid_Click(object sender, EventArgs e)
        {
            if (receptor == null)
            {
                ErrorStatusLog("Please prepare the receptor pdbqt file.");
                return;
            }

            // The batch file is rewritten on each click, even when the worker is busy and no new
            // run starts.
            writeAutoGridCommand();
            if (!backgroundWorkerAutoGrid.IsBusy)
            {
                backgroundWorkerAutoGrid.RunWorkerAsync();
            }
        }

        private void writeAutoGridCommand()
        {
            // Only the base name is kept, so a GPF named rec.gpf gives rec, and the stale log
            // deleted is workingDIR plus rec.glg.
            var fileName = Path.GetFileNameWithoutExtension(workingDIR + receptor.gpfFileName);
            deleteFile(workingDIR + fileName + ".glg");

            // For rec.gpf the line reads: autogrid path -p "dir\rec.gpf" -l "rec.glg" ~. The log
            // is given by bare name, unlike writeAutoDockCommand, which passes a full path.
            string command = autogridEXE + " -p " + "\"" + workingDIR + receptor.gpfFileName + "\"" + " -l " + "\"" + fileName + ".glg" + "\"" + " ~";
            string batFile = string.Format("{0}\\{1}", workingDIR, "prepareAutoGrid.bat");

            // Deleting first means the StreamWriter below always starts from an empty file with
            // just one command line.
            if (File.Exists(batFile))
            {
                File.Delete(batFile);
            }

            StreamWriter Writer = new StreamWriter(batFile);
            Writer.WriteLine(command);

            Writer.Close();
        }

        // This method can be called from different threads
        private void SetText(string text)
        {
            // Output handlers run on a thread-pool thread, so the call is re-posted to the UI
            // thread through Invoke and then runs the else branch there.
            if (textAutoGridOutput.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(SetText);
                this.Invoke(d, new object[] { text });
            }
            else
            {
                // The textbox is replaced, not appended to, so it shows only the latest line
                // autogrid printed.
                textAutoGridOutput.Text = text;
            }
        }

        // Go to textbox and write the data received
        private void proc_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null Data value marks the end of the stream, and empty lines are skipped too, so
            // only real text reaches the textbox.
            if (!String.IsNullOrEmpty(e.Data))
            {
                SetText(e.Data);
            }
        }

        //Error Datahandler
        private void ErrorDataHandler(object sender, DataReceivedEventArgs e)
        {
			if (!String.IsNullOrEmpty(e.Data))
			{
				// Standard-error lines go to the red log path; ProcessErrorStatusLog posts them to
				// the UI thread itself.
				ProcessErrorStatusLog(e.Data);
			}
        }

		//Output Datahandler
		private void OutputDataHandler(object sender, DataReceivedEventArgs e)
		{
			if (!String.IsNullOrEmpty(e.Data))
			{
				// Standard-output lines take the plain-coloured log path.
				ProcessSuccessStatusLog(e.Data);
			}
		}

        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // Only ticks from autogridTimer are handled. Just one worker gets progress per tick,
            // checked in order: autogrid, then conformation writing, then autodock.
            if (source == autogridTimer)
            {
                TimeSpan diffDate = (System.DateTime.Now - autogridStartTime);

                if (backgroundWorkerAutoGrid.IsBusy)
                {
                    // The seconds part of the span is passed as the progress value, so 75 elapsed
                    // seconds report 15.
                    backgroundWorkerAutoGrid.ReportProgress(diffDate.Seconds);
                }
                else if (backgroundWorker_writeConformation.IsBusy)
                {
                    backgroundWorker_writeConformation.ReportProgress(diffDate.Seconds);
                }
                else if (backgroundWorkerAutoDock.IsBusy)
                {
                    backgroundWorkerAutoDock.ReportProgress(diffDate.Seconds);
                }
            }

        }

        /// <summary>
        /// Subscribed to a process Exited event; stopping the timer ends the elapsed-time progress
        /// reports.
        /// </summary>
        private void myProcess_Exited(object sender, EventArgs e)
        {
            // Need to stop the timer when process exits
            autogridTimer.Stop();
        }

        private void buttonEditDPF_Click(object sender, EventArgs e)
        {
            if (dpfPrepared == false)
            {
                ErrorStatusLog("Please prepare the docking parameter files.");
                return;
            }

            // The path comes from maskedTextBox_editDPF, which the ligand list fills with
            // workingDIR plus the ligand base name and .dpf.
            if (File.Exists(Path.GetFullPath(maskedTextBox_editDPF.Text)))
            {
                try
                {
                    string msg = "You are modifying the script manually. If done incorrectly, this may cause the job to not be performed properly.";
                    ErrorStatusLog(msg);

                    System.Diagnostics.Process proc = new System.Diagnostics.Process();
                    proc.StartInfo.FileName = "notepad.exe";
                    proc.StartInfo.Arguments = Path.GetFullPath(maskedTextBox_editDPF.Text);
                    proc.Start();
                    // WaitForExit blocks the UI thread until Notepad is closed, so the form does
                    // not respond during the edit.
                    proc.WaitForExit();

                }
                catch
                {
                }
            }
            else
            {
                ErrorStatusLog("Docking parameter files not found.");
            }

        }

        public void prepareAutodockFiles()
        {
            // Runs only once receptor, ligands and DPFs are all prepared; otherwise it returns
            // silently.
            if (receptorPrepared == false || ligandsPrepared == false || dpfPrepared == false)
                return;

            try
            {
                // Setting DataSource to null first forces the list to rebind, so it picks up
                // changes made to ligandFileNames.
                listBox_Ligands.DataSource = null;
                listBox_Ligands.DataSource = ligandFileNames;

                // For a selected item lig1.pdbqt this gives lig1.dpf. With an empty list
                // SelectedItem is null, the call throws, and the catch leaves the textbox as it
                // was.
                string fileName = Path.GetFileNameWithoutExtension(listBox_Ligands.SelectedItem.ToString()) + ".dpf";
                string dpfText = string.Format("{0}{1}", workingDIR, fileName);
                maskedTextBox_editDPF.Text = dpfText;
            }
            catch
            {
            }
        }

        private void listBox_Ligands_SelectedIndexChanged(object sender, EventArgs e)
        {

            try
            {
                
                // Matches the mapping in prepareAutodockFiles, so choosing a ligand points the DPF
                // editor at that ligand's file.
                string fileName = Path.GetFileNameWithoutExtension(listBox_Ligands.SelectedItem.ToString()) + ".dpf";
                string dpfText = string.Format("{0}{1}", workingDIR, fileName);
                maskedTextBox_editDPF.Text = dpfText;
            }
            catch
            {
            }
        }

        private void writeAutoDockCommand()
        {
            // The batch file holds one autogrid line followed by one autodock line per usable
            // ligand, so the grid maps are written before any docking line runs.
            string batFile = string.Format("{0}\\{1}", workingDIR, "prepareAutoDock.bat");

            if (File.Exists(batFile))
            {
                File.Delete(batFile);
            }

            StreamWriter Writer = new StreamWriter(batFile);
            // dlgPathNames is rebuilt from scratch, so it lists only the DLGs of this run.
            dlgPathNames.Clear();

            //Write the autogrid command
            var fileName = Path.GetFileNameWithoutExtension(workingDIR + receptor.gpfFileName);
            deleteFile(workingDIR + fileName + ".glg");
            // Unlike writeAutoGridCommand, the log path here is absolute: workingDIR plus the GPF
            // base name plus .glg.
            string command = autogridEXE + " -p " + "\"" + workingDIR + receptor.gpfFileName + "\"" + " -l " + "\"" + workingDIR + fileName + ".glg" + "\"" + " ~";
            Writer.WriteLine(command);


            //Write the autodock command
            foreach (Ligand r in ligands)
            {
                // A ligand is skipped if unchecked, if its input name is empty, or if its input
                // file does not exist on disk.
                if (r.isChecked == true && r.inputFileName != "")
                {
                    if (File.Exists(r.inputFileName))
                    {
                        string dpfFileName = workingDIR + r.dpfFileName;
                        string ligandBaseName = Path.GetFileNameWithoutExtension(dpfFileName);
                        string receptorBaseName = Path.GetFileNameWithoutExtension(receptor.outputFileName);

                        // For a dpf named lig1.dpf and a receptor output rec.pdbqt this gives
                        // lig1_rec.dlg in the work folder; the completion check reads every one.
                        dlgPathName = workingDIR + ligandBaseName + "_" + receptorBaseName + ".dlg";
                        dlgPathNames.Add(dlgPathName);

                        // The old DLG is deleted so a completion check cannot read results left
                        // from an earlier run.
                        deleteFile(dlgPathName);
                        string autodockCommand = string.Format("{0} -p \"{1}\" -l \"{2}\" ~", autodockEXE, dpfFileName, dlgPathName);
                        Writer.WriteLine(autodockCommand);
                    }
                }
            }
            Writer.Close();
        }

        private void buttonRunAutoDock_Click(object sender, EventArgs e)
        {
			
			if (gpfPrepared == false)
			{
				ErrorStatusLog("Please prepare the input GPF file.");
				return;
			}
			
			if (dpfPrepared == false)
			{
				ErrorStatusLog("Please prepare the input DPF file(s).");
				return;
			}

            // The defined group is written and receptor data is fetched before the lock check, so
            // both run even when a job is already in progress.
            WriteDefinedGroupToFile();

            retrieveReceptorC3XMLEvent();

            // The lock file is the guard against a second run: a new job starts only when no lock
            // exists.
            if (!File.Exists(lockFilePath))
            {
                writeAutoDockCommand();
                if (!backgroundWorkerAutoDock.IsBusy)
                {

                    // The button stays disabled while this run is active. The lock file records
                    // the working directory as a tab-separated line beginning with Path.
                    buttonRunAutoDock.Enabled = false;

                    try
                    {
                        StreamWriter Writer = File.CreateText(lockFilePath);
                        Writer.WriteLine("Path" + "\t" + WorkingDIR);
                        Writer.Close();
                    }
                    catch (IOException)
                    {
                    }
                    backgroundWorkerAutoDock.RunWorkerAsync();
                }
            }
            else
            {
                // With a lock present, the kill prompt appears only when autodockID is a positive
                // process id; otherwise the click does nothing.
                if (autodockID > 0)
                {
                    if (MessageBox.Show("Another docking job running. Do you want to kill the current job?", "Confirmation", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        // The whole process tree is killed, then the lock is removed so the next
                        // click can start a new job.
                        KillProcessAndChildren(autodockID);
                        File.Delete(lockFilePath);
                    }
                }
            }
        }

        #region DirtyChecked
        /// <summary>
        /// A KeyDown means the user typed in the box. The matching DataChanged handler warns only
        /// when this flag is set, so text filled in by code raises no warning.
        /// </summary>
        private void receptorCommandText_KeyDown(object sender, EventArgs e)
        {
            dcFlagReceptorBox = true;
        }

        private void ligandCommandText_KeyDown(object sender, EventArgs e)
        {
            dcFlagLigandBox = true;
        }

        private void gpfCommandtxt_KeyDown(object sender, EventArgs e)
        {
            dcFlagGPFBox = true;
        }

        private void ligandDPFCommandText_KeyDown(object sender, EventArgs e)
        {
            dcFlagDPFBox = true;
        }

        private void receptorCommandText_DataChanged(object sender, EventArgs e)
        {
            // The Once flag limits the warning to the first manual change of this box.
            if (dcFlagReceptorBox == true && dcFlagReceptorBoxOnce == false)
            {
                dcFlagReceptorBoxOnce = true;
                string msg = "The receptor prepration script has been modified manually. If done incorrectly, this may cause the job to not be performed properly.";
                ErrorStatusLog(msg);
            }

        }

        private void ligandCommandText_DataChanged(object sender, EventArgs e)
        {
            // Same one-time warning rule as the receptor box, applied to the ligand script box.
            if (dcFlagLigandBox == true && dcFlagLigandBoxOnce == false)
            {
                dcFlagLigandBoxOnce = true;
                string msg = "The ligand(s) prepration script has been modified manually. If done incorrectly, this may cause the job to not be performed properly.";
                ErrorStatusLog(msg);
            }

        }

        private void gpfCommandtxt_DataChanged(object sender, EventArgs e)
        {
            // Same one-time warning rule, applied to the GPF script box.
            if (dcFlagGPFBox == true && dcFlagGPFBoxOnce == false)
            {
                dcFlagGPFBoxOnce = true;
                string msg = "The gpf prepration script has been modified manually. If done incorrectly, this may cause the job to not be performed properly.";
                ErrorStatusLog(msg);
            }

        }

        private void ligandDPFCommandText_DataChanged(object sender, EventArgs e)
        {
            // Same one-time warning rule, applied to the DPF script box.
            if (dcFlagDPFBox == true && dcFlagDPFBoxOnce == false)
            {
                dcFlagDPFBoxOnce = true;
                string msg = "The dpf prepration script has been modified manually. If done incorrectly, this may cause the job to not be performed properly.";
                ErrorStatusLog(msg);
            }
        }

        #endregion DirtyChecked

        /// <summary>
        /// For use from worker or process-output threads. Nothing is written when it is called on
        /// the UI thread, because the body runs only when InvokeRequired is true.
        /// </summary>
        public void ProcessErrorStatusLog(string errorString)
        {
			string format = "HH:mm:ss";
			// The time is taken on the calling thread, so the stamp shows when the message
			// arrived, not when the UI thread drew it.
			DateTime time = DateTime.Now;
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(delegate() {
					try {
						// A zero-length selection at position 0 makes each SelectedText assignment
						// insert at the top, so the newest entry appears first.
						statusTxtBox.SelectionStart = 0;
						statusTxtBox.SelectionLength = 0;
						statusTxtBox.SelectionColor = SystemColors.ControlText;
						statusTxtBox.SelectedText = time.ToString(format) + ": ";
						// Only the message is red; the colour goes back to the normal control
						// colour afterwards so later inserts do not inherit red.
						statusTxtBox.SelectionColor = Color.Red;
						statusTxtBox.SelectedText = errorString + "\n";
						statusTxtBox.SelectionColor = SystemColors.ControlText;
					} catch {
					}
				}));
			}
			return;
        }

		public void ProcessSuccessStatusLog(string successString)
		{
			string format = "HH:mm:ss";
			DateTime time = DateTime.Now;
			try {
				// Like ProcessErrorStatusLog, this writes only when called off the UI thread, and
				// the message keeps the normal control colour.
				if (this.InvokeRequired)
				{
					this.Invoke(new MethodInvoker(delegate() {
						statusTxtBox.SelectionStart = 0;
						statusTxtBox.SelectionLength = 0;
						statusTxtBox.SelectionColor = SystemColors.ControlText;
						statusTxtBox.SelectedText = time.ToString(format) + ": ";
						statusTxtBox.SelectedText = successString + "\n";
						statusTxtBox.SelectionColor = SystemColors.ControlText;
					}));
				}
			} catch {
			}
			return;
		}

		/// <summary>
		/// UI-thread version of ProcessErrorStatusLog: it writes directly, with a timestamp, and
		/// red text for the message.
		/// </summary>
		public void ErrorStatusLog(string errorString)
		{
			try {
				statusTxtBox.SelectionStart = 0;
				statusTxtBox.SelectionLength = 0;
				statusTxtBox.SelectionColor = SystemColors.ControlText;
				statusTxtBox.SelectedText = DateTime.Now.ToString("HH:mm:ss") + ": ";
				statusTxtBox.SelectionColor = Color.Red;
				statusTxtBox.SelectedText = errorString + "\n";
				statusTxtBox.SelectionColor = SystemColors.ControlText;
			} catch {
			}
			return;
		}

		/// <summary>
		/// UI-thread version for normal messages, with a timestamp and the message in the normal
		/// control colour.
		/// </summary>
		public void SuccessStatusLog(string successString)
		{
			try {
				statusTxtBox.SelectionStart = 0;
				statusTxtBox.SelectionLength = 0;
				statusTxtBox.SelectionColor = SystemColors.ControlText;
				statusTxtBox.SelectedText = DateTime.Now.ToString("HH:mm:ss") + ": ";
				statusTxtBox.SelectedText = successString + "\n";
				statusTxtBox.SelectionColor = SystemColors.ControlText;
			} catch {
			}
			return;
		}

		public void UpdateStatusLog(string updateString)
		{
			try
			{
				// Selects the first line, which is the newest entry. If that line holds an
				// elapsed-time entry it is replaced, so repeated updates overwrite one line
				// instead of stacking up.
				statusTxtBox.Select(0, statusTxtBox.GetFirstCharIndexFromLine(1));
				if (statusTxtBox.SelectedText.Contains("Elapsed Time"))
				{
					statusTxtBox.SelectedText = "";
				}
                statusTxtBox.SelectionColor = SystemColors.ControlText;
                // No timestamp is added here. The text always goes in at the top, whether or not
                // the old first line was removed.
                statusTxtBox.SelectedText = updateString + "\n";
                statusTxtBox.SelectionColor = SystemColors.ControlText;
			}
			catch
			{
			}
		}

        private void button_saveLog_Click(object sender, EventArgs e)
        {
            // File.CreateText overwrites any earlier logfile.log in the working folder. The file
            // holds the log as shown, newest entry first.
            string filename = this.workingDIR + "logfile.log";
            StreamWriter Writer = File.CreateText(filename);

			Writer.Write(statusTxtBox.Text);
            Writer.Close();
            string msg = "Log file saved in the working directory.";
            SuccessStatusLog(msg);

        }

		private void button6_Click(object sender, EventArgs e)
		{
			// Clears all status history; nothing is kept in memory apart from the textbox.
			statusTxtBox.Clear();
		}

        private void linkLabel_downloadAutoDock_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Determine which link was clicked within the LinkLabel.
            this.linkLabel_downloadAutoDock.Links[linkLabel_downloadAutoDock.Links.IndexOf(e.Link)].Visited = true;

            // Display the appropriate link based on the value of the 
            // LinkData property of the Link object.
            System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
        }

        private void linkLabel_downloadADT_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Determine which link was clicked within the LinkLabel.
            this.linkLabel_downloadADT.Links[linkLabel_downloadADT.Links.IndexOf(e.Link)].Visited = true;

            // Display the appropriate link based on the value of the 
            // LinkData property of the Link object.
            System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
        }

        private void button_ChangeWorkingDirectory_Click(object sender, EventArgs e)
        {
            // The dialog opens at the current folder. Cancelling leaves WorkingDIR as it was and
            // skips the check.
            folderBrowserDialog1.SelectedPath = WorkingDIR;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                // The trailing separator is required because later paths are built by plain
                // concatenation, such as workingDIR + receptor.gpfFileName.
                WorkingDIR = folderBrowserDialog1.SelectedPath + Path.DirectorySeparatorChar;
                textBox_WorkingDirectory.Text = workingDIR;
                // A new folder is checked at once, so the tab lock and the group-box colour follow
                // the new choice.
                checkWorkingDirectoryOK();
            }
        }

        private void checkWorkingDirectoryOK()
        {
            // Check for write permissions in Working directory
            if (!IsDirectoryWritable(workingDIR))
            {
                tabControl1.SelectedIndex = 6;
                string msg = "Could not start Autodock job in the "
                    + " directory '" + workingDIR
                    + "' because it does not have write "
                    + "permissions; please select another work folder.";
                ErrorStatusLog(msg);
                workFolderEmpty = false;
                return;
            }

            // Check for Files in Working directory
            if (Directory.GetFiles(workingDIR).Count() > 0)
            {
                tabControl1.SelectedIndex = 6;
                string msg = "Could not start Autodock job in the "
                    + " directory '" + workingDIR
                    + "' because it contains file(s) which may affect the computation; please remove manually or select another work folder.";
                ErrorStatusLog(msg);

                //Watch the working directory
                fileSystemWatcher_WorkFolderEmpty.Path = WorkingDIR;
                
                //Change Focus and color to Working Dir and Change Working Directory
                groupBox_WorkingDir.Focus();
                changeGroupboxTitleColor(groupBox_WorkingDir, Color.Red);
                button_ChangeWorkingDirectory.Focus();

                workFolderEmpty = false;
                return;
            }

            // Check for spaces in path
            if (workingDIR.Contains(' '))
            {
                tabControl1.SelectedIndex = 6;
                string msg = "Could not start Autodock job in the "
                    + " directory '" + workingDIR
                    + "' because autodock scripts cannot run at paths containing white space(s); please select another work folder.";
                ErrorStatusLog(msg);
                workFolderEmpty = false;
                return;
            }

            // Passing every check unlocks the tabs, clears the red title and goes back to the
            // first tab.
            workFolderEmpty = true;
            changeGroupboxTitleColor(groupBox_WorkingDir, Color.Black);
            tabControl1.SelectedIndex = 0;
        }

        //Change GroupBox title color
        private void changeGroupboxTitleColor(GroupBox adGpBox, Color adColor)
        {
            // A GroupBox's ForeColor is ambient, so child controls without their own colour would
            // take on the new title colour. Their colours are saved first so they can be put back.
            List<Color> adColorList= new List<Color>();

            foreach(Control cntroll in adGpBox.Controls)
            {
                adColorList.Add(cntroll.ForeColor);
            }

            adGpBox.ForeColor = adColor;
            int count = 0;
            foreach (Control cntroll in adGpBox.Controls)
            {
                // The second loop walks the same Controls collection in the same order, so index
                // count matches the colour saved for each control.
                cntroll.ForeColor = adColorList[count];
                count++;
            }

        }

        private void buttonClose_Click_1(object sender, EventArgs e)
        {
            this.Close();
        }

        private void button_browseWorkFolder_Click(object sender, EventArgs e)
        {
            string msg = "You are accessing the autodock working folder. If managed incorrectly, this may cause the job to not be performed properly.";
            ErrorStatusLog(msg);
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            // A folder path started through the shell opens in the system file browser.
            proc.StartInfo.FileName = workingDIR;
            proc.Start();
        }

        private void closeAutodockForm()
        {
            if (this.Visible == true)
                this.Close();
        }

		private void statusTxtBox_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
                // A new menu is built on each right-click, with a single Copy item acting on the
                // current selection.
                ContextMenu statusBoxContxtMenu = new ContextMenu();
				MenuItem mICopy = new MenuItem("Copy");
				mICopy.Click += new EventHandler(copyText);
				statusBoxContxtMenu.MenuItems.Add(mICopy);
				statusBoxContxtMenu.Show(statusTxtBox, new Point(e.X, e.Y));
			}
		}

		private void copyText(object sender, EventArgs e)
		{
			statusTxtBox.Copy();
		}

        private void AutoDockUI_Shown(object sender, EventArgs e)
        {
            // The flag is cleared before Close so the check runs only once. The form closes as
            // soon as it is first shown whenever noPython was set.
            if (noPython == true)
            {
                noPython = false;
                this.Close();
            }
        }

        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // While the work folder has not passed its check, any switch to a tab other than
            // tabGeneral is cancelled.
            if (workFolderEmpty == false && e.TabPage != tabGeneral)
            {
                e.Cancel = true;
            }
        }

        private void fileSystemWatcher_WorkFolderEmpty_Deleted(object sender, FileSystemEventArgs e)
        {
            // The handler fires for every deletion but unlocks only once the folder holds no
            // files, then moves to the receptor tab.
            if (Directory.GetFiles(workingDIR).Count() == 0)
            {
                workFolderEmpty = true;
                changeGroupboxTitleColor(groupBox_WorkingDir, Color.Black);
                tabControl1.SelectedIndex = tabControl1.TabPages.IndexOf(tabReceptor);
            }
        }

        private void checkBox_GridBoxDefault_CheckedChanged(object sender, EventArgs e)
        {
            // With the default grid box, the point counts, the display toggle and the colour
            // button are disabled; unchecking turns them all back on.
            if (checkBox_GridBoxDefault.Checked == true)
            {
                numericUpDown_numberOfPointsX.Enabled = false;
                numericUpDown_numberOfPointsY.Enabled = false;
                numericUpDown_numberOfPointsZ.Enabled = false;
                checkBox_DisplayGridBox.Enabled = false;
                buttonColor.Enabled = false;
            }
            else
            {
                numericUpDown_numberOfPointsX.Enabled = true;
                numericUpDown_numberOfPointsY.Enabled = true;
                numericUpDown_numberOfPointsZ.Enabled = true;
                checkBox_DisplayGridBox.Enabled = true;
                buttonColor.Enabled = true;
            }
        }
        private void textBox_spacing_KeyUp(object sender, KeyEventArgs e)
        {
            // Backspace is exempt so the user can delete characters without a warning after each
            // one.
            if (e.KeyData != Keys.Back)
            {
                try
                {
                    double res3 = Convert.ToDouble(textBox_spacing.Text);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Invalid entry", "ChemBio3D Ultra",
                               System.Windows.Forms.MessageBoxButtons.OK
                              , System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Designer-created components are disposed only on an explicit Dispose call, not when
            // finalizing; the base class then releases the form itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
