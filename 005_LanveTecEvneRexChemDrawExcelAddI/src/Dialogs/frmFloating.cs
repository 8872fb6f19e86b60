using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
	/// <summary>
	/// The floating window that holds the task panes as tabs when the host has no custom task
	/// panes. Closing it only hides it, so the panes on it stay.
	/// </summary>
	internal class frmFloating : Form
	{
		public TabControl MainTab;

		public frmFloating()
		{
			MainTab = new TabControl { Name = "MainTab", Dock = DockStyle.Fill };
			Controls.Add(MainTab);
			Name = "frmFloating";
			Text = Resources.FloatingFormTitleText;
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			ClientSize = new Size(320, 560);
			ShowingFirstTime = true;
		}

		/// <summary>
		/// True until the window has been shown once (the host places it on its first showing).
		/// </summary>
		public bool ShowingFirstTime { get; private set; }

		protected override void OnLoad(EventArgs e)
		{
			LocalizationProvider.LocalizeControls(this, Controls);
			base.OnLoad(e);
		}

		protected override void OnShown(EventArgs e)
		{
			ShowingFirstTime = false;
			base.OnShown(e);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}
	}
}
