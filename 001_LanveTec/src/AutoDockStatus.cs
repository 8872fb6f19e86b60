/*
 * Small window that reports the state of a docking job recorded in autodock.lock in the user's
 * temp folder, and offers to kill that job. The constructor fixes the lock file path before
 * InitializeComponent runs. The Load handler then reads the Path and Status entries through the
 * inherited parseLockFile to choose the label text and whether the kill button is enabled.
 * isAutodockDone and isAutodockUIShow are public checks that do not touch this window's controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
namespace LanveTec
{
    public class AutoDockStatus:AutoDock
    {
        private System.ComponentModel.IContainer components;///< container object for the the drawing components
        private System.Windows.Forms.Button button_KillJob_AutodockStatus;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.MaskedTextBox maskedTextBox_AutodockStatus;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        public AutoDockStatus()
        {
            String folder = System.IO.Path.GetTempPath();
            String filename = "autodock.lock";
            this.lockFilePath = System.IO.Path.Combine(folder, filename);
            InitializeComponent();
        }

        public bool isAutodockDone()
        {
            // No lock file is treated as no running job.
            if (!System.IO.File.Exists(lockFilePath))return true;
            String status = this.parseLockFile("Status");
            if (status == "Done")return true;
            return false;
        }
        public bool isAutodockUIShow()
        {
            FormCollection oFC = Application.OpenForms;
            foreach (Form oFrm in oFC)
            {
                // Matches by caption substring, so any open form whose title contains this text
                // counts.
                if (oFrm.Text.Contains("AutoDock Interface"))
                {
                    return true;
                }
            }
            return false;
        }
        private void AutoDockStatus_Load(object sender, EventArgs e)
        {
            if (System.IO.File.Exists(this.lockFilePath))
            {
                String path = this.parseLockFile("Path");
                String status = this.parseLockFile("Status");
                // A finished job leaves the path box empty and the kill button disabled; only a
                // running job shows its path.
                if (status == "Done")
                {
                    label1.ForeColor = System.Drawing.Color.Red;
                    label1.Text = "Previous docking job completed:";
                    this.button_KillJob_AutodockStatus.Enabled = false;
                }
                else
                {
                    label1.ForeColor = System.Drawing.Color.Red;
                    label1.Text = "Docking job is running:";
                    this.maskedTextBox_AutodockStatus.Text = path;
                    this.button_KillJob_AutodockStatus.Enabled = true;
                }
            }
            else
            {
                label1.Text = "An error occured. Please select the setup again";
                this.button_KillJob_AutodockStatus.Enabled = false;
                this.maskedTextBox_AutodockStatus.Text = "";
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void button_KillJob_AutodockStatus_Click(object sender, EventArgs e)
        {
            // The window closes only when killAutodock reports success; otherwise it stays open
            // and the label is unchanged.
            if (killAutodock())
            {
                label1.Text = "Job stopped!";
                this.toolStripProgressBar1.Visible = false;
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Also wires AutoDockStatus_Load, which overwrites the default label text set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_KillJob_AutodockStatus = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.maskedTextBox_AutodockStatus = new System.Windows.Forms.MaskedTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_KillJob_AutodockStatus
            // 
            this.button_KillJob_AutodockStatus.Location = new System.Drawing.Point(12, 51);
            this.button_KillJob_AutodockStatus.Name = "button_KillJob_AutodockStatus";
            this.button_KillJob_AutodockStatus.Size = new System.Drawing.Size(96, 23);
            this.button_KillJob_AutodockStatus.TabIndex = 1;
            this.button_KillJob_AutodockStatus.Text = "Kill Current Job";
            this.button_KillJob_AutodockStatus.UseVisualStyleBackColor = true;
            this.button_KillJob_AutodockStatus.Click += new System.EventHandler(this.button_KillJob_AutodockStatus_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(114, 51);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(83, 23);
            this.button3.TabIndex = 2;
            this.button3.Text = "Close";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // maskedTextBox_AutodockStatus
            // 
            this.maskedTextBox_AutodockStatus.Location = new System.Drawing.Point(12, 25);
            this.maskedTextBox_AutodockStatus.Name = "maskedTextBox_AutodockStatus";
            this.maskedTextBox_AutodockStatus.ReadOnly = true;
            this.maskedTextBox_AutodockStatus.Size = new System.Drawing.Size(345, 20);
            this.maskedTextBox_AutodockStatus.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(11, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Docking job is running";
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar1,
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 97);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(372, 22);
            this.statusStrip1.TabIndex = 5;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(100, 16);
            this.toolStripProgressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // AutoDockStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(372, 119);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.maskedTextBox_AutodockStatus);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button_KillJob_AutodockStatus);
            this.Name = "AutoDockStatus";
            this.Text = "AutoDock Status";
            this.Load += new System.EventHandler(this.AutoDockStatus_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
