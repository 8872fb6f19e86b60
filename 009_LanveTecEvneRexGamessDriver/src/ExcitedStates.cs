/*
 * Popup panel that collects excited-state settings, a multiplicity choice and a state count, and
 * turns them into keywords. The constructor keeps the Gamess link and enables the multiplicity
 * choice only when the link does not report a closed shell. GetKeywords reads the controls when it
 * is called and adds NSTATE and MULT to the given group.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GamessDriver
{
	/// <summary>
	/// Summary description for ExcitedStates.
	/// </summary>
	public class ExcitedStates : PopupPanel
	{
		#region Local Variables
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private Gamess link1;
		private System.Windows.Forms.RadioButton rdoTriplets;
		private System.Windows.Forms.RadioButton rdoSinglets;
		private System.Windows.Forms.NumericUpDown numNStates;
		private System.Windows.Forms.Label lblNStates;
		private System.Windows.Forms.GroupBox grpExcitedStates;
	
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

		public ExcitedStates(Gamess lnk)
		{
			link1 = lnk;
			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Must follow InitializeComponent, since the radio buttons are null before it; when
			// disabled, the designer default Singlets stays checked, so MULT comes out "1".
			rdoSinglets.Enabled = rdoTriplets.Enabled = !link1.IsCloseShell();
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

		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.grpExcitedStates = new System.Windows.Forms.GroupBox();
			this.lblNStates = new System.Windows.Forms.Label();
			this.rdoSinglets = new System.Windows.Forms.RadioButton();
			this.rdoTriplets = new System.Windows.Forms.RadioButton();
			this.numNStates = new System.Windows.Forms.NumericUpDown();
			this.panel2.SuspendLayout();
			this.grpExcitedStates.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numNStates)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(248, 120);
			this.panel1.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Window;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.grpExcitedStates);
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(248, 119);
			this.panel2.TabIndex = 0;
			this.panel2.TabStop = true;
			// 
			// grpExcitedStates
			// 
			this.grpExcitedStates.Controls.Add(this.lblNStates);
			this.grpExcitedStates.Controls.Add(this.rdoSinglets);
			this.grpExcitedStates.Controls.Add(this.rdoTriplets);
			this.grpExcitedStates.Controls.Add(this.numNStates);
			this.grpExcitedStates.Location = new System.Drawing.Point(3, 14);
			this.grpExcitedStates.Name = "grpExcitedStates";
			this.grpExcitedStates.Size = new System.Drawing.Size(224, 81);
			this.grpExcitedStates.TabIndex = 15;
			this.grpExcitedStates.TabStop = false;
			this.grpExcitedStates.Text = "Excited States";
			// 
			// lblNStates
			// 
			this.lblNStates.Location = new System.Drawing.Point(6, 53);
			this.lblNStates.Name = "lblNStates";
			this.lblNStates.Size = new System.Drawing.Size(128, 16);
			this.lblNStates.TabIndex = 13;
			this.lblNStates.Text = "States (NStates):";
			this.lblNStates.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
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
			this.rdoSinglets.UseVisualStyleBackColor = false;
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
			// numNStates
			// 
			this.numNStates.Location = new System.Drawing.Point(140, 54);
			this.numNStates.Name = "numNStates";
			this.numNStates.Size = new System.Drawing.Size(72, 20);
			this.numNStates.TabIndex = 12;
			this.numNStates.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numNStates.Value = new decimal(new int[] {
			3,
			0,
			0,
			0});
			// 
			// ExcitedStates
			// 
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "ExcitedStates";
			this.Size = new System.Drawing.Size(248, 119);
			this.Load += new System.EventHandler(this.ExcitedStates_Load);
			this.panel2.ResumeLayout(false);
			this.grpExcitedStates.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numNStates)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Keywords
		private void ExcitedStates_Load(object sender, System.EventArgs e)
		{	
		}
		
		public void GetKeywords(KeywordGroup kg)
		{
			// The decimal Value is written as text, so the designer default gives "3".
			kg.Create("NSTATE", numNStates.Value.ToString());
			// Any state other than Triplets checked gives "1".
			kg.Create("MULT", rdoTriplets.Checked ? "3" : "1");
		}
		#endregion
	}
}
