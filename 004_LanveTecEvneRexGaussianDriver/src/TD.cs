/*
 * Shows time-dependent calculation options in a popup panel and turns the user's choices into
 * entries on a Keyword object. The constructor stores link1 and uses its IsCloseShell() result to
 * decide whether the excited-state choices can be used. GetKeyword reads the controls and adds
 * only choices that differ from the designer defaults. Checking the 50-50 option enables the
 * NStates input, and GetKeyword adds NStates only while that input is enabled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Perform Time Dependent Calculations (Linear Response)
	/// </summary>
	public class TD : PopupPanel
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
        private Link1 link1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton rdoTriplets;
		private System.Windows.Forms.RadioButton rdoSinglets;
		private System.Windows.Forms.RadioButton rdo50_50;
		private System.Windows.Forms.NumericUpDown numRoot;
		private System.Windows.Forms.NumericUpDown numNStates;
		private System.Windows.Forms.CheckBox chkEqSolv;
		private System.Windows.Forms.CheckBox chkSOS;
		private System.Windows.Forms.Label lblNStates;
		private System.Windows.Forms.GroupBox grpExcitedStates;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton rdoHFIVOGuess;
		private System.Windows.Forms.RadioButton rdoIVOGuess;
		private System.Windows.Forms.RadioButton rdoNoIVOGuess;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public TD(Link1 lnk)
		{
			// The InitializeComponent() call is required for Windows Forms designer support.
            this.link1 = lnk;
			InitializeComponent();
            
            // The excited-states group and its spin options can be used only when
            // link1.IsCloseShell() returns true; otherwise they stay disabled.
            this.grpExcitedStates.Enabled = this.rdoSinglets.Enabled = this.rdo50_50.Enabled = this.rdoTriplets.Enabled =  link1.IsCloseShell();
		}
        
        public void GetKeyword(Keyword keyword)
		{
            // The spin choice is added only for a closed shell, matching the constructor. Singlets
            // is the default, so it adds nothing.
            if (link1.IsCloseShell())
            {
                if (this.rdoTriplets.Checked == true)
                    keyword.Add("Triplets");
                else if (this.rdo50_50.Checked == true)
                    keyword.Add("50-50");
            }
			// Values equal to the designer defaults (Root 1, NStates 3) are left out. For example,
			// Root 2 calls Add("Root", "2").
			if (this.numRoot.Value != 1)
                keyword.Add("Root", this.numRoot.Value.ToString());
			// Changing NStates has no effect unless 50-50 is checked, because
			// rdo50_50_CheckedChanged enables this input only then.
			if (this.numNStates.Enabled && this.numNStates.Value != 3)
                keyword.Add("NStates", this.numNStates.Value.ToString());
			if (this.chkEqSolv.Checked)
                keyword.Add("EqSolv");
			// The default IVO guess adds no keyword.
			if (this.rdoNoIVOGuess.Checked)
				keyword.Add("NoIVOGuess");
			else if (this.rdoHFIVOGuess.Checked)
				keyword.Add("HFIVOGuess");
			if (this.chkSOS.Checked)
                keyword.Add("SOS");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.chkEqSolv = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.numRoot = new System.Windows.Forms.NumericUpDown();
			this.rdoTriplets = new System.Windows.Forms.RadioButton();
			this.rdoSinglets = new System.Windows.Forms.RadioButton();
			this.rdo50_50 = new System.Windows.Forms.RadioButton();
			this.lblNStates = new System.Windows.Forms.Label();
			this.numNStates = new System.Windows.Forms.NumericUpDown();
			this.chkSOS = new System.Windows.Forms.CheckBox();
			this.grpExcitedStates = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.rdoHFIVOGuess = new System.Windows.Forms.RadioButton();
			this.rdoIVOGuess = new System.Windows.Forms.RadioButton();
			this.rdoNoIVOGuess = new System.Windows.Forms.RadioButton();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numRoot)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numNStates)).BeginInit();
			this.grpExcitedStates.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel1.Location = new System.Drawing.Point(8, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(240, 288);
			this.panel1.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Window;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.groupBox2);
			this.panel2.Controls.Add(this.grpExcitedStates);
			this.panel2.Controls.Add(this.chkEqSolv);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.numRoot);
			this.panel2.Controls.Add(this.chkSOS);
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(240, 288);
			this.panel2.TabIndex = 0;
			this.panel2.TabStop = true;
			// 
			// chkEqSolv
			// 
			this.chkEqSolv.Location = new System.Drawing.Point(8, 208);
			this.chkEqSolv.Name = "chkEqSolv";
			this.chkEqSolv.Size = new System.Drawing.Size(208, 16);
			this.chkEqSolv.TabIndex = 14;
			this.chkEqSolv.Text = "Perform Equilibrium PCM Solvation";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(32, 256);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(128, 16);
			this.label1.TabIndex = 13;
			this.label1.Text = "State Interested (Root):";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// numRoot
			// 
			this.numRoot.Location = new System.Drawing.Point(160, 256);
			this.numRoot.Name = "numRoot";
			this.numRoot.Size = new System.Drawing.Size(72, 20);
			this.numRoot.TabIndex = 12;
			this.numRoot.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numRoot.Value = new System.Decimal(new int[] {
															  1,
															  0,
															  0,
															  0});
			// 
			// rdoTriplets
			// 
			this.rdoTriplets.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rdoTriplets.Location = new System.Drawing.Point(8, 32);
			this.rdoTriplets.Name = "rdoTriplets";
			this.rdoTriplets.Size = new System.Drawing.Size(208, 16);
			this.rdoTriplets.TabIndex = 10;
			this.rdoTriplets.Text = "Triplets";
			// 
			// rdoSinglets
			// 
			this.rdoSinglets.BackColor = System.Drawing.SystemColors.Window;
			this.rdoSinglets.Checked = true;
			this.rdoSinglets.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rdoSinglets.Location = new System.Drawing.Point(8, 16);
			this.rdoSinglets.Name = "rdoSinglets";
			this.rdoSinglets.Size = new System.Drawing.Size(208, 16);
			this.rdoSinglets.TabIndex = 11;
			this.rdoSinglets.TabStop = true;
			this.rdoSinglets.Text = "Singlets";
			// 
			// rdo50_50
			// 
			this.rdo50_50.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rdo50_50.Location = new System.Drawing.Point(8, 48);
			this.rdo50_50.Name = "rdo50_50";
			this.rdo50_50.Size = new System.Drawing.Size(208, 16);
			this.rdo50_50.TabIndex = 10;
			this.rdo50_50.Text = "Half Triplet && Half Singlet";
			this.rdo50_50.CheckedChanged += new System.EventHandler(this.rdo50_50_CheckedChanged);
			// 
			// lblNStates
			// 
			this.lblNStates.Enabled = false;
			this.lblNStates.Location = new System.Drawing.Point(8, 72);
			this.lblNStates.Name = "lblNStates";
			this.lblNStates.Size = new System.Drawing.Size(128, 16);
			this.lblNStates.TabIndex = 13;
			this.lblNStates.Text = "States (NStates):";
			this.lblNStates.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// numNStates
			// 
			this.numNStates.Enabled = false;
			this.numNStates.Location = new System.Drawing.Point(136, 72);
			this.numNStates.Name = "numNStates";
			this.numNStates.Size = new System.Drawing.Size(72, 20);
			this.numNStates.TabIndex = 12;
			this.numNStates.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numNStates.Value = new System.Decimal(new int[] {
																	 3,
																	 0,
																	 0,
																	 0});
			// 
			// chkSOS
			// 
			this.chkSOS.Location = new System.Drawing.Point(8, 232);
			this.chkSOS.Name = "chkSOS";
			this.chkSOS.Size = new System.Drawing.Size(208, 16);
			this.chkSOS.TabIndex = 14;
			this.chkSOS.Text = "Sum-Over States Polarizabilities";
			// 
			// grpExcitedStates
			// 
			this.grpExcitedStates.Controls.Add(this.lblNStates);
			this.grpExcitedStates.Controls.Add(this.rdo50_50);
			this.grpExcitedStates.Controls.Add(this.rdoSinglets);
			this.grpExcitedStates.Controls.Add(this.rdoTriplets);
			this.grpExcitedStates.Controls.Add(this.numNStates);
			this.grpExcitedStates.Location = new System.Drawing.Point(8, 24);
			this.grpExcitedStates.Name = "grpExcitedStates";
			this.grpExcitedStates.Size = new System.Drawing.Size(224, 96);
			this.grpExcitedStates.TabIndex = 15;
			this.grpExcitedStates.TabStop = false;
			this.grpExcitedStates.Text = "Excited States";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.rdoHFIVOGuess);
			this.groupBox2.Controls.Add(this.rdoIVOGuess);
			this.groupBox2.Controls.Add(this.rdoNoIVOGuess);
			this.groupBox2.Location = new System.Drawing.Point(8, 128);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(224, 72);
			this.groupBox2.TabIndex = 16;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "IVO Guess";
			// 
			// rdoHFIVOGuess
			// 
			this.rdoHFIVOGuess.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rdoHFIVOGuess.Location = new System.Drawing.Point(8, 48);
			this.rdoHFIVOGuess.Name = "rdoHFIVOGuess";
			this.rdoHFIVOGuess.Size = new System.Drawing.Size(208, 16);
			this.rdoHFIVOGuess.TabIndex = 13;
			this.rdoHFIVOGuess.Text = "Hartree-Fock IVOs";
			// 
			// rdoIVOGuess
			// 
			this.rdoIVOGuess.BackColor = System.Drawing.SystemColors.Window;
			this.rdoIVOGuess.Checked = true;
			this.rdoIVOGuess.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rdoIVOGuess.Location = new System.Drawing.Point(8, 16);
			this.rdoIVOGuess.Name = "rdoIVOGuess";
			this.rdoIVOGuess.Size = new System.Drawing.Size(208, 16);
			this.rdoIVOGuess.TabIndex = 14;
			this.rdoIVOGuess.TabStop = true;
			this.rdoIVOGuess.Text = "IVO guess";
			// 
			// rdoNoIVOGuess
			// 
			this.rdoNoIVOGuess.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rdoNoIVOGuess.Location = new System.Drawing.Point(8, 32);
			this.rdoNoIVOGuess.Name = "rdoNoIVOGuess";
			this.rdoNoIVOGuess.Size = new System.Drawing.Size(208, 16);
			this.rdoNoIVOGuess.TabIndex = 12;
			this.rdoNoIVOGuess.Text = "No (Canonical Single Excitations)";
			// 
			// TD
			// 
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "TD";
			this.Size = new System.Drawing.Size(248, 296);
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numRoot)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numNStates)).EndInit();
			this.grpExcitedStates.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Keeps the NStates label and input enabled exactly while 50-50 is checked.
		/// </summary>
		private void rdo50_50_CheckedChanged(object sender, System.EventArgs e)
		{
			this.lblNStates.Enabled = this.numNStates.Enabled = this.rdo50_50.Checked;
		}
	}
}
