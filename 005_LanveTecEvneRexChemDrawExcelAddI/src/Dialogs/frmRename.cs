/*
 * Collects a molecule name: StructureName reads and writes the text box, and UseDefaultText
 * reports the checkbox, which disables the text box while ticked so the caller can use a default
 * name instead; Clear empties the box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
    internal class frmRename : BaseDialog
    {
        public frmRename()
        {
            InitializeComponent();

            btnNameClear.Click += (s, e) =>
            {
                txtName.Text = string.Empty;
            };

        }

        public string StructureName
        {
            get
            {
                return txtName.Text;
            }
            set
            {
                txtName.Text = value;
            }
        }

        public bool UseDefaultText
        {
            get { return chkDefault.Checked; }
        }

        private void chkDefault_CheckedChanged(object sender, EventArgs e)
        {
            // The text is only disabled, not cleared, so unticking brings back the earlier entry.
            txtName.Enabled = !chkDefault.Checked;
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.CheckBox chkDefault;
        private System.Windows.Forms.Label lblStructure;
        private System.Windows.Forms.Button btnNameClear;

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
            this.txtName = new System.Windows.Forms.TextBox();
            this.chkDefault = new System.Windows.Forms.CheckBox();
            this.lblStructure = new System.Windows.Forms.Label();
            this.btnNameClear = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.BaseOKButton.Location = new System.Drawing.Point(185, 103);
            this.BaseOKButton.TabIndex = 3;

            this.BaseCancelButton.Location = new System.Drawing.Point(291, 103);
            this.BaseCancelButton.TabIndex = 4;

            this.BaseHelp.Location = new System.Drawing.Point(12, 103);

            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(12, 34);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(379, 20);
            this.txtName.TabIndex = 1;

            this.chkDefault.AutoSize = true;
            this.chkDefault.Location = new System.Drawing.Point(12, 65);
            this.chkDefault.Name = "chkDefault";
            this.chkDefault.Size = new System.Drawing.Size(82, 17);
            this.chkDefault.TabIndex = 2;
            this.chkDefault.Text = "&Use Default";
            this.chkDefault.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            this.chkDefault.UseVisualStyleBackColor = true;
            this.chkDefault.CheckedChanged += new System.EventHandler(this.chkDefault_CheckedChanged);

            this.lblStructure.AutoSize = true;
            this.lblStructure.Location = new System.Drawing.Point(9, 18);
            this.lblStructure.Name = "lblStructure";
            this.lblStructure.Size = new System.Drawing.Size(81, 13);
            this.lblStructure.TabIndex = 0;
            this.lblStructure.Text = "Structure Name";

            this.btnNameClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNameClear.Location = new System.Drawing.Point(316, 61);
            this.btnNameClear.Name = "btnNameClear";
            this.btnNameClear.Size = new System.Drawing.Size(75, 23);
            this.btnNameClear.TabIndex = 5;
            this.btnNameClear.Text = "&Clear";
            this.btnNameClear.UseVisualStyleBackColor = true;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BaseCancelButton;
            this.ClientSize = new System.Drawing.Size(403, 138);
            this.Controls.Add(this.btnNameClear);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.chkDefault);
            this.Controls.Add(this.lblStructure);
            this.Name = "frmRename";
            this.Tag = "GENERAL:23";
            this.Text = "Name Molecule";
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.Controls.SetChildIndex(this.lblStructure, 0);
            this.Controls.SetChildIndex(this.chkDefault, 0);
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.txtName, 0);
            this.Controls.SetChildIndex(this.btnNameClear, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
