using System;
using System.Windows.Forms;

namespace LanveTec.EvneRex.COEA
{
	/// <summary>
	/// The modal progress dialog shown while a TimeoutThread computes: it shows the elapsed time,
	/// and Cancel stops the worker. Without a status bar it stays out of sight, while its modal
	/// loop still runs the thread's timer.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class TimeoutBar : Form
	{
		private TimeoutThread thread;
		private Label lblElapsed = new Label();
		private Button btnCancel = new Button();

		public TimeoutBar(TimeoutThread _thread, bool showStatusBar)
		{
			thread = _thread;
			lblElapsed.Text = "Computing...";
			lblElapsed.Location = new System.Drawing.Point(12, 14);
			lblElapsed.Size = new System.Drawing.Size(200, 20);
			btnCancel.Text = "Cancel";
			btnCancel.Location = new System.Drawing.Point(220, 10);
			btnCancel.Click += new EventHandler(btnCancel_Click);
			Controls.Add(lblElapsed);
			Controls.Add(btnCancel);
			Text = "Computing";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ClientSize = new System.Drawing.Size(310, 44);
			StartPosition = FormStartPosition.CenterScreen;
			if (!showStatusBar)
			{
				ShowInTaskbar = false;
				FormBorderStyle = FormBorderStyle.None;
				StartPosition = FormStartPosition.Manual;
				Location = new System.Drawing.Point(-32000, -32000);
				ClientSize = new System.Drawing.Size(1, 1);
				Opacity = 0;
			}
		}

		public void Update(TimeSpan elapsed)
		{
			lblElapsed.Text = "Elapsed time: " + elapsed.ToString(@"hh\:mm\:ss");
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			thread.KillFromMainThread(true);
		}
	}
}
