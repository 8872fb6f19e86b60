/*
 * Shows a modal progress dialog on its own foreground thread while the calling thread does the
 * work and pushes progress into it through properties. ShowProgressDialog picks the image and
 * decides whether the sheet-level sub-progress bar shows. It then starts the dialog thread and
 * waits until the window handle exists, so later Invoke calls have a thread to marshal to. Every
 * getter and setter goes through Invoke onto that dialog thread. The two value setters also wait
 * on _HaltExecution, which the Cancel handler resets while its confirmation box is open, so the
 * worker pauses until the user has answered and then reads UserCancelled and KeepRecords.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
    internal class frmProgress : BaseDialog
    {
        /// <summary>
        /// Gate for the value setters: it is normally signalled, and btnCancel_Click resets it
        /// while its confirmation box is open, so a worker setting ProgressValue or
        /// SubProgressValue blocks there until the user has answered.
        /// </summary>
        private ManualResetEvent _HaltExecution;
        /// <summary>
        /// Operation kind chosen in ShowProgressDialog; btnCancel_Click uses it to decide which
        /// confirmation, if any, to ask.
        /// </summary>
        private ProgressDisplayIcon _icon = ProgressDisplayIcon.None;

        /// <summary>
        /// Returns if the User has clicked on the Cancel button
        /// </summary>
        public bool UserCancelled
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns if the user has clicked on the cancel button and wants the record to be retained
        /// </summary>
        public bool KeepRecords
        {
            // Becomes true only through a Yes answer; a No on the Import prompt sets it false
            // while still cancelling.
            get;
            private set;
        }

        /// <summary>
        /// Progress minimum value
        /// </summary>
        public int ProgressMin
        {
            set
            {
                // Invoke runs the assignment on the thread that owns the window handle and blocks
                // until it finishes, so ShowProgressDialog must have created the handle first.
                this.Invoke(new MethodInvoker(() =>
                {
                    pbProgress.Minimum = value;
                }));
            }
        }

        /// <summary>
        /// Progress maximum value
        /// </summary>
        public int ProgressMax
        {
            set
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    pbProgress.Maximum = value;
                }));

            }
        }

        /// <summary>
        /// Progress current value
        /// </summary>
        public int ProgressValue
        {
            get
            {
                // Invoke returns the delegate's result as object, hence the cast.
                return (int)this.Invoke(new Func<int>(() =>
                {
                    return pbProgress.Value;
                }));
            }
            set
            {
                // Blocks while a cancel confirmation is pending; afterwards UserCancelled holds
                // the user's answer, so an update after a confirmed cancel is dropped.
                _HaltExecution.WaitOne();
                if (!UserCancelled)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        pbProgress.Value = value;
                    }));
                }
            }
        }

        public bool IsSubProgressEnabled
        {
            get
            {
                // After a cancel this answers false without touching the form, which may already
                // be closing.
                if (UserCancelled)
                {
                    return false;
                }
                return (bool)this.Invoke(new Func<bool>(() =>
                {
                    return pbSubProgress.Enabled;
                }));

            }
        }

        public int SubProgressMin
        {
            set
            {
                // Like the other sub-progress and message setters, this is silently ignored once
                // the user has cancelled; unlike the value setters, these do not wait for a
                // pending confirmation.
                if (!UserCancelled)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        pbSubProgress.Minimum = value;
                    }));
                }
            }
        }

        public int SubProgressMax
        {
            set
            {
                if (!UserCancelled)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        pbSubProgress.Maximum = value;
                    }));
                }
            }
        }

        public int SubProgressValue
        {
            get
            {
                return (int)this.Invoke(new Func<int>(() =>
                {
                    return pbSubProgress.Value;
                }));
            }
            set
            {
                _HaltExecution.WaitOne();
                if (!UserCancelled)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        pbSubProgress.Value = value;
                    }));
                }
            }
        }



        /// <summary>
        /// Sets the message to be displayed in the dialog
        /// </summary>
        public string Message
        {
            set
            {
                if (!UserCancelled)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        lblMsg.Text = value;
                    }));
                }
            }
        }


        /// <summary>
        /// Sets up the Icon based on the button that caused it to appear
        /// </summary>
        /// <param name="wnd">The parent window for the dialog</param>
        /// <param name="icon">The icon to be displayed</param>
        public void ShowProgressDialog(IWin32Window wnd, ProgressDisplayIcon icon)
        {
            _icon = icon;
            UserCancelled = false;
            // The sub-progress bar starts hidden; only Experiment, ConvertWorksheet and
            // UpgradeWorkbook show it, each together with its label.
            pbSubProgress.Visible = false;

            switch (icon)
            {
                case ProgressDisplayIcon.None:
                    pictureBox.Image = null;
                    break;
                case ProgressDisplayIcon.Import:
                    pictureBox.Image = Properties.Resources.ImportTableDialogImage;
                    break;
                case ProgressDisplayIcon.Experiment:
                    pictureBox.Image = Properties.Resources.ExperimentsDialogImage;
                    pbSubProgress.Visible = true;
                    lblSubProgress.Visible = true;
                    break;
                case ProgressDisplayIcon.Convert:
                    pictureBox.Image = Properties.Resources.ConvertDialogImage;
                    break;
                case ProgressDisplayIcon.ConvertWorksheet:
                    pictureBox.Image = Properties.Resources.RB13_ConvertWorksheet;
                    pbSubProgress.Visible = true;
                    // Cleared so the value from a previous run is not shown.
                    pbSubProgress.Value = 0;
                    lblSubProgress.Visible = true;
                    break;
                case ProgressDisplayIcon.UpgradeWorkbook:
                    pictureBox.Image = Properties.Resources.RB13_UpgradeWorkbook;
                    pbSubProgress.Visible = true;
                    pbSubProgress.Value = 0;
                    lblSubProgress.Visible = true;
                    break;
                case ProgressDisplayIcon.Export2Word:
                    pictureBox.Image = Properties.Resources.export2word;
                    break;
            }

            // ShowDialog blocks its thread, so it runs on a new foreground thread that then owns
            // the window; the caller polls IsHandleCreated every 10 ms below and returns only once
            // Invoke can reach that thread.
            new Thread(() =>
            {

                try
                {
                    // The culture is set for the dialog thread and restored in finally even when
                    // ShowDialog throws; exceptions are logged and not rethrown.
                    Globals.SetCultureInfo();
                    ShowDialog(wnd);
                }
                catch (Exception exc)
                {
                    Logger.WriteLog("frmProgress::ShowProgressDialog", exc, System.Diagnostics.EventLogEntryType.Error);
                }
                finally
                {
                    Globals.ResetCultureInfo();
                }

            })
            { IsBackground = false }.Start();

            while (!IsHandleCreated) Thread.Sleep(10);
        }

        /// <summary>
        /// This method can be called to close the closing progress bar
        /// </summary>
        public void CloseProgressDialog()
        {
            try
            {
                // After a confirmed cancel the Cancel handler has already set DialogResult, which
                // closes the modal dialog, so Close is skipped; it is also skipped while no handle
                // exists.
                if (!UserCancelled && IsHandleCreated)
                    this.Invoke(new MethodInvoker(() => this.Close()));
            }
            catch (Exception exc)
            {
                Logger.WriteLog("frmProgress::CloseProgressDialog", exc, System.Diagnostics.EventLogEntryType.Error);
            }
            finally
            {
                // Runs on every path, including a failed Invoke, so the factory stops handing out
                // this instance.
                ClassFactory.ProgressForm = null;
            }
        }

        public frmProgress()
        {
            InitializeComponent();
            // Starts signalled so the value setters pass straight through until a cancel is in
            // progress.
            _HaltExecution = new ManualResetEvent(true);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                //Since this is an incremental process, we may have to wait here sometime to get out this lock
                _HaltExecution.Reset();

                // When no prompt is shown (None and Export2Word) this stays Cancel, which below
                // sets UserCancelled and closes the dialog with KeepRecords unchanged.
                DialogResult result = DialogResult.Cancel;
                if (_icon == ProgressDisplayIcon.Import)
                {
                    result = MessageBox.Show(Properties.Resources.Msg_CancelOperation, Properties.Resources.MsgBoxTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    // Import asks Yes/No/Cancel. No cancels without keeping records and returns at
                    // once, and finally still releases the gate. Cancel means carry on and becomes
                    // DialogResult.None. Yes falls through to the shared Yes branch.
                    if (result == DialogResult.No)
                    {
                        KeepRecords = false;
                        UserCancelled = true;
                        DialogResult = DialogResult.Cancel;
                        return;
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        KeepRecords = UserCancelled = false;
                        result = DialogResult.None;
                    }
                }
                else if (_icon == ProgressDisplayIcon.Experiment)
                {
                    result = MessageBox.Show(Properties.Resources.Msg_CancelExperimentProcess, Properties.Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }
                else if (_icon == ProgressDisplayIcon.Convert)
                {
                    result = MessageBox.Show(Properties.Resources.Msg_CancelConvert, Properties.Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }
                else if (_icon == ProgressDisplayIcon.ConvertWorksheet || _icon == ProgressDisplayIcon.UpgradeWorkbook)
                {
                    result = MessageBox.Show(Properties.Resources.Msg_ConvertUpgradeInterrupted, Properties.Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }

                // Yes cancels but keeps the records done so far and closes the dialog with Cancel;
                // No continues, and DialogResult.None keeps the modal dialog open.
                if (result == DialogResult.Yes)
                {
                    KeepRecords = UserCancelled = true;
                    result = DialogResult.Cancel;
                }
                else if (result == DialogResult.No)
                {
                    KeepRecords = false;
                    UserCancelled = false;
                    result = DialogResult.None;
                }
                else if (result == DialogResult.Cancel)
                {
                    UserCancelled = true;
                }

                // Any DialogResult other than None closes the modal dialog; None leaves it open.
                this.DialogResult = result;

            }
            finally
            {
                // Releases any worker blocked in a value setter on every exit path, including the
                // early Import return.
                _HaltExecution.Set();
            }
        }

        private void frmProgress_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                // Excel user interaction is locked while the dialog is visible and restored when
                // it is hidden; each showing also clears the cancel flag and the main bar for a
                // new run.
                ClassFactory.ThisApplication.Interactive = false;
                UserCancelled = false;
                pbProgress.Value = 0;
                return;
            }
            ClassFactory.ThisApplication.Interactive = true;
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.Label lblMsg;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.ProgressBar pbSubProgress;
        private System.Windows.Forms.Label lblSubProgress;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.lblMsg = new System.Windows.Forms.Label();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.pbSubProgress = new System.Windows.Forms.ProgressBar();
            this.lblSubProgress = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();

            this.BaseOKButton.Location = new System.Drawing.Point(277, 250);
            this.BaseOKButton.Visible = false;

            this.BaseCancelButton.Location = new System.Drawing.Point(273, 116);
            this.BaseCancelButton.TabIndex = 2;
            this.BaseCancelButton.Click += new System.EventHandler(this.btnCancel_Click);

            this.BaseHelp.Location = new System.Drawing.Point(12, 250);

            this.pbProgress.Location = new System.Drawing.Point(12, 91);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(361, 19);
            this.pbProgress.TabIndex = 1;

            this.lblMsg.Location = new System.Drawing.Point(50, 21);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(323, 32);
            this.lblMsg.TabIndex = 0;
            this.lblMsg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.pictureBox.Image = Properties.Resources.ImportTableDialogImage;
            this.pictureBox.Location = new System.Drawing.Point(12, 21);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(32, 32);
            this.pictureBox.TabIndex = 3;
            this.pictureBox.TabStop = false;

            this.pbSubProgress.Location = new System.Drawing.Point(187, 67);
            this.pbSubProgress.Maximum = 0;
            this.pbSubProgress.Name = "pbSubProgress";
            this.pbSubProgress.Size = new System.Drawing.Size(186, 10);
            this.pbSubProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pbSubProgress.TabIndex = 4;
            this.pbSubProgress.Visible = false;

            this.lblSubProgress.AutoSize = true;
            this.lblSubProgress.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSubProgress.Location = new System.Drawing.Point(87, 64);
            this.lblSubProgress.Name = "lblSubProgress";
            this.lblSubProgress.Size = new System.Drawing.Size(80, 13);
            this.lblSubProgress.TabIndex = 5;
            this.lblSubProgress.Text = "Sheet Progress";
            this.lblSubProgress.Visible = false;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BaseCancelButton;
            this.ClientSize = new System.Drawing.Size(385, 151);
            this.ControlBox = false;
            this.Controls.Add(this.lblSubProgress);
            this.Controls.Add(this.pbSubProgress);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.lblMsg);
            this.Controls.Add(this.pbProgress);
            this.Name = "frmProgress";
            this.Text = "Working...";
            this.VisibleChanged += new System.EventHandler(this.frmProgress_VisibleChanged);
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.Controls.SetChildIndex(this.pbProgress, 0);
            this.Controls.SetChildIndex(this.lblMsg, 0);
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.Controls.SetChildIndex(this.pictureBox, 0);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.pbSubProgress, 0);
            this.Controls.SetChildIndex(this.lblSubProgress, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
