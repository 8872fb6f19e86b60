/*
 * Shows the NMR reference geometry as editable text in a dialog for a driver. The editor is first
 * filled from a text resource named after the driver's assembly with a .TMS suffix. It is then
 * handed to a RegControl keyed by the driver name, which reads into it. OK saves through that
 * RegControl unless the one-time box is checked, Reset reloads the resource text, and Geometry
 * returns whatever the editor holds.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LanveTec.EvneRex.COEA;
namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// Dialog for editing the geometry of the NMR reference.
	/// </summary>
	public class NMRRef : System.Windows.Forms.Form
	{
		private RegControl regControl;
		private TDriver driver;
		private LanveTec.EvneRex.DriverShared.ScriptEditor seNMRRef;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnReset;
		private System.Windows.Forms.CheckBox chkUse;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public NMRRef(TDriver _driver):base()
		{
			driver = _driver;
			InitializeComponent();
			// The resource text is loaded before the RegControl is created, so ReadReg runs on an
			// editor that already holds it.
			btnReset_Click(null,System.EventArgs.Empty);
			regControl = new RegControl(driver.Name);
			regControl.AddControl(seNMRRef);
			regControl.ReadReg();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NMRRef));
            this.seNMRRef = new LanveTec.EvneRex.DriverShared.ScriptEditor();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.chkUse = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();

            // seNMRRef
            //
            this.seNMRRef.Data = "";
            this.seNMRRef.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            this.seNMRRef.Location = new System.Drawing.Point(0, 0);
            this.seNMRRef.Name = "seNMRRef";
            this.seNMRRef.ReadOnly = false;
            this.seNMRRef.Size = new System.Drawing.Size(463, 267);
            this.seNMRRef.StartLine = ((long)(0));
            this.seNMRRef.TabIndex = 25;

            // btnOK
            //
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(288, 280);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 24);
            this.btnOK.TabIndex = 26;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);

            // btnCancel
            //
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(376, 280);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 24);
            this.btnCancel.TabIndex = 26;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

            // btnReset
            //
            this.btnReset.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnReset.Location = new System.Drawing.Point(16, 280);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(80, 24);
            this.btnReset.TabIndex = 26;
            this.btnReset.Text = "Reset";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);

            // chkUse
            //
            this.chkUse.Location = new System.Drawing.Point(144, 282);
            this.chkUse.Name = "chkUse";
            this.chkUse.Size = new System.Drawing.Size(136, 15);
            this.chkUse.TabIndex = 27;
            this.chkUse.Text = "Use only for this time";

			// NMRRef form.
			//
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(465, 312);
            this.Controls.Add(this.chkUse);
            this.Controls.Add(this.seNMRRef);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnReset);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NMRRef";
            this.ShowInTaskbar = false;
            this.Text = " Geometry of NMR Reference";
            this.ResumeLayout(false);
		}
		
		#endregion

		public string DefaultGeometry()
		{
			// Stays null when the resource is missing; otherwise += on null yields just the text
			// that was read.
			string geom = null;
            string TMS = driver.GetType().Assembly.GetName().Name+".TMS";
			System.IO.Stream tmsRes = driver.GetType().Assembly.GetManifestResourceStream(TMS);
			if(tmsRes != null)
			{
				System.IO.StreamReader reader = new System.IO.StreamReader(tmsRes);
				geom += reader.ReadToEnd();
				tmsRes.Close();
			}
			return geom;
		}

		private void btnReset_Click(object sender, System.EventArgs e)
		{
			seNMRRef.Text = DefaultGeometry();
		}
		
		public string Geometry()
		{
			return seNMRRef.Text;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// With the one-time box checked, the edited text is still returned by Geometry but is
			// not saved.
			if(!chkUse.Checked)
			{
				regControl.SaveReg();
			}
			DialogResult = DialogResult.OK;		
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
	}
}
