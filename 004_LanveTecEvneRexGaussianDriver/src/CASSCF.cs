/*
 * A popup panel where the user sets the active electrons and orbitals in two spin boxes; each
 * starts at 2 with a minimum of 1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Chooses the active space of a CASSCF job: the number of active electrons and orbitals, as
	/// in CASSCF(n,m).
	/// </summary>
	public class CASSCF : PopupPanel
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label lblElectrons;
		private System.Windows.Forms.Label lblOrbitals;
		private System.Windows.Forms.NumericUpDown numElectrons;
		private System.Windows.Forms.NumericUpDown numOrbitals;

		public CASSCF()
		{
			InitializeComponent();
		}

		public int Electrons()
		{
			return (int)numElectrons.Value;
		}

		public int Orbitals()
		{
			return (int)numOrbitals.Value;
		}

		/// <summary>
		/// panel1 sits 8 pixels down and right behind panel2 and shows as its dark shadow.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lblElectrons = new System.Windows.Forms.Label();
			this.lblOrbitals = new System.Windows.Forms.Label();
			this.numElectrons = new System.Windows.Forms.NumericUpDown();
			this.numOrbitals = new System.Windows.Forms.NumericUpDown();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numElectrons)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numOrbitals)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel1.Location = new System.Drawing.Point(8, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(200, 96);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Window;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.lblElectrons);
			this.panel2.Controls.Add(this.numElectrons);
			this.panel2.Controls.Add(this.lblOrbitals);
			this.panel2.Controls.Add(this.numOrbitals);
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(200, 96);
			// 
			// lblElectrons
			// 
			this.lblElectrons.Location = new System.Drawing.Point(8, 36);
			this.lblElectrons.Name = "lblElectrons";
			this.lblElectrons.Size = new System.Drawing.Size(112, 16);
			this.lblElectrons.Text = "Active Electrons:";
			// 
			// numElectrons
			// 
			this.numElectrons.Location = new System.Drawing.Point(120, 32);
			this.numElectrons.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.numElectrons.Name = "numElectrons";
			this.numElectrons.Size = new System.Drawing.Size(64, 20);
			this.numElectrons.Value = new decimal(new int[] { 2, 0, 0, 0 });
			// 
			// lblOrbitals
			// 
			this.lblOrbitals.Location = new System.Drawing.Point(8, 64);
			this.lblOrbitals.Name = "lblOrbitals";
			this.lblOrbitals.Size = new System.Drawing.Size(112, 16);
			this.lblOrbitals.Text = "Active Orbitals:";
			// 
			// numOrbitals
			// 
			this.numOrbitals.Location = new System.Drawing.Point(120, 60);
			this.numOrbitals.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.numOrbitals.Name = "numOrbitals";
			this.numOrbitals.Size = new System.Drawing.Size(64, 20);
			this.numOrbitals.Value = new decimal(new int[] { 2, 0, 0, 0 });
			// 
			// CASSCF
			// 
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "CASSCF";
			this.Size = new System.Drawing.Size(208, 104);
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numElectrons)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numOrbitals)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
