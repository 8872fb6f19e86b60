/*
 * Dialog that lets the user pick an input file, optionally preview and edit it, choose a results
 * folder and set several run options. The constructor registers the option controls with a
 * RegControl; Load restores them and the preview's visibility, and both the OK and Cancel buttons
 * save them before closing with the matching DialogResult. After the dialog closes, the caller
 * reads the option properties and calls InputFile for the path to use. The changed flag links the
 * editor's DataChanged event to InputFile, which writes edited text to a temporary copy.
 */
namespace LanveTec.EvneRex.DriverShared
{
	using System;
	using System.IO;
	using System.ComponentModel;
	using System.Windows.Forms;

	internal class RunFile : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox chkAutoParse;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.TextBox txtResultsIn;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.CheckBox chkShowOutput;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.TextBox sePreviewname;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// Registry value name under which the preview's visibility is kept as "True" or "False".
		/// </summary>
		private const string kShowPreviewBox = "ShowPreview";
		private string fileFilters = null;
		/// <summary>
		/// Set by every DataChanged from the editor and cleared after the editor is loaded, shown
		/// or hidden, so it marks edits made since then.
		/// </summary>
		private bool changed=false;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.CheckBox chkSendOutput;
		private ScriptEditor sePreview;
		private System.Windows.Forms.CheckBox chkKillTemporaryFiles;
        private System.Windows.Forms.CheckBox chkRuntimeMsg;
		private RegControl regControl = null;

		public RunFile(string regName, string filters, bool runtimemsg)
		{
			InitializeComponent();

			regControl = new RegControl(regName);
			regControl.AddControl(txtResultsIn);
			regControl.AddControl(chkAutoParse);
			regControl.AddControl(chkShowOutput);
            regControl.AddControl(chkSendOutput);
			regControl.AddControl(chkKillTemporaryFiles);
			regControl.AddControl(chkRuntimeMsg);
            // The runtime-message box is still saved and restored while disabled.
            chkRuntimeMsg.Enabled = runtimemsg;
            fileFilters = filters;
		}

		public string ResultIn
		{
			get
			{
				return txtResultsIn.Text;
			}
			set
			{
				txtResultsIn.Text = value;
			}
		}

		public bool AutoParseResults
		{
			get
			{
				return chkAutoParse.Checked;
			}
		}

		public bool ShowOutput
		{
			get 
			{
				return chkShowOutput.Checked;
			}
		}

        public bool SendBackOutput
        {
            get
            {
                return chkSendOutput.Checked;
            }
        }

		public bool KillTemporaryFiles
		{
			get 
			{
				return chkKillTemporaryFiles.Checked;
			}
			set
			{
				chkKillTemporaryFiles.Checked = value;
			}
		}

        public bool ShowRuntimeMsg
        {
            get
            {
                return chkRuntimeMsg.Checked;
            }
            set
            {
                chkRuntimeMsg.Checked = value;
            }
        }

