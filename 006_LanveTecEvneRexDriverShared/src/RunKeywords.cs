/*
 * Shows a dialog that collects a keyword script, a results folder and run options, and lets the
 * user store and recall named scripts as jobs. The constructor registers the input controls with a
 * RegControl. On Load it calls ReadReg and lists the saved jobs. OK calls SaveReg only after
 * validation passes, and Cancel closes without saving. Save, Delete and picking a job in the combo
 * box write, remove and read one value each under kSubJobs. Callers read the chosen options
 * through the public properties once the dialog has closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace LanveTec.EvneRex.DriverShared
{
	internal class RunKeywords : Form
	{
		private string linkHelpLink;
		private GroupBox groupBox1;
		private Button btnSave;
		private Button button2;
		private Button button3;
		private Button btnBrowse;
		private TextBox txtResultsIn;
		private Label label7;
		private CheckBox chkAutoParse;
		private ComboBox cmbSaveJobAs;
		private CheckBox chkShowOutput;
		private IContainer components;
		private ToolTip toolTip1;
		private Button btnDelete;
		/// <summary>
		/// Group name under which every saved job script is written, read, listed and removed.
		/// </summary>
		private const string kSubJobs = "Jobs";
		private ScriptEditor seKeywords;
		private LinkLabel linkLabel1;
		private CheckBox chkKillTemporaryFiles;
		private CheckBox chkRuntimeMsg;
		private CheckBox chkSendOutput;
		private RegControl regControl;

		/// <summary>
		/// regName is handed to RegControl, and a non-null inputTemplate replaces the editor text;
		/// runtimemsg decides whether the runtime-message box can be changed.
		/// </summary>
		public RunKeywords(string regName, string inputTemplate, bool runtimemsg)
		{
			this.InitializeComponent();
            this.regControl = new RegControl(regName);
            this.regControl.AddControl(this.seKeywords);
            this.regControl.AddControl(this.cmbSaveJobAs);
            this.regControl.AddControl(this.txtResultsIn);
            this.regControl.AddControl(this.chkAutoParse);
            this.regControl.AddControl(this.chkShowOutput);
            this.regControl.AddControl(this.chkSendOutput);
            this.regControl.AddControl(this.chkKillTemporaryFiles);
            this.regControl.AddControl(this.chkRuntimeMsg);

            // Disabling only blocks user changes, so ShowRuntimeMsg still returns the box's
            // checked state, which is checked by default.
            this.chkRuntimeMsg.Enabled = runtimemsg;

            // Some drivers may provide a new input template
            if (inputTemplate != null) this.seKeywords.Data = inputTemplate;
		}

        public string ResultIn
		{
			get{return this.txtResultsIn.Text;}
			set {this.txtResultsIn.Text = value;}
		}

		public bool AutoParseResults
		{
			get{return this.chkAutoParse.Checked;}
		}

		public bool ShowOutput
		{
			get{return this.chkShowOutput.Checked;}
		}

		public bool SendBackOutput
		{
			get {return this.chkSendOutput.Checked;}
		}

		public bool ShowRuntimeMsg
		{
			get{return this.chkRuntimeMsg.Checked;}
            set { this.chkRuntimeMsg.Checked = value; }
		}

		public bool KillTemporaryFiles
		{
			get{return this.chkKillTemporaryFiles.Checked;}
            set { this.chkKillTemporaryFiles.Checked = value; }
		}

		public void SetHelpLink(string text, string link)
		{
			this.linkLabel1.Text = text;
            // The link area spans the whole text, so any part of the label opens linkHelpLink; a
            // null text throws here.
            this.linkLabel1.LinkArea = new System.Windows.Forms.LinkArea(0, text.Length); 
			this.linkHelpLink = link;
		}

		public string InputTemplate
		{
			get {return this.seKeywords.Data;}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunKeywords));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.seKeywords = new LanveTec.EvneRex.DriverShared.ScriptEditor();
            this.cmbSaveJobAs = new System.Windows.Forms.ComboBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.txtResultsIn = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.chkAutoParse = new System.Windows.Forms.CheckBox();
            this.chkShowOutput = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.chkKillTemporaryFiles = new System.Windows.Forms.CheckBox();
            this.chkRuntimeMsg = new System.Windows.Forms.CheckBox();
            this.chkSendOutput = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.seKeywords);
            this.groupBox1.Controls.Add(this.cmbSaveJobAs);
            this.groupBox1.Controls.Add(this.btnSave);
            this.groupBox1.Controls.Add(this.btnDelete);
            this.groupBox1.Controls.Add(this.linkLabel1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // seKeywords
            // 
            this.seKeywords.Data = "";
            resources.ApplyResources(this.seKeywords, "seKeywords");
            this.seKeywords.Name = "seKeywords";
            this.seKeywords.ReadOnly = false;
            this.seKeywords.StartLine = ((long)(0));
            // 
            // cmbSaveJobAs
            // 
            resources.ApplyResources(this.cmbSaveJobAs, "cmbSaveJobAs");
            this.cmbSaveJobAs.Name = "cmbSaveJobAs";
            this.cmbSaveJobAs.Sorted = true;
            this.cmbSaveJobAs.SelectedIndexChanged += new System.EventHandler(this.cmbSaveJobAs_SelectedIndexChanged);
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnSave.MouseEnter += new System.EventHandler(this.btnSave_MouseEnter);
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // linkLabel1
            // 
            resources.ApplyResources(this.linkLabel1, "linkLabel1");
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // txtResultsIn
            // 
            resources.ApplyResources(this.txtResultsIn, "txtResultsIn");
            this.txtResultsIn.Name = "txtResultsIn";
            this.txtResultsIn.ReadOnly = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // chkAutoParse
            // 
            this.chkAutoParse.Checked = true;
            this.chkAutoParse.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkAutoParse, "chkAutoParse");
            this.chkAutoParse.Name = "chkAutoParse";
            // 
            // chkShowOutput
            // 
            this.chkShowOutput.Checked = true;
            this.chkShowOutput.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkShowOutput, "chkShowOutput");
            this.chkShowOutput.Name = "chkShowOutput";
            // 
            // chkKillTemporaryFiles
            // 
            this.chkKillTemporaryFiles.Checked = true;
            this.chkKillTemporaryFiles.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkKillTemporaryFiles, "chkKillTemporaryFiles");
            this.chkKillTemporaryFiles.Name = "chkKillTemporaryFiles";
            // 
            // chkRuntimeMsg
            // 
            this.chkRuntimeMsg.Checked = true;
            this.chkRuntimeMsg.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkRuntimeMsg, "chkRuntimeMsg");
            this.chkRuntimeMsg.Name = "chkRuntimeMsg";
            // 
            // chkSendOutput
            // 
            resources.ApplyResources(this.chkSendOutput, "chkSendOutput");
            this.chkSendOutput.Name = "chkSendOutput";
            // 
            // RunKeywords
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.chkRuntimeMsg);
            this.Controls.Add(this.chkKillTemporaryFiles);
            this.Controls.Add(this.chkSendOutput);
            this.Controls.Add(this.chkAutoParse);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtResultsIn);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.chkShowOutput);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "RunKeywords";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.RunKeywords_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		private void button3_Click(object sender, EventArgs e)
		{
            this.DialogResult = DialogResult.Cancel;
            this.Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			// An empty script keeps the dialog open, with no DialogResult set and nothing saved.
			if (!ValidateKeywords())
				return;

            this.DialogResult = DialogResult.OK;
			// Registered control values are saved only on this OK path, after DialogResult is set
			// and before the form closes.
			this.regControl.SaveReg();
            this.Close();
		}

		/// <summary>
		/// Validate user data before exiting the Keyword form.
		/// </summary>
		/// <returns>True if all input look valid to execute a driver</returns>
		private bool ValidateKeywords()
		{
			// Check keywords section
			if (this.InputTemplate.Length == 0)
			{
				MessageBox.Show("Keywords section shouldn't be empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				this.seKeywords.Focus();
				return false;
			}

			return true;
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			if (!ValidateKeywords())
				return;

			// The trimmed name is the key that is stored; an empty result stops the save before
			// anything is written.
			string jobName = this.cmbSaveJobAs.Text.Trim();
			string script = this.InputTemplate;

			if (jobName.Length == 0)
			{
				MessageBox.Show("Please type a job name.", "Save Job", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				this.cmbSaveJobAs.Focus();
				return;
			}

			this.cmbSaveJobAs.Items.Add(this.cmbSaveJobAs.Text);
			this.cmbSaveJobAs.Text = "";

			this.regControl.SaveValue(kSubJobs, jobName, script);
			// At least one job is now listed, so deletion becomes possible again.
			this.btnDelete.Enabled = true;
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(this.linkHelpLink);
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.SelectedPath = this.txtResultsIn.Text;

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				this.txtResultsIn.Text = dlg.SelectedPath;
			}

			dlg.Dispose();
		}
		
		private void cmbSaveJobAs_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Selecting a job replaces the current editor contents with the script stored under
			// that name.
			this.seKeywords.Data = this.regControl.ReadValue(kSubJobs, cmbSaveJobAs.Text);
		}

		private void btnSave_MouseEnter(object sender, EventArgs e)
		{
			toolTip1.SetToolTip(btnSave, "Save this job for later reusing");
		}

		private void btnRemove_MouseEnter(object sender, EventArgs e)
		{
			toolTip1.SetToolTip(btnDelete, "Delete this saved job");
		}

		#region Registry process
		private void RunKeywords_Load(object sender, EventArgs e)
		{
			// Registered control values are read before the job list is rebuilt; a null list of
			// names simply leaves the combo box empty.
			this.regControl.ReadReg();

			// List saved jobs
			cmbSaveJobAs.Items.Clear();
			string[] jobNames = this.regControl.ValueNames(kSubJobs);

			if (jobNames != null)
				cmbSaveJobAs.Items.AddRange(jobNames);

            this.CenterToParent();
		}
		#endregion

		private void btnDelete_Click(object sender, EventArgs e)
		{
			// SelectedIndex is -1 when the user has typed text rather than picked an existing job.
			if (cmbSaveJobAs.SelectedIndex == -1)
			{
				MessageBox.Show("Please select a job name to delete.", "Delete Job", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				this.cmbSaveJobAs.Focus();
				return;
			}

			string jobName = cmbSaveJobAs.SelectedItem.ToString().Trim();
			
			if (jobName.Length == 0)
			{
				MessageBox.Show("No saved job selected.", "Save Job", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			this.cmbSaveJobAs.Items.Remove(cmbSaveJobAs.SelectedItem);
			this.cmbSaveJobAs.Text = "";

			// Once the last job is gone the Delete button is disabled until the next Save
			// re-enables it.
			if (cmbSaveJobAs.Items.Count == 0)
			{
				this.btnDelete.Enabled = false;
			}

			this.regControl.RemoveValue(kSubJobs, jobName);
		}
		}
}
