/*
 * Builds a bordered popup whose group box holds three labelled number boxes, one row each for core
 * orbitals, active orbitals and active electrons. GetKeywords then copies their current values
 * into the keyword group it is handed as NCORE, NACT and NELS.
 */
using System.Drawing;
using System.Windows.Forms;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GamessDriver
{
	/// <summary>
	/// The determinant popup of the job dialog (MCSCF and determinant CI): the core and active
	/// orbitals and the active electrons written to the $DET or $CIDET group.
	/// </summary>
	public class DET : PopupPanel
	{
		private GroupBox grpDET;
		private NumericUpDown numNCORE;
		private NumericUpDown numNACT;
		private NumericUpDown numNELS;

		public DET(Gamess lnk)
		{
			// The group box is created first because AddNumber adds each label and number box into
			// it.
			grpDET = new GroupBox();
			grpDET.Location = new Point(3, 14);
			grpDET.Size = new Size(224, 96);
			grpDET.Text = "Active space";
			numNCORE = AddNumber("Core orbitals (NCORE):", 16, 0);
			numNACT = AddNumber("Active orbitals (NACT):", 42, 2);
			numNELS = AddNumber("Active electrons (NELS):", 68, 2);
			BackColor = SystemColors.Window;
			BorderStyle = BorderStyle.FixedSingle;
			Controls.Add(grpDET);
			Name = "DET";
			Size = new Size(248, 119);
		}

		private NumericUpDown AddNumber(string text, int top, int value)
		{
			Label lbl = new Label();
			lbl.Location = new Point(6, top + 2);
			lbl.Size = new Size(128, 16);
			lbl.Text = text;
			lbl.TextAlign = ContentAlignment.MiddleRight;
			NumericUpDown num = new NumericUpDown();
			num.Location = new Point(140, top);
			num.Size = new Size(72, 20);
			num.TextAlign = HorizontalAlignment.Right;
			// The starting values of 0 and 2 lie inside the control's default range of 0 to 100; a
			// value outside that range would throw.
			num.Value = value;
			grpDET.Controls.Add(lbl);
			grpDET.Controls.Add(num);
			return num;
		}

		public void GetKeywords(KeywordGroup kg)
		{
			kg.Create("NCORE", numNCORE.Value.ToString());
			kg.Create("NACT", numNACT.Value.ToString());
			kg.Create("NELS", numNELS.Value.ToString());
		}
	}
}
