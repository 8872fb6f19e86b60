/*
 * Builds a MOPAC job's input template from the dialog's choices and keeps those choices in the
 * registry. The constructor creates the controls, registers the persisted ones with RegControl and
 * fills the lists from the driver. SetJobType then reshapes the dialog before it is shown. In
 * ESP-settings mode the Properties tab is removed and the shift and dielectric controls appear. On
 * Load, the registry values are restored, and in ESP mode the ESP-prefixed values are read
 * afterwards, overriding the shared controls. GetInputTemplate feeds both the General tab's editor
 * and the template that Run saves through the driver.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.MopacDriver
{
	/// <summary>
	/// The MOPAC job dialog: job type, method, wave function, atoms to move, coordinates and the
	/// properties to compute; the General tab holds the keywords and where the results go. For the
	/// ESP surface settings it also holds the shift and dielectric that the ESPSurface property
	/// reads back from the registry.
	/// </summary>
	public class Mopac : Form
	{
		/// <summary>
		/// Prefix for the registry value names that SaveESPSettings writes and ReadESPSettings
		/// reads, giving names such as "ESPGRIDMethod".
		/// </summary>
		private const string kESPPrefix = "ESPGRID";
		private Driver driver;
		private RegControl regControl;
		/// <summary>
		/// Set only by SetJobType for the ESP surface settings job. It adds the SHIFT and EPS
		/// keywords, ignores the checked properties, and makes Load and Run use the ESP registry
		/// values.
		/// </summary>
		private bool espSettings;

		private TabControl tbMain;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private TabPage tabPage3;
		private ComboBox cmbJobType;
		private ComboBox cmbMethod;
		private ComboBox cmbWaveFunction;
		private ComboBox cmbMoveAtoms;
		private RadioButton rdoCartesian;
		private RadioButton rdoInternal;
		private CheckBox chkUse1SCF;
		private CheckBox chkUseExtraKeywords;
		private CheckBox chkShift;
		private NumericUpDown numShift;
		private CheckBox chkDielectric;
		private NumericUpDown udDielectric;
		private CheckedListBox chklstProperties;
		private GroupBox groupBox1;
		private Label lblWarning;
		private ScriptEditor seKeywords;
		private Label lblResultsIn;
		private TextBox txtResultsIn;
		private Button btnBrowse;
		private CheckBox chkDispIteration;
		private CheckBox chkShowOutput;
		private CheckBox chkSendOutput;
		private CheckBox chkKillTemporaryFiles;
		private Button btnSetAsDefault;
		private Button btnRun;
		private Button btnCancel;

		public Mopac(Driver _driver)
		{
			driver = _driver;
			InitializeComponent();

			// Only these controls go through ReadReg and SaveReg. The job type, shift and
			// dielectric controls are not registered; the shift and dielectric state is kept only
			// by SaveESPSettings.
			regControl = new RegControl(_driver.Name);
			regControl.AddControl(cmbMethod);
			regControl.AddControl(cmbWaveFunction);
			regControl.AddControl(cmbMoveAtoms);
			regControl.AddControl(rdoCartesian);
			regControl.AddControl(rdoInternal);
			regControl.AddControl(chkUse1SCF);
			regControl.AddControl(chkUseExtraKeywords);
			regControl.AddControl(chkDispIteration);
			regControl.AddControl(chkKillTemporaryFiles);
			regControl.AddControl(chkSendOutput);
			regControl.AddControl(chkShowOutput);
			regControl.AddControl(txtResultsIn);

			cmbJobType.Items.AddRange(new string[] { TDriver.kMinimization, TDriver.kOptimizeToTransitionState, TDriver.kComputeProperties, TDriver.kPredictIR });
			cmbMethod.Items.AddRange(Driver.GetMethods());
			cmbMethod.SelectedItem = "PM7";
			cmbWaveFunction.Items.AddRange(new string[] { "Closed Shell (Restricted)", "Open Shell (Unrestricted)" });
			cmbWaveFunction.SelectedIndex = 0;
			cmbMoveAtoms.Items.AddRange(new string[] { "All Atoms", "Selected Atoms", "Unselected Atoms" });
			cmbMoveAtoms.SelectedIndex = 0;

			// The properties a job can add: those read from the output, except the job types' own.
			IProperties props = driver.Properties();
			for (int i = 0; i < props.Count; i++)
			{
				IProperty prop = props.Nth(i);
				// MOPAC properties other than Minimization are listed. Only HeatOfFormation starts
				// checked.
				if (prop is MopacProperty && !(prop is Minimization))
					chklstProperties.Items.Add(prop.Name, prop is HeatOfFormation);
			}
			// Set last so that the job type handler runs once the lists are filled; for the first
			// job, Minimization, it disables chkUse1SCF.
			cmbJobType.SelectedIndex = 0;
		}

		/// <summary>
		/// Text is left untouched when null. The control is returned so that creating, placing and
		/// assigning it fit in one expression.
		/// </summary>
		private static T Place<T>(T c, Control parent, string name, string text, int x, int y, int w, int h) where T : Control
		{
			c.Name = name;
			if (text != null)
				c.Text = text;
			c.Location = new Point(x, y);
			c.Size = new Size(w, h);
			parent.Controls.Add(c);
			return c;
		}

		/// <summary>
		/// DropDownList limits each combo to its listed items. MoveWhich depends on this, because
		/// it maps the selected index.
		/// </summary>
		private static ComboBox List(ComboBox c)
		{
			c.DropDownStyle = ComboBoxStyle.DropDownList;
			return c;
		}

		/// <summary>
		/// The shift and dielectric controls start hidden, and only the ESP branch of SetJobType
		/// shows them. The dielectric starts at 78.4 within 1 to 1000.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.tbMain = Place(new TabControl(), this, "tbMain", null, 7, 7, 345, 361);
			this.tabPage1 = Place(new TabPage(), tbMain, "tabPage1", "Job && Theory", 4, 22, 337, 335);
			this.tabPage2 = Place(new TabPage(), tbMain, "tabPage2", "Properties", 4, 22, 337, 335);
			this.tabPage3 = Place(new TabPage(), tbMain, "tabPage3", "General", 4, 22, 337, 335);
			this.tbMain.SelectedIndexChanged += new EventHandler(this.tbMain_SelectedIndexChanged);

			// Job && Theory
			Place(new Label(), tabPage1, "lblJobType", "Job Type:", 7, 15, 100, 16);
			this.cmbJobType = Place(List(new ComboBox()), tabPage1, "cmbJobType", null, 110, 12, 218, 21);
			this.cmbJobType.SelectedIndexChanged += new EventHandler(this.cmbJobType_SelectedIndexChanged);
			Place(new Label(), tabPage1, "lblMethod", "Method:", 7, 45, 100, 16);
			this.cmbMethod = Place(List(new ComboBox()), tabPage1, "cmbMethod", null, 110, 42, 218, 21);
			Place(new Label(), tabPage1, "lblWaveFunction", "Wave Function:", 7, 75, 100, 16);
			this.cmbWaveFunction = Place(List(new ComboBox()), tabPage1, "cmbWaveFunction", null, 110, 72, 218, 21);
			Place(new Label(), tabPage1, "lblMoveAtoms", "Move:", 7, 105, 100, 16);
			this.cmbMoveAtoms = Place(List(new ComboBox()), tabPage1, "cmbMoveAtoms", null, 110, 102, 218, 21);
			Place(new Label(), tabPage1, "lblCoordSystem", "Coordinates:", 7, 135, 100, 16);
			this.rdoCartesian = Place(new RadioButton(), tabPage1, "rdoCartesian", "Cartesian", 110, 132, 100, 20);
			this.rdoInternal = Place(new RadioButton(), tabPage1, "rdoInternal", "Internal", 215, 132, 110, 20);
			this.rdoCartesian.Checked = true;
			this.chkUse1SCF = Place(new CheckBox(), tabPage1, "chkUse1SCF", "Use current geometry (1SCF)", 7, 165, 320, 20);
			this.chkUseExtraKeywords = Place(new CheckBox(), tabPage1, "chkUseExtraKeywords", "Skip the input and geometry checks (MMOK GEO-OK)", 7, 190, 320, 20);
			this.chkShift = Place(new CheckBox(), tabPage1, "chkShift", "Level shift (SHIFT):", 7, 225, 180, 20);
			this.numShift = Place(new NumericUpDown(), tabPage1, "numShift", null, 200, 225, 80, 20);
			this.numShift.Maximum = 1000;
			this.chkDielectric = Place(new CheckBox(), tabPage1, "chkDielectric", "Dielectric constant (EPS):", 7, 255, 180, 20);
			this.udDielectric = Place(new NumericUpDown(), tabPage1, "udDielectric", null, 200, 255, 80, 20);
			this.udDielectric.DecimalPlaces = 2;
			this.udDielectric.Minimum = 1;
			this.udDielectric.Maximum = 1000;
			this.udDielectric.Value = 78.4m;
			this.chkShift.Visible = this.numShift.Visible = this.chkDielectric.Visible = this.udDielectric.Visible = false;

			// Properties
			Place(new Label(), tabPage2, "lblProperties", "Properties:", 7, 12, 320, 16);
			this.chklstProperties = Place(new CheckedListBox(), tabPage2, "chklstProperties", null, 7, 32, 320, 290);
			this.chklstProperties.CheckOnClick = true;

			// General
			this.groupBox1 = Place(new GroupBox(), tabPage3, "groupBox1", "Keywords:", 7, 7, 321, 185);
			this.lblWarning = Place(new Label(), groupBox1, "lblWarning", "The keywords have been modified manually. If done incorrectly, this may cause the job to not be performed properly.", 8, 16, 304, 40);
			this.lblWarning.ForeColor = Color.Red;
			this.lblWarning.Visible = false;
			this.seKeywords = Place(new ScriptEditor(), groupBox1, "seKeywords", null, 8, 56, 304, 120);
			this.seKeywords.DataChanged += new EventHandler(this.seKeywords_DataChanged);
			this.lblResultsIn = Place(new Label(), tabPage3, "lblResultsIn", "Results in:", 7, 196, 96, 14);
			this.txtResultsIn = Place(new TextBox(), tabPage3, "txtResultsIn", null, 7, 212, 240, 20);
			this.btnBrowse = Place(new Button(), tabPage3, "btnBrowse", "Browse ...", 252, 210, 76, 24);
			this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
			this.chkDispIteration = Place(new CheckBox(), tabPage3, "chkDispIteration", "Display Every Iteration", 7, 240, 250, 20);
			this.chkShowOutput = Place(new CheckBox(), tabPage3, "chkShowOutput", "Show Output in NotePad", 7, 262, 250, 20);
			this.chkSendOutput = Place(new CheckBox(), tabPage3, "chkSendOutput", "Send Back Output", 7, 284, 250, 20);
			this.chkKillTemporaryFiles = Place(new CheckBox(), tabPage3, "chkKillTemporaryFiles", "Kill Temporary Files", 7, 306, 250, 20);

			this.btnSetAsDefault = Place(new Button(), this, "btnSetAsDefault", "Set As Default", 8, 380, 104, 24);
			this.btnSetAsDefault.Click += new EventHandler(this.btnSetAsDefault_Click);
			this.btnRun = Place(new Button(), this, "btnRun", "Run", 192, 380, 76, 24);
			this.btnRun.Click += new EventHandler(this.btnRun_Click);
			this.btnCancel = Place(new Button(), this, "btnCancel", "Cancel", 272, 380, 76, 24);
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

			this.AcceptButton = this.btnRun;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(362, 412);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Mopac";
			this.ShowInTaskbar = false;
			this.Text = "Mopac Interface";
			this.Load += new EventHandler(this.Mopac_Load);
			this.ResumeLayout(false);
		}

		#region Job settings
		public bool DisplayIteration
		{
			get { return chkDispIteration.Enabled && chkDispIteration.Checked; }
			set { chkDispIteration.Checked = value; }
		}

		public string ResultIn
		{
			get { return txtResultsIn.Text; }
			set { txtResultsIn.Text = value; }
		}

		public bool SendBackOutput
		{
			get { return chkSendOutput.Checked; }
			set { chkSendOutput.Checked = value; }
		}

		public bool ShowOutput
		{
			get { return chkShowOutput.Checked; }
			set { chkShowOutput.Checked = value; }
		}

		public bool KillTemporaryFiles
		{
			get { return chkKillTemporaryFiles.Checked; }
			set { chkKillTemporaryFiles.Checked = value; }
		}

		public bool UseZMatrix
		{
			get { return rdoInternal.Checked; }
			set { rdoInternal.Checked = value; rdoCartesian.Checked = !value; }
		}

		/// <summary> 1SCF applies to the jobs that keep the geometry: Compute Properties and the ESP surface. </summary>
		public bool Use1SCF
		{
			// Reads false whenever the box is disabled, even if it is checked. The job type
			// handler enables it only for Compute Properties and ESP surface settings, so the
			// checked state survives for saving while other jobs ignore it.
			get { return chkUse1SCF.Enabled && chkUse1SCF.Checked; }
			set { chkUse1SCF.Checked = value; }
		}

		public bool UseExtraKeywords
		{
			get { return chkUseExtraKeywords.Checked; }
			set { chkUseExtraKeywords.Checked = value; }
		}

		/// <summary>
		/// Index 1 maps to kSelected and 2 to kUnSelected. Any other index, including -1 for no
		/// selection, reads as kAll.
		/// </summary>
		public MoveAtoms MoveWhich
		{
			get
			{
				switch (cmbMoveAtoms.SelectedIndex)
				{
					case 1:
						return MoveAtoms.kSelected;
					case 2:
						return MoveAtoms.kUnSelected;
					default:
						return MoveAtoms.kAll;
				}
			}
			set
			{
				int idx = 0;
				if (value == MoveAtoms.kSelected)
					idx = 1;
				else if (value == MoveAtoms.kUnSelected)
					idx = 2;
				cmbMoveAtoms.SelectedIndex = idx;
			}
		}

		/// <summary> The whole .mop template: the keyword line, the title and the structure placeholder. </summary>
		public string Keywords
		{
			// With an empty editor, a fresh template is built from the current controls.
			get { return (seKeywords.Data.Length == 0) ? GetInputTemplate() : seKeywords.Data; }
		}

		public void SetJobType(string jobtype)
		{
			// Creating an input file reuses the Minimization job and hides every control about
			// running it and returning its output.
			if (jobtype == TDriver.kCreateInputFile)
			{
				// Use Minimization to create the input file
				jobtype = TDriver.kMinimization;
				this.chkDispIteration.Visible = false;
				this.chkShowOutput.Visible = false;
				this.chkSendOutput.Visible = false;
				this.btnBrowse.Visible = false;
				this.txtResultsIn.Visible = false;
				this.lblResultsIn.Visible = false;
				this.chkKillTemporaryFiles.Visible = false;
				this.btnRun.Text = "Create";
			}
			else if (jobtype == Driver.kESPSurfaceSettings)
			{
				espSettings = true;
				this.Text = "Mopac Interface - " + jobtype;
				this.cmbJobType.Items.Clear();
				this.cmbJobType.Items.Add(jobtype);
				this.tbMain.TabPages.Remove(tabPage2);
				this.chkShift.Visible = this.numShift.Visible = this.chkDielectric.Visible = this.udDielectric.Visible = true;
			}
			// Selecting the item raises the job type handler, which sets whether 1SCF applies.
			// Compute Properties opens on the Properties tab and every other job on Job && Theory.
			this.cmbJobType.SelectedItem = jobtype;
			ControlUtil.SelectTab(this.tbMain, jobtype == TDriver.kComputeProperties ? "Properties" : "Job && Theory");
		}

		/// <summary> The job type's own property first, then the checked ones. </summary>
		public TProperty[] SelectedProperties()
		{
			List<TProperty> properties = new List<TProperty>();
			IProperties all = driver.Properties();
			string job = cmbJobType.Text;
			TProperty jobProperty = null;
			// Transition-state optimisation shares the Minimization property. For example, with
			// Predict IR and "IR Spectrum" also checked, the Contains check below keeps the list
			// to one "IR Spectrum".
			if (job == TDriver.kMinimization || job == TDriver.kOptimizeToTransitionState)
				jobProperty = all.Which(TDriver.kMinimization) as TProperty;
			else if (job == TDriver.kPredictIR)
				jobProperty = all.Which("IR Spectrum") as TProperty;
			else if (job == Driver.kESPSurfaceSettings)
				jobProperty = all.Which("ESPSurface") as TProperty;
			if (jobProperty != null)
				properties.Add(jobProperty);
			// In ESP mode the Properties tab is removed, so checked items are ignored.
			if (!espSettings)
			{
				foreach (object item in chklstProperties.CheckedItems)
				{
					TProperty prop = all.Which(item.ToString()) as TProperty;
					if (prop != null && !properties.Contains(prop))
						properties.Add(prop);
				}
			}
			return properties.ToArray();
		}
		#endregion

		#region util
		private string GetInputTemplate()
		{
			KeywordGroups kgs = new KeywordGroups();
			KeywordGroup kg = kgs.Create("", "\n", " ");
			kg.Create(Driver.kKeyMethod, cmbMethod.Text);
			if (cmbWaveFunction.SelectedIndex == 1)
				kg.Create(Driver.kKeyUHF, "UHF");
			// SHIFT and EPS are added only in ESP mode and only when their boxes are checked.
			if (espSettings && chkShift.Checked)
				kg.Create("SHIFT", numShift.Value.ToString());
			if (espSettings && chkDielectric.Checked)
				kg.Create("EPS", udDielectric.Value.ToString());
			foreach (TProperty prop in SelectedProperties())
				prop.AddPropKeywords(kgs);

			// The dialog's choices decide, whatever the properties read from the driver.
			if (Use1SCF)
				kg.Create("1SCF");
			else
				kg.Remove("1SCF");
			if (UseExtraKeywords)
			{
				kg.Create("MMOK");
				kg.Create("GEO-OK");
			}
			else
			{
				kg.Remove("MMOK");
				kg.Remove("GEO-OK");
			}
			// Each optimizer keyword is removed so that TS is the only optimizer left in the
			// template.
			if (cmbJobType.Text == TDriver.kOptimizeToTransitionState)
			{
				foreach (string optimizer in Driver.GetOptimizers())
					kg.Remove(optimizer);
				kg.Create("TS");
			}
			return driver.InputTemplate(kgs, null);
		}

		/// <summary> The values the ESPSurface property reads: "False" where a setting is off. </summary>
		private void SaveESPSettings()
		{
			regControl.SaveValue(null, kESPPrefix + "Method", cmbMethod.Text);
			regControl.SaveValue(null, kESPPrefix + "chkUse1SCF", chkUse1SCF.Checked.ToString());
			regControl.SaveValue(null, kESPPrefix + "chkUseExtraKeywords", chkUseExtraKeywords.Checked.ToString());
			// An unchecked setting is stored as "False". The shift is stored without decimals, for
			// example 12.
			regControl.SaveValue(null, kESPPrefix + "numShift", chkShift.Checked ? numShift.Value.ToString("0") : "False");
			regControl.SaveValue(null, kESPPrefix + "udDielectric", chkDielectric.Checked ? udDielectric.Value.ToString() : "False");
		}

		private void ReadESPSettings()
		{
			string s = regControl.ReadValue(null, kESPPrefix + "Method");
			if (s != null && cmbMethod.Items.Contains(s))
				cmbMethod.SelectedItem = s;
			// A missing value leaves 1SCF checked, because null is not "False". MMOK is checked
			// only by an exact "True".
			chkUse1SCF.Checked = regControl.ReadValue(null, kESPPrefix + "chkUse1SCF") != "False";
			chkUseExtraKeywords.Checked = regControl.ReadValue(null, kESPPrefix + "chkUseExtraKeywords") == "True";
			s = regControl.ReadValue(null, kESPPrefix + "numShift");
			// With a missing or "False" value the box stays unchecked and the number keeps its
			// default.
			chkShift.Checked = s != null && s != "False";
			if (chkShift.Checked)
				numShift.Value = TextParser.ToInt(s);
			s = regControl.ReadValue(null, kESPPrefix + "udDielectric");
			chkDielectric.Checked = s != null && s != "False";
			if (chkDielectric.Checked)
				udDielectric.Value = (decimal)TextParser.ToDouble(s);
		}
		#endregion

		#region Form events
		private void Mopac_Load(object sender, EventArgs e)
		{
			// The ESP values are read after ReadReg so they replace the method and checkbox states
			// it restored.
			regControl.ReadReg();
			if (espSettings)
				ReadESPSettings();
			this.CenterToParent();
		}

		private void cmbJobType_SelectedIndexChanged(object sender, EventArgs e)
		{
			string job = cmbJobType.Text;
			chkUse1SCF.Enabled = (job == TDriver.kComputeProperties || job == Driver.kESPSurfaceSettings);
		}

		private void tbMain_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Entering the General tab rebuilds the text from the current choices, which replaces
			// earlier manual edits. The warning is hidden afterwards so only later edits show it.
			if (tbMain.SelectedTab == tabPage3)
				seKeywords.Text = GetInputTemplate();
			else
				seKeywords.Text = "";
			lblWarning.Visible = false;
		}

		private void seKeywords_DataChanged(object sender, EventArgs e)
		{
			// The first edit shows the warning, which stays until the tab changes.
			if (!lblWarning.Visible)
				lblWarning.Visible = true;
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.SelectedPath = txtResultsIn.Text;
			if (dialog.ShowDialog(this) == DialogResult.OK)
				txtResultsIn.Text = dialog.SelectedPath;
			dialog.Dispose();
		}

		private void btnSetAsDefault_Click(object sender, EventArgs e)
		{
			// Saves only the controls registered in the constructor.
			regControl.SaveReg();
		}

		private void btnRun_Click(object sender, EventArgs e)
		{
			if (espSettings)
				SaveESPSettings();
			// ESP values are saved before the dialog closes. The saved template is rebuilt from
			// the controls, not taken from the editor text.
			DialogResult = DialogResult.OK;
			Close();
			driver.SaveInputTemplate(GetInputTemplate());
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
		#endregion
	}
}
