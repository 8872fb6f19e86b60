/*
 * A Windows Forms dialog that collects settings for a Gaussian job, holds one or more Link1
 * editors and builds an input template from them. Each tab in tbLinks has a Link1 control at the
 * same index in links. All Link1 controls sit in groupBox2, and only the selected one is visible.
 * RegControl stores the registered controls, loading them on Load and saving them on "Set as
 * default". GetInputTemplate joins the per-link route lines with the shared %Chk/%Mem/%NProcShared
 * header and the charge/spin line, and this text feeds Keywords, the General tab editor and the
 * template saved on Run.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	public class Gaussian :System.Windows.Forms.Form
	{
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSetAsDefault;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.CheckBox chkShowOutput;
        private System.Windows.Forms.CheckBox chkSendOutput;
        private System.Windows.Forms.Label lblResultsIn;
        private System.Windows.Forms.TextBox txtResultsIn;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblWarning;
        private System.Windows.Forms.CheckBox chkUseFormalCharge;
        private System.Windows.Forms.Label lblSpinMultiplicity;
        private System.Windows.Forms.Label lblNetCharge;
        private System.Windows.Forms.NumericUpDown numSpin;
        private System.Windows.Forms.NumericUpDown numNetCharge;
        private System.Windows.Forms.ComboBox cmbMoveAtoms;
        private System.Windows.Forms.CheckBox chkDispIteration;
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tbMain;
        private RegControl regControl;
        private Driver driver;
        private System.Windows.Forms.GroupBox groupBox2;
        /// <summary>
        /// Ordered like the tabs in tbLinks, so a tab's SelectedIndex indexes this list. Add and
        /// remove keep at least one entry.
        /// </summary>
        private List<Link1> links;
        private ScriptEditor seKeywords;
        private ToolTip toolTip1;
        private RadioButton rdoInternal;
        private RadioButton rdoCartesian;
        private Label lblCoordSystem;
        private Label lblMoveAtoms;
        private CheckBox chkKillTemporaryFiles;
        private Button btnAllLink;
        private Button btnRemoveLink;
        private TabControl tbLinks;
        /// <summary>
        /// Stays null until the NMR reference button is first clicked.
        /// </summary>
        private NMRRef NmrRef;
        private Button btnNMRRef;
        private Label lblMemParam;
        private NumericUpDown numMemParam;

        public Gaussian(Driver _driver)
		{
            driver = _driver;
			InitializeComponent();

            // Values of these controls are read back in Gaussian_Load and written by
            // btnSetAsDefault_Click.
            regControl = new RegControl(_driver.Name);
            regControl.AddControl(this.chkDispIteration);
            regControl.AddControl(this.chkKillTemporaryFiles);
            regControl.AddControl(this.chkSendOutput);
            regControl.AddControl(this.chkShowOutput);
            regControl.AddControl(this.chkUseFormalCharge);
            regControl.AddControl(this.cmbMoveAtoms);
            regControl.AddControl(this.numNetCharge);
            regControl.AddControl(this.numSpin);
            regControl.AddControl(this.rdoCartesian);
            regControl.AddControl(this.rdoInternal);
            regControl.AddControl(this.txtResultsIn);

            // The list must exist before btnAddLink_Click runs, because that call inserts the main
            // link into it.
            links = new List<Link1>();
            btnAddLink_Click(null, EventArgs.Empty);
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

		/// <summary>
		/// Minimum of -100 for numNetCharge and numSpin comes from the sign flag in the decimal
		/// bits array. numMemParam runs from 10 to 1000000 in steps of 10.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Gaussian));
            this.tbMain = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.lblMemParam = new System.Windows.Forms.Label();
            this.numMemParam = new System.Windows.Forms.NumericUpDown();
            this.rdoInternal = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnAllLink = new System.Windows.Forms.Button();
            this.btnRemoveLink = new System.Windows.Forms.Button();
            this.tbLinks = new System.Windows.Forms.TabControl();
            this.numNetCharge = new System.Windows.Forms.NumericUpDown();
            this.lblMoveAtoms = new System.Windows.Forms.Label();
            this.cmbMoveAtoms = new System.Windows.Forms.ComboBox();
            this.lblNetCharge = new System.Windows.Forms.Label();
            this.lblSpinMultiplicity = new System.Windows.Forms.Label();
            this.chkUseFormalCharge = new System.Windows.Forms.CheckBox();
            this.numSpin = new System.Windows.Forms.NumericUpDown();
            this.rdoCartesian = new System.Windows.Forms.RadioButton();
            this.lblCoordSystem = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.chkKillTemporaryFiles = new System.Windows.Forms.CheckBox();
            this.chkShowOutput = new System.Windows.Forms.CheckBox();
            this.chkSendOutput = new System.Windows.Forms.CheckBox();
            this.lblResultsIn = new System.Windows.Forms.Label();
            this.txtResultsIn = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.seKeywords = new LanveTec.EvneRex.DriverShared.ScriptEditor();
            this.lblWarning = new System.Windows.Forms.Label();
            this.chkDispIteration = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSetAsDefault = new System.Windows.Forms.Button();
            this.btnRun = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnNMRRef = new System.Windows.Forms.Button();
            this.tbMain.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMemParam)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNetCharge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSpin)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbMain
            // 
            this.tbMain.Controls.Add(this.tabPage1);
            this.tbMain.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tbMain, "tbMain");
            this.tbMain.Name = "tbMain";
            this.tbMain.SelectedIndex = 0;
            this.tbMain.SelectedIndexChanged += new System.EventHandler(this.tbMain_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.lblMemParam);
            this.tabPage1.Controls.Add(this.numMemParam);
            this.tabPage1.Controls.Add(this.rdoInternal);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.btnAllLink);
            this.tabPage1.Controls.Add(this.btnRemoveLink);
            this.tabPage1.Controls.Add(this.tbLinks);
            this.tabPage1.Controls.Add(this.numNetCharge);
            this.tabPage1.Controls.Add(this.lblMoveAtoms);
            this.tabPage1.Controls.Add(this.cmbMoveAtoms);
            this.tabPage1.Controls.Add(this.lblNetCharge);
            this.tabPage1.Controls.Add(this.lblSpinMultiplicity);
            this.tabPage1.Controls.Add(this.chkUseFormalCharge);
            this.tabPage1.Controls.Add(this.numSpin);
            this.tabPage1.Controls.Add(this.rdoCartesian);
            this.tabPage1.Controls.Add(this.lblCoordSystem);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            // 
            // lblMemParam
            // 
            resources.ApplyResources(this.lblMemParam, "lblMemParam");
            this.lblMemParam.Name = "lblMemParam";
            // 
            // numMemParam
            // 
            this.numMemParam.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            resources.ApplyResources(this.numMemParam, "numMemParam");
            this.numMemParam.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numMemParam.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numMemParam.Name = "numMemParam";
            this.numMemParam.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // rdoInternal
            // 
            resources.ApplyResources(this.rdoInternal, "rdoInternal");
            this.rdoInternal.Name = "rdoInternal";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // btnAllLink
            // 
            this.btnAllLink.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.btnAllLink, "btnAllLink");
            this.btnAllLink.Name = "btnAllLink";
            this.toolTip1.SetToolTip(this.btnAllLink, resources.GetString("btnAllLink.ToolTip"));
            this.btnAllLink.UseVisualStyleBackColor = false;
            this.btnAllLink.Click += new System.EventHandler(this.btnAddLink_Click);
            // 
            // btnRemoveLink
            // 
            this.btnRemoveLink.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.btnRemoveLink, "btnRemoveLink");
            this.btnRemoveLink.Name = "btnRemoveLink";
            this.toolTip1.SetToolTip(this.btnRemoveLink, resources.GetString("btnRemoveLink.ToolTip"));
            this.btnRemoveLink.UseVisualStyleBackColor = false;
            this.btnRemoveLink.Click += new System.EventHandler(this.btnRemoveLink_Click);
            // 
            // tbLinks
            // 
            resources.ApplyResources(this.tbLinks, "tbLinks");
            this.tbLinks.Name = "tbLinks";
            this.tbLinks.SelectedIndex = 0;
            this.toolTip1.SetToolTip(this.tbLinks, resources.GetString("tbLinks.ToolTip"));
            this.tbLinks.SelectedIndexChanged += new System.EventHandler(this.tbLinks_SelectedIndexChanged);
            // 
            // numNetCharge
            // 
            resources.ApplyResources(this.numNetCharge, "numNetCharge");
            this.numNetCharge.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.numNetCharge.Name = "numNetCharge";
            // 
            // lblMoveAtoms
            // 
            this.lblMoveAtoms.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblMoveAtoms, "lblMoveAtoms");
            this.lblMoveAtoms.Name = "lblMoveAtoms";
            // 
            // cmbMoveAtoms
            // 
            this.cmbMoveAtoms.BackColor = System.Drawing.SystemColors.Window;
            this.cmbMoveAtoms.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbMoveAtoms, "cmbMoveAtoms");
            this.cmbMoveAtoms.Items.AddRange(new object[] {
            resources.GetString("cmbMoveAtoms.Items"),
            resources.GetString("cmbMoveAtoms.Items1"),
            resources.GetString("cmbMoveAtoms.Items2")});
            this.cmbMoveAtoms.Name = "cmbMoveAtoms";
            // 
            // lblNetCharge
            // 
            resources.ApplyResources(this.lblNetCharge, "lblNetCharge");
            this.lblNetCharge.Name = "lblNetCharge";
            // 
            // lblSpinMultiplicity
            // 
            resources.ApplyResources(this.lblSpinMultiplicity, "lblSpinMultiplicity");
            this.lblSpinMultiplicity.Name = "lblSpinMultiplicity";
            // 
            // chkUseFormalCharge
            // 
            this.chkUseFormalCharge.Checked = true;
            this.chkUseFormalCharge.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkUseFormalCharge, "chkUseFormalCharge");
            this.chkUseFormalCharge.Name = "chkUseFormalCharge";
            this.chkUseFormalCharge.CheckedChanged += new System.EventHandler(this.chkUseFormalCharge_CheckedChanged);
            // 
            // numSpin
            // 
            resources.ApplyResources(this.numSpin, "numSpin");
            this.numSpin.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.numSpin.Name = "numSpin";
            this.numSpin.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // rdoCartesian
            // 
            this.rdoCartesian.Checked = true;
            resources.ApplyResources(this.rdoCartesian, "rdoCartesian");
            this.rdoCartesian.Name = "rdoCartesian";
            this.rdoCartesian.TabStop = true;
            // 
            // lblCoordSystem
            // 
            this.lblCoordSystem.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.lblCoordSystem, "lblCoordSystem");
            this.lblCoordSystem.Name = "lblCoordSystem";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.chkKillTemporaryFiles);
            this.tabPage2.Controls.Add(this.chkShowOutput);
            this.tabPage2.Controls.Add(this.chkSendOutput);
            this.tabPage2.Controls.Add(this.lblResultsIn);
            this.tabPage2.Controls.Add(this.txtResultsIn);
            this.tabPage2.Controls.Add(this.btnBrowse);
            this.tabPage2.Controls.Add(this.groupBox1);
            this.tabPage2.Controls.Add(this.chkDispIteration);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            // 
            // chkKillTemporaryFiles
            // 
            resources.ApplyResources(this.chkKillTemporaryFiles, "chkKillTemporaryFiles");
            this.chkKillTemporaryFiles.Name = "chkKillTemporaryFiles";
            // 
            // chkShowOutput
            // 
            resources.ApplyResources(this.chkShowOutput, "chkShowOutput");
            this.chkShowOutput.Name = "chkShowOutput";
            // 
            // chkSendOutput
            // 
            resources.ApplyResources(this.chkSendOutput, "chkSendOutput");
            this.chkSendOutput.Name = "chkSendOutput";
            // 
            // lblResultsIn
            // 
            resources.ApplyResources(this.lblResultsIn, "lblResultsIn");
            this.lblResultsIn.Name = "lblResultsIn";
            // 
            // txtResultsIn
            // 
            resources.ApplyResources(this.txtResultsIn, "txtResultsIn");
            this.txtResultsIn.Name = "txtResultsIn";
            this.txtResultsIn.ReadOnly = true;
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.seKeywords);
            this.groupBox1.Controls.Add(this.lblWarning);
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
            this.seKeywords.DataChanged += new System.EventHandler(this.seKeywords_DataChanged);
            // 
            // lblWarning
            // 
            this.lblWarning.BackColor = System.Drawing.SystemColors.Control;
            this.lblWarning.ForeColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.lblWarning, "lblWarning");
            this.lblWarning.Name = "lblWarning";
            // 
            // chkDispIteration
            // 
            this.chkDispIteration.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.chkDispIteration, "chkDispIteration");
            this.chkDispIteration.Name = "chkDispIteration";
            this.chkDispIteration.UseVisualStyleBackColor = false;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSetAsDefault
            // 
            resources.ApplyResources(this.btnSetAsDefault, "btnSetAsDefault");
            this.btnSetAsDefault.Name = "btnSetAsDefault";
            this.btnSetAsDefault.Click += new System.EventHandler(this.btnSetAsDefault_Click);
            // 
            // btnRun
            // 
            resources.ApplyResources(this.btnRun, "btnRun");
            this.btnRun.Name = "btnRun";
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // btnNMRRef
            // 
            resources.ApplyResources(this.btnNMRRef, "btnNMRRef");
            this.btnNMRRef.Name = "btnNMRRef";
            this.btnNMRRef.Click += new System.EventHandler(this.btnNMRRef_Click);
            // 
            // Gaussian
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.tbMain);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSetAsDefault);
            this.Controls.Add(this.btnRun);
            this.Controls.Add(this.btnNMRRef);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "Gaussian";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.Gaussian_Load);
            this.tbMain.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numMemParam)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNetCharge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSpin)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        public bool DisplayIteration
		{
			// Reports false while the checkbox is disabled, whatever its checked state.
			get {return chkDispIteration.Enabled && chkDispIteration.Checked;}
			set { chkDispIteration.Checked = value; }
		}

        public string ResultIn
        {
            get { return this.txtResultsIn.Text; }
            set { this.txtResultsIn.Text = value; }
        }

		public bool SendBackOutput
		{
			get {return chkSendOutput.Checked;}
			set { chkSendOutput.Checked = value; }
        }

		public bool ShowOutput
		{
			get {return chkShowOutput.Checked;}
			set { chkShowOutput.Checked = value; }
        }

        public string Keywords
        {
            get 
            {
                // An empty editor means the user never opened or filled the General tab, so the
                // template is built from the current control values instead.
                string keywords = this.seKeywords.Text;
                if (keywords.Length == 0)
                    keywords = this.GetInputTemplate(); 
                return keywords;
            }
        }

        public string GetTMS()
        {
            // Returns null until the NMR reference dialog has been opened once.
            if (this.NmrRef != null)
            {
                return this.NmrRef.Geometry();
            }
            return null;
        }

        public void SetJobType(string jobtype )
        {
            // For input-file creation, the run-only output controls are hidden and the first link
            // gets a minimization job type instead.
            if( jobtype == TDriver.kCreateInputFile )
            {
                jobtype = TDriver.kMinimization;
                this.chkDispIteration.Visible = false;
                this.chkShowOutput.Visible = false;
                this.chkSendOutput.Visible = false;
                this.btnBrowse.Visible = false;
                this.txtResultsIn.Visible = false;
                this.lblResultsIn.Visible = false;
                chkKillTemporaryFiles.Visible = false;
                this.btnRun.Text = "Create";
            }
            // Only the main link receives the job type, and later links keep their own.
            links[0].JobType = jobtype;
        }

        public bool UseZMatrix
        {
            get { return this.rdoInternal.Checked; }
            set { this.rdoInternal.Checked = value; }
        }

        public bool KillTemporaryFiles
        {
            get { return chkKillTemporaryFiles.Checked; }
            set { chkKillTemporaryFiles.Checked = value; }
        }

        public MoveAtoms MoveWhich
        {
            get 
            { 
                // A disabled combo, index 0 or no selection (-1) all give First.
                if (this.cmbMoveAtoms.Enabled)
                {
                    switch (this.cmbMoveAtoms.SelectedIndex)
                    {
                        case 1:
                            return MoveAtoms.Last;
                        case 2:
                            return MoveAtoms.Unselected;
                    }
                }
                return MoveAtoms.First; 
            }
            set 
            {
                // First, and any value not matched below, selects index 0.
                int index = 0;
                switch (value)
                {
                    case MoveAtoms.Last:
                        index = 1;
                        break;
                    case MoveAtoms.Unselected:
                        index = 2;
                        break;
                }
                this.cmbMoveAtoms.SelectedIndex = index; 
            }
        }

        #region Link properties
        internal TProperty[] SelectedProperties()
        {
            // The constructor adds one link and removal keeps at least one, so exactly one of this
            // method and LinkProperties returns non-null.
            if (this.links.Count == 1)
                return this.links[0].SelectedProperties();
            return null;
        }

        internal List<TProperty[]> LinkProperties()
        {
            // Null for a single link, so callers use SelectedProperties in that case.
            if (this.links.Count <= 1)
                return null;

            List<TProperty[]> linkproperties = new List<TProperty[]>();
            foreach (Link1 link in links)
            {
                linkproperties.Add(link.SelectedProperties());
            }
            return linkproperties;
        }
        #endregion

        #region Form events
        private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void btnRun_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
			// The template is built after Close, from the control values as they were when Run was
			// clicked.
			driver.SaveInputTemplate( GetInputTemplate() ); 
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog folder = new FolderBrowserDialog();
            // The browser opens at the current folder, and the text changes only when the user
            // confirms with OK.
            folder.SelectedPath = txtResultsIn.Text;
			if( folder.ShowDialog( this ) == DialogResult.OK )
            	txtResultsIn.Text = folder.SelectedPath;
            folder.Dispose();
		}

		private void btnSetAsDefault_Click(object sender, System.EventArgs e)
		{
        	// Saves the registered form controls and the defaults of the link currently shown, not
        	// those of every link.
        	regControl.SaveReg();
            links[this.tbLinks.SelectedIndex].SetAsDefault();
		}
        #endregion

        #region Link editor events
        private void btnAddLink_Click(object sender, EventArgs e)
        {
            // The tab is added at the end, but titles are positional, so ResetLinkTitle relabels
            // all tabs.
            this.tbLinks.TabPages.Add(new TabPage(""));
            this.ResetLinkTitle();

            this.groupBox2.SuspendLayout();

            Link1 link = new Link1(driver);
            this.groupBox2.Controls.Add(link);
            link.Font = (System.Drawing.Font)(new System.ComponentModel.ComponentResourceManager(typeof(Gaussian))).GetObject("tbMain.Font");
            link.Left = this.groupBox2.ClientRectangle.Left + 4;
            link.Top = this.groupBox2.ClientRectangle.Top + 15;
            this.groupBox2.ResumeLayout(false);
            // Scales the link to fill the group box minus its margins. For example, a box 412 wide
            // and a link 200 wide give scalex = 400 / 200 = 2.
            float scalex = (float)(this.groupBox2.Width - 12) / (float)link.Width;
            float scaley = (float)(this.groupBox2.Height - 25) / (float)link.Height;
            link.Scale(scalex, scaley);

            // A new link after the first copies the settings of the selected link and is inserted
            // just after it. With tab 0 selected, it goes to index 1. The first link, added from
            // the constructor, is inserted at index 0.
            if (this.tbLinks.TabPages.Count > 1)
            {
                link.CopyFrom(links[this.tbLinks.SelectedIndex]);
                tbLinks.SelectedIndex += 1;
            }
            links.Insert(this.tbLinks.SelectedIndex, link);
            // Setting SelectedIndex above fires the handler before the insert, so visibility is
            // refreshed again once links matches the tabs.
            this.tbLinks_SelectedIndexChanged(this.tbLinks, EventArgs.Empty);
        }

        private void btnRemoveLink_Click(object sender, EventArgs e)
        {
            // The main link cannot be removed. The list entry and the tab at the same index are
            // removed together to keep them aligned.
            if (this.tbLinks.TabPages.Count > 1)
            {
                links[tbLinks.SelectedIndex].Dispose();
                links.RemoveAt(this.tbLinks.SelectedIndex);

                tbLinks.TabPages[this.tbLinks.SelectedIndex].Dispose();
                this.ResetLinkTitle();
            }
        }

        private void tbLinks_SelectedIndexChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < links.Count; i++)
            {
                // All links overlap in groupBox2, so hiding every link but the selected one shows
                // a single editor.
                links[i].Visible = (i == this.tbLinks.SelectedIndex);
            }
        }

        private void ResetLinkTitle()
        {
            this.btnRemoveLink.Enabled = (this.tbLinks.TabPages.Count > 1);

            for (int i = 0; i < this.tbLinks.TabPages.Count; i++)
                this.tbLinks.TabPages[i].Text = (i == 0 ? "Main" : ("Link" + i.ToString()));
        }
        #endregion
        
        #region util
		private string GetInputTemplate()
		{
			// Starts as null. String concatenation treats null as empty, so the first += just
			// yields its right side.
			string template = null;
		
			for (int i = 0; i < links.Count; i++)
			{
                if (i > 0)
                    template += "--Link1--\n";

                template += "%Chk=[JobTitle].chk\n";
                // For example, a value of 100 gives "%Mem=100MW".
                template += "%Mem="+this.numMemParam.Value.ToString()+"MW\n";
                template += "%NProcShared=" + this.driver.maxCPU.ToString() + "\n";

                string molConnect = null;
                KeywordGroups routine = new KeywordGroups();
                links[i].GetRoutine(routine, out molConnect);
                if (i > 0 && routine.Contains("#"))
                {
                    KeywordGroup route = routine["#"];
                    route.Create("Guess", "Read");
                    route.Create("Geom", "AllCheck");
                }
                template += routine.ToString() + "\n";

                // Only the main link gets the title, the charge/spin line and the molecule
                // placeholder. The charge is "[FormalCharge]" or the numeric net charge, then the
                // spin, e.g. "0   1".
                if (i == 0)
                {
                    template += "[No Title]\n";
                    template += "\n";
                    template += (chkUseFormalCharge.Checked ? "[FormalCharge]" : numNetCharge.Value.ToString()) + "   " + numSpin.Value.ToString() + "\n";
                    template += "[MolSpecific]\n";
                    template += "\n";
                }
                // molConnect is appended after the route and, on the main link, after the molecule
                // placeholder.
                if (molConnect != null)
                    template += molConnect;                
            }
        
            return template;
		}

        private static string DefaultTMS()
        {
            string tms = null;
            // The reference geometry is the manifest resource named after Driver's assembly plus
            // ".TMS". The method returns null if the resource is absent.
            string tmsname = typeof(Driver).Assembly.GetName().Name + ".TMS";
            System.IO.Stream stream = typeof(Driver).Assembly.GetManifestResourceStream(tmsname);
            if (stream != null)
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(stream);
                tms += sr.ReadToEnd();
            }
            return tms;        
        }

        public static string SavedTMS(string drivername)
        {
            string tms = new RegControl(drivername).ReadValue(null, "seNMRRef");
            // A missing or whitespace-only stored value falls back to the embedded default.
            if (tms == null || tms.Trim().Length == 0)
                tms = DefaultTMS();
            return tms;
        }

        private void tbMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Entering the General tab fills an empty editor with a freshly built template.
            // Leaving clears it, so the next visit rebuilds it from the current settings.
            if (this.tbMain.TabPages[this.tbMain.SelectedIndex].Text == "General")
            {
            	if (this.seKeywords.Text.Length == 0)
            		this.seKeywords.Text = GetInputTemplate();
            }
        	else
                this.seKeywords.Text = "";
            // Hiding the warning last clears it, whatever the editor assignments above triggered.
            this.lblWarning.Visible = false;
        }

        private void Gaussian_Load(object sender, EventArgs e)
        {
            CenterToParent();
            // Saved values are restored here, after construction, so they override the designer
            // defaults set in InitializeComponent.
            this.regControl.ReadReg();
        }
        #endregion

        private void seKeywords_DataChanged(object sender, EventArgs e)
        {
            // Any edit in the keyword editor shows the warning.
            if (!lblWarning.Visible)
                lblWarning.Visible = true;
        }

        private void btnNMRRef_Click(object sender, EventArgs e)
        {
            // The dialog is created and shown modally once. Later clicks do nothing, and GetTMS
            // keeps using that instance.
            if (this.NmrRef == null)
            {
                this.NmrRef = new NMRRef(driver);
                this.NmrRef.ShowDialog();
            }
        }

        private void chkUseFormalCharge_CheckedChanged(object sender, EventArgs e)
        {
            // The net charge is editable only when the formal charge is not used, matching the
            // "[FormalCharge]" placeholder choice in GetInputTemplate.
            this.numNetCharge.Enabled = !this.chkUseFormalCharge.Checked;
        }

    }
}
