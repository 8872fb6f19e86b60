/*
 * Reads the grid-based and grid-free functional lists from the configuration and fills the
 * drop-down from the list that the checked radio button picks. Flipping the buttons refills it,
 * keeping the chosen functional where the new list has it, and each selection change calls back
 * into the owning Gamess object.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GamessDriver
{
	/// <summary>
	/// The DFT popup of the job dialog: the functional and whether it is integrated on a grid
	/// or grid-free; the functionals come from the GamessConfig09 "#DFT" lines.
	/// </summary>
	public class DFT : PopupPanel
	{
		private Gamess link1;
		private string[] gridbased;
		private string[] gridfree;
		private GroupBox grpDFT;
		private RadioButton rdoGrid;
		private RadioButton rdoGridFree;
		private Label lblFunctional;
		private ComboBox cmbFunctional;

		public DFT(Gamess lnk)
		{
			// Set first, because filling the drop-down in the constructor already fires the
			// selection handler that uses it.
			link1 = lnk;
			string[] tddft;
			Gamess.ReadGamessDFT09(typeof(Gamess), out gridbased, out gridfree, out tddft);
			InitializeComponent();
			FillFunctionals();
		}

		private void InitializeComponent()
		{
			this.grpDFT = new GroupBox();
			this.rdoGrid = new RadioButton();
			this.rdoGridFree = new RadioButton();
			this.lblFunctional = new Label();
			this.cmbFunctional = new ComboBox();
			this.grpDFT.SuspendLayout();
			this.SuspendLayout();
			this.rdoGrid.Checked = true;
			this.rdoGrid.Location = new Point(8, 16);
			this.rdoGrid.Size = new Size(208, 16);
			this.rdoGrid.Text = "Grid (METHOD=GRID)";
			this.rdoGrid.CheckedChanged += new EventHandler(this.rdoGrid_CheckedChanged);
			this.rdoGridFree.Location = new Point(8, 32);
			this.rdoGridFree.Size = new Size(208, 16);
			this.rdoGridFree.Text = "Grid-free (METHOD=GRIDFREE)";
			this.lblFunctional.Location = new Point(6, 56);
			this.lblFunctional.Size = new Size(80, 16);
			this.lblFunctional.Text = "Functional:";
			this.lblFunctional.TextAlign = ContentAlignment.MiddleRight;
			this.cmbFunctional.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbFunctional.Location = new Point(92, 54);
			this.cmbFunctional.Size = new Size(120, 21);
			this.cmbFunctional.SelectedIndexChanged += new EventHandler(this.cmbFunctional_SelectedIndexChanged);
			this.grpDFT.Controls.Add(this.rdoGrid);
			this.grpDFT.Controls.Add(this.rdoGridFree);
			this.grpDFT.Controls.Add(this.lblFunctional);
			this.grpDFT.Controls.Add(this.cmbFunctional);
			this.grpDFT.Location = new Point(3, 14);
			this.grpDFT.Size = new Size(224, 84);
			this.grpDFT.Text = "DFT";
			this.BackColor = SystemColors.Window;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.Controls.Add(this.grpDFT);
			this.Name = "DFT";
			this.Size = new Size(248, 105);
			this.grpDFT.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void FillFunctionals()
		{
			// Read before Items.Clear, which empties the drop-down's text.
			string name = GetDFTName();
			string[] functionals = rdoGrid.Checked ? gridbased : gridfree;
			cmbFunctional.Items.Clear();
			if (functionals != null)
				cmbFunctional.Items.AddRange(functionals);
			// A name missing from the new list leaves SelectedIndex at -1, so the first functional
			// is taken instead.
			cmbFunctional.SelectedItem = name;
			if (cmbFunctional.SelectedIndex < 0 && cmbFunctional.Items.Count > 0)
				cmbFunctional.SelectedIndex = 0;
		}

		private void rdoGrid_CheckedChanged(object sender, EventArgs e)
		{
			FillFunctionals();
		}

		private void cmbFunctional_SelectedIndexChanged(object sender, EventArgs e)
		{
			link1.UpdateDFT();
		}

		/// <summary> The chosen functional, e.g. B3LYP. </summary>
		public string GetDFTName()
		{
			return cmbFunctional.Text;
		}

		public void GetKeywords(KeywordGroup kg)
		{
			kg.Create("METHOD", rdoGrid.Checked ? "GRID" : "GRIDFREE");
			kg.Create("DFTTYP", GetDFTName());
		}
	}
}
