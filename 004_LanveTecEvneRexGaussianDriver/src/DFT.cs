/*
 * A popup panel that picks the DFT functional for the route. The constructor fills three drop-down
 * lists from the configuration and selects the hybrid mode. GetDFTMethod turns the chosen mode and
 * lists into one method name. Hiding the panel calls back into Link1 so the method list shows that
 * name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Chooses the DFT functional: a hybrid functional, or an exchange functional combined with a
	/// correlation functional. The lists come from the #DFT section of GaussConfig.
	/// </summary>
	public class DFT : PopupPanel
	{
		private const string kDefaultHybrid = "B3LYP";
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RadioButton rdoHybrid;
		private System.Windows.Forms.RadioButton rdoPure;
		private System.Windows.Forms.ComboBox cmbHybrid;
		private System.Windows.Forms.ComboBox cmbExchange;
		private System.Windows.Forms.ComboBox cmbCorrelation;
		private System.Windows.Forms.Label lblExchange;
		private System.Windows.Forms.Label lblCorrelation;
		private Link1 link1;

		public DFT(Link1 lnk)
		{
			link1 = lnk;
			InitializeComponent();

			string[] exchanges, correlations, hybrids;
			// Any of the three lists may come back null; Fill allows for that.
			Link1.ReadGaussDFT(typeof(Driver), out exchanges, out correlations, out hybrids);
			Fill(cmbHybrid, hybrids);
			Fill(cmbExchange, exchanges);
			Fill(cmbCorrelation, correlations);
			cmbHybrid.SelectedItem = kDefaultHybrid;
			// Checked starts false, so this raises rdoHybrid_CheckedChanged, which enables only
			// the hybrid list.
			rdoHybrid.Checked = true;
		}

		private static void Fill(ComboBox combo, string[] items)
		{
			if (items != null)
				combo.Items.AddRange(items);
			// Selecting the first item gives each list a value, even when it lacks the default
			// name.
			if (combo.Items.Count > 0)
				combo.SelectedIndex = 0;
		}

		/// <summary>
		/// The functional as the route names it, e.g. "B3LYP", or "BLYP" for Becke exchange with
		/// LYP correlation.
		/// </summary>
		public string GetDFTMethod()
		{
			if (rdoHybrid.Checked)
				return cmbHybrid.Text.Length > 0 ? cmbHybrid.Text : kDefaultHybrid;
			// The two names are joined: "B" with "LYP" gives "BLYP".
			return cmbExchange.Text + cmbCorrelation.Text;
		}

		public override void OnHide()
		{
			// The method list then shows the chosen functional.
			link1.UpdateDFT();
		}

		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.rdoHybrid = new System.Windows.Forms.RadioButton();
			this.rdoPure = new System.Windows.Forms.RadioButton();
			this.cmbHybrid = new System.Windows.Forms.ComboBox();
			this.cmbExchange = new System.Windows.Forms.ComboBox();
			this.cmbCorrelation = new System.Windows.Forms.ComboBox();
			this.lblExchange = new System.Windows.Forms.Label();
			this.lblCorrelation = new System.Windows.Forms.Label();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel1.Location = new System.Drawing.Point(8, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(240, 168);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Window;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.rdoHybrid);
			this.panel2.Controls.Add(this.cmbHybrid);
			this.panel2.Controls.Add(this.rdoPure);
			this.panel2.Controls.Add(this.lblExchange);
			this.panel2.Controls.Add(this.cmbExchange);
			this.panel2.Controls.Add(this.lblCorrelation);
			this.panel2.Controls.Add(this.cmbCorrelation);
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(240, 168);
			// 
			// rdoHybrid
			// 
			this.rdoHybrid.Location = new System.Drawing.Point(8, 28);
			this.rdoHybrid.Name = "rdoHybrid";
			this.rdoHybrid.Size = new System.Drawing.Size(208, 16);
			this.rdoHybrid.Text = "Hybrid Functional";
			this.rdoHybrid.CheckedChanged += new System.EventHandler(this.rdoHybrid_CheckedChanged);
			// 
			// cmbHybrid
			// 
			this.cmbHybrid.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbHybrid.Location = new System.Drawing.Point(24, 48);
			this.cmbHybrid.Name = "cmbHybrid";
			this.cmbHybrid.Size = new System.Drawing.Size(200, 21);
			// 
			// rdoPure
			// 
			this.rdoPure.Location = new System.Drawing.Point(8, 80);
			this.rdoPure.Name = "rdoPure";
			this.rdoPure.Size = new System.Drawing.Size(208, 16);
			this.rdoPure.Text = "Exchange + Correlation";
			// 
			// lblExchange
			// 
			this.lblExchange.Location = new System.Drawing.Point(24, 104);
			this.lblExchange.Name = "lblExchange";
			this.lblExchange.Size = new System.Drawing.Size(80, 16);
			this.lblExchange.Text = "Exchange:";
			// 
			// cmbExchange
			// 
			this.cmbExchange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbExchange.Location = new System.Drawing.Point(112, 100);
			this.cmbExchange.Name = "cmbExchange";
			this.cmbExchange.Size = new System.Drawing.Size(112, 21);
			// 
			// lblCorrelation
			// 
			this.lblCorrelation.Location = new System.Drawing.Point(24, 132);
			this.lblCorrelation.Name = "lblCorrelation";
			this.lblCorrelation.Size = new System.Drawing.Size(80, 16);
			this.lblCorrelation.Text = "Correlation:";
			// 
			// cmbCorrelation
			// 
			this.cmbCorrelation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCorrelation.Location = new System.Drawing.Point(112, 128);
			this.cmbCorrelation.Name = "cmbCorrelation";
			this.cmbCorrelation.Size = new System.Drawing.Size(112, 21);
			// 
			// DFT
			// 
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "DFT";
			this.Size = new System.Drawing.Size(248, 176);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Both radio buttons sit in panel2, so choosing either one changes rdoHybrid and runs this
		/// handler.
		/// </summary>
		private void rdoHybrid_CheckedChanged(object sender, System.EventArgs e)
		{
			cmbHybrid.Enabled = rdoHybrid.Checked;
			lblExchange.Enabled = cmbExchange.Enabled = lblCorrelation.Enabled = cmbCorrelation.Enabled = !rdoHybrid.Checked;
		}
	}
}
