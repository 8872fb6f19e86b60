namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Controls
{
    partial class CombiChemControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnNew = new System.Windows.Forms.Button();
            this.lstExperiments = new System.Windows.Forms.ListBox();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toggleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lblExperiment = new System.Windows.Forms.Label();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnNew
            // 
            this.btnNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNew.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
            this.btnNew.FlatAppearance.BorderSize = 2;
            this.btnNew.Location = new System.Drawing.Point(185, 192);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(100, 23);
            this.btnNew.TabIndex = 12;
            this.btnNew.Text = "New Experiment";
            this.btnNew.UseVisualStyleBackColor = true;
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // lstExperiments
            // 
            this.lstExperiments.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lstExperiments.ContextMenuStrip = this.contextMenuStrip;
            this.lstExperiments.DisplayMember = "Text";
            this.lstExperiments.FormattingEnabled = true;
            this.lstExperiments.Location = new System.Drawing.Point(3, 26);
            this.lstExperiments.Name = "lstExperiments";
            this.lstExperiments.Size = new System.Drawing.Size(282, 160);
            this.lstExperiments.TabIndex = 11;
            this.lstExperiments.ValueMember = "ExperimentNo";
            this.lstExperiments.SelectedIndexChanged += new System.EventHandler(this.lstExperiments_SelectedIndexChanged);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteMenuItem,
            this.toggleMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(159, 48);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // deleteMenuItem
            // 
            this.deleteMenuItem.Name = "deleteMenuItem";
            this.deleteMenuItem.Size = new System.Drawing.Size(158, 22);
            this.deleteMenuItem.Text = "&Delete";
            this.deleteMenuItem.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // toggleMenuItem
            // 
            this.toggleMenuItem.Name = "toggleMenuItem";
            this.toggleMenuItem.Size = new System.Drawing.Size(158, 22);
            this.toggleMenuItem.Text = "&Toggle Visibility";
            this.toggleMenuItem.Click += new System.EventHandler(this.btnToggle_Click);
            // 
            // lblExperiment
            // 
            this.lblExperiment.AutoSize = true;
            this.lblExperiment.Location = new System.Drawing.Point(3, 10);
            this.lblExperiment.Name = "lblExperiment";
            this.lblExperiment.Size = new System.Drawing.Size(67, 13);
            this.lblExperiment.TabIndex = 15;
            this.lblExperiment.Text = "Experiments:";
            // 
            // CombiChemControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lstExperiments);
            this.Controls.Add(this.lblExperiment);
            this.Controls.Add(this.btnNew);
            this.Name = "CombiChemControl";
            this.Size = new System.Drawing.Size(288, 259);
            this.Tag = "COMBI:11";
            this.Load += new System.EventHandler(this.CombiChemControl_Load);
            this.Controls.SetChildIndex(this.btnNew, 0);
            this.Controls.SetChildIndex(this.lblExperiment, 0);
            this.Controls.SetChildIndex(this.lstExperiments, 0);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Button btnNew;
        private System.Windows.Forms.ListBox lstExperiments;
        private System.Windows.Forms.Label lblExperiment;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem toggleMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteMenuItem;
    }
}
