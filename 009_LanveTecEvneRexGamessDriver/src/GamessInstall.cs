/*
 * Shows a fixed dialog of three stacked labels and an OK button. The first two labels report
 * whether the driver found GAMESS and MPI, naming each one and the GAMESS folder when found. The
 * third gives the recommended MPI version and what must be in place before the GAMESS jobs are
 * offered.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanveTec.EvneRex.GamessDriver
{
	/// <summary>
	/// "Install GAMESS": tells what the driver found of GAMESS and MPI, and what it still needs.
	/// </summary>
	public class GamessInstall : Form
	{
		private Label lblGamess;
		private Label lblMPI;
		private Label lblNote;
		private Button btnOK;

		public GamessInstall(Driver driver)
		{
			// The tops and heights stack the labels 6 pixels apart: 12+40 leaves room up to 58,
			// 58+40 up to 104, and 104+72 ends at 176, above the OK button at 186.
			lblGamess = AddLabel(12, 40);
			lblMPI = AddLabel(58, 40);
			lblNote = AddLabel(104, 72);
			btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.Size = new Size(75, 24);
			btnOK.Location = new Point(305, 186);
			btnOK.DialogResult = DialogResult.OK;
			Controls.Add(btnOK);
			AcceptButton = btnOK;
			ClientSize = new Size(392, 222);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "GamessInstall";
			Text = "Install GAMESS";

			lblGamess.Text = driver.IsGamessInstalled()
				? "GAMESS: " + driver.GamessDisplayName() + "\nin " + driver.GamessExePathWithSeparator()
				: "GAMESS: not found. Install the official GAMESS 64-bit (2020 or later) for Windows.";
			lblMPI.Text = driver.IsMPIInstalled()
				? "MPI: " + driver.MPIDisplayName()
				: "MPI: not found. GAMESS runs through Intel MPI or MS-MPI; install one of them.";
			string note = "Recommended MPI: " + Driver.RecommendedMPIVersion() + ".";
			// The version warning is added only when MPI is present, since the MPI label already
			// reports a missing one.
			if (driver.IsMPIInstalled() && !driver.IsRecommendedMPIVersion())
				note = "The installed MPI is not the version GAMESS was built with. " + note;
			lblNote.Text = note + "\nThe GAMESS jobs are offered once both are installed and EvneRex Professional is activated.";
		}

		private Label AddLabel(int top, int height)
		{
			Label lbl = new Label();
			lbl.Location = new Point(12, top);
			lbl.Size = new Size(368, height);
			Controls.Add(lbl);
			return lbl;
		}
	}
}