		/// <summary>
		/// With unedited or empty preview text, the chosen file name is returned as is; edited text
		/// is written to the temp folder under the same file name, so "in.txt" becomes the temp
		/// path plus "in.txt" and the original file is left untouched. A failed write returns null.
		/// </summary>
		public string InputFile()
		{
			string infile = sePreviewname.Text;
			if (sePreview.Data.Length > 0 && changed)
			{
				infile = System.IO.Path.GetTempPath() + System.IO.Path.GetFileName(infile);
				try
				{
					StreamWriter file = new StreamWriter(infile);
					file.Write(sePreview.Data);
					file.Close();
				}
				catch
				{
					infile = null;
				}
			}
			return infile;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunFile));
            this.chkAutoParse = new System.Windows.Forms.CheckBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.txtResultsIn = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.chkShowOutput = new System.Windows.Forms.CheckBox();
            this.sePreviewname = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.sePreview = new LanveTec.EvneRex.DriverShared.ScriptEditor();
            this.button4 = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkKillTemporaryFiles = new System.Windows.Forms.CheckBox();
            this.chkSendOutput = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.chkRuntimeMsg = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkAutoParse
            // 
            this.chkAutoParse.Checked = true;
            this.chkAutoParse.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkAutoParse, "chkAutoParse");
            this.chkAutoParse.Name = "chkAutoParse";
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
            // chkShowOutput
            // 
            this.chkShowOutput.Checked = true;
            this.chkShowOutput.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkShowOutput, "chkShowOutput");
            this.chkShowOutput.Name = "chkShowOutput";
            // 
            // sePreviewname
            // 
            resources.ApplyResources(this.sePreviewname, "sePreviewname");
            this.sePreviewname.Name = "sePreviewname";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.sePreview);
            this.groupBox1.Controls.Add(this.button4);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.sePreviewname);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // sePreview
            // 
            this.sePreview.Data = "";
            resources.ApplyResources(this.sePreview, "sePreview");
            this.sePreview.Name = "sePreview";
            this.sePreview.ReadOnly = false;
            this.sePreview.StartLine = ((long)(0));
            this.sePreview.DataChanged += new System.EventHandler(this.sePreview_DataChanged);
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.Click += new System.EventHandler(this.button4_Click);
            this.button4.MouseEnter += new System.EventHandler(this.button4_MouseEnter);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.chkRuntimeMsg);
            this.panel1.Controls.Add(this.chkKillTemporaryFiles);
            this.panel1.Controls.Add(this.chkSendOutput);
            this.panel1.Controls.Add(this.chkAutoParse);
            this.panel1.Controls.Add(this.chkShowOutput);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button3);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.btnBrowse);
            this.panel1.Controls.Add(this.txtResultsIn);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // chkKillTemporaryFiles
            // 
            this.chkKillTemporaryFiles.Checked = true;
            this.chkKillTemporaryFiles.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkKillTemporaryFiles, "chkKillTemporaryFiles");
            this.chkKillTemporaryFiles.Name = "chkKillTemporaryFiles";
            // 
            // chkSendOutput
            // 
            resources.ApplyResources(this.chkSendOutput, "chkSendOutput");
            this.chkSendOutput.Name = "chkSendOutput";
            // 
            // chkRuntimeMsg
            // 
            this.chkRuntimeMsg.Checked = true;
            this.chkRuntimeMsg.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkRuntimeMsg, "chkRuntimeMsg");
            this.chkRuntimeMsg.Name = "chkRuntimeMsg";
            // 
            // RunFile
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "RunFile";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.RunFile_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog fb = new FolderBrowserDialog();
			fb.SelectedPath = txtResultsIn.Text;
			if (fb.ShowDialog(this) == DialogResult.OK)
			{
				txtResultsIn.Text = fb.SelectedPath;
			}
			fb.Dispose();
		}

		private void button4_Click(object sender, System.EventArgs e)
		{
			ShowFileBox(!sePreview.Visible);
		}

		/// <summary>
		/// Showing the editor grows the group box and form by the editor's height, moves the
		/// options panel down by the same amount, and loads the file; hiding does the reverse and
		/// drops the text.
		/// </summary>
		private void ShowFileBox(bool f)
		{
			sePreview.Visible = f;
			int offset = sePreview.Height;
			if (sePreview.Visible)
			{
				button4.Text = "<<";
				ShowFile();
			}
			else
			{
				offset = offset*-1;
				button4.Text = ">>";
				sePreview.Data = "";
			}
			groupBox1.Height += offset;
			panel1.Top += offset;
			Height += offset;

			// Clearing this after the Data assignments means InputFile writes a temp copy only for
			// edits made from here on.
			changed = false;
		}

		private void ShowFile()
		{
			// A missing file disables the editor, while a file that exists but cannot be read
			// leaves it enabled with empty text.
			if (System.IO.File.Exists(sePreviewname.Text))
			{
				try
				{
					StreamReader reader = System.IO.File.OpenText(sePreviewname.Text);
					sePreview.Data = reader.ReadToEnd();
					reader.Close();
				}
				catch
				{
					sePreview.Data = "";
				}
				sePreview.Enabled = true;
				changed = false;
			}
			else
			{
				sePreview.Enabled = false;
			}
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog f = new OpenFileDialog();
			f.Filter = fileFilters;
			f.FilterIndex = 0;
			f.RestoreDirectory = true;
			// The current file is preselected only if it still exists, and the preview is reloaded
			// only while it is visible.
			if (System.IO.File.Exists(sePreviewname.Text))
			{
				f.FileName = sePreviewname.Text;
			}
			if (f.ShowDialog(this) == DialogResult.OK)
			{
				sePreviewname.Text = f.FileName;
				if (sePreview.Visible)
				{
					ShowFile();
				}
			}
			f.Dispose();
		}

		private void RunFile_Load(object sender, System.EventArgs e)
		{
			regControl.ReadReg();
			try
			{
				// A missing value gives a null string, which Convert.ToBoolean turns into false;
				// any other text it cannot parse throws and is treated as false.
				sePreview.Visible = Convert.ToBoolean(regControl.ReadValue(null, kShowPreviewBox));
			}
			catch
			{
				sePreview.Visible = false;
			}
			// Only the hidden case goes through ShowFileBox, which shrinks the form by the
			// editor's height.
			if (!sePreview.Visible)
			{
				ShowFileBox(sePreview.Visible);
			}

			CenterToParent();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			regControl.SaveReg();
			regControl.SaveValue(null, kShowPreviewBox, sePreview.Visible.ToString());
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Cancel saves the options and preview visibility just as OK does; only the DialogResult
		/// differs.
		/// </summary>
		private void button3_Click(object sender, System.EventArgs e)
		{
			regControl.SaveReg();
			regControl.SaveValue(null, kShowPreviewBox, sePreview.Visible.ToString());
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void sePreview_DataChanged(object sender, System.EventArgs e)
		{
			changed = true;
		}

		private void button4_MouseEnter(object sender, System.EventArgs e)
		{
			toolTip1.SetToolTip(button4, "Preview and modify the input file");
		}
	}
}
