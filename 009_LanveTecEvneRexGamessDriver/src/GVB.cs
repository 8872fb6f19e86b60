/*
 * Builds a bordered popup whose group box holds three labelled number boxes for closed shells,
 * open shells and GVB pairs. GetKeywords copies their current values into the given keyword group
 * as NCO, NSETO and NPAIR.
 */
using System.Drawing;
using System.Windows.Forms;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GamessDriver
{
	/// <summary>
	/// The GVB popup of the job dialog: the closed shells, open shells and GVB pairs written to
	/// the $SCF group.
	/// </summary>
	public class GVB : PopupPanel
	{
		private GroupBox grpGVB;
		private NumericUpDown numNCO;
		private NumericUpDown numNSETO;
		private NumericUpDown numNPAIR;

		public GVB(Gamess lnk)
		{
			// Created before the AddNumber calls, which place their controls inside it.
			grpGVB = new GroupBox();
			grpGVB.Location = new Point(3, 14);
			grpGVB.Size = new Size(224, 96);
			grpGVB.Text = "GVB";
			numNCO = AddNumber("Closed shells (NCO):", 16);
			numNSETO = AddNumber("Open shells (NSETO):", 42);
			numNPAIR = AddNumber("GVB pairs (NPAIR):", 68);
			BackColor = SystemColors.Window;
			BorderStyle = BorderStyle.FixedSingle;
			Controls.Add(grpGVB);
			Name = "GVB";
			Size = new Size(248, 119);
		}

		/// <summary>
		/// Rows sit 26 pixels apart, with each label 2 pixels lower so it lines up with its box. No
		/// value is set, so each box starts at the control's default of 0.
		/// </summary>
		private NumericUpDown AddNumber(string text, int top)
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
			grpGVB.Controls.Add(lbl);
			grpGVB.Controls.Add(num);
			return num;
		}

		public void GetKeywords(KeywordGroup kg)
		{
			kg.Create("NCO", numNCO.Value.ToString());
			kg.Create("NSETO", numNSETO.Value.ToString());
			kg.Create("NPAIR", numNPAIR.Value.ToString());
		}
	}
}
