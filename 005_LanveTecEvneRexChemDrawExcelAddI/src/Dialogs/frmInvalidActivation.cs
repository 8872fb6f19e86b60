/*
 * Modal notice built on BaseDialog that sets its title and message from resources on load, hides
 * the Cancel and Help buttons, and offers a checkbox whose state callers read after closing.
 */
using System;
using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs {
    class frmInvalidActivation : BaseDialog
    {
        private System.ComponentModel.IContainer components;
        private Label lblMsg;
        private CheckBox chkDisable;

        /// <summary>
        /// Reads the checkbox live, so the value is only meaningful once the user has dismissed the
        /// dialog.
        /// </summary>
        public bool DontShowAgain
        {
            get { return chkDisable.Checked; }
        }
        
        public frmInvalidActivation()
        {
            InitializeComponent();
        }

        private void frmInvalidActivation_Load(object sender, System.EventArgs e)
        {
            this.Text = Resources.MsgBoxTitle;
            lblMsg.Text = Resources.Msg_InvalidActivation;
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.lblMsg = new System.Windows.Forms.Label();
            this.chkDisable = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // BaseOKButton
            // 
            this.BaseOKButton.Location = new System.Drawing.Point(362, 78);
            this.BaseOKButton.TabIndex = 2;
            // 
            // BaseCancelButton
            // 
            this.BaseCancelButton.Visible = false;
            // 
            // BaseHelp
            // 
            this.BaseHelp.Visible = false;
            // 
            // lblMsg
            // 
            this.lblMsg.Location = new System.Drawing.Point(12, 9);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(450, 45);
            this.lblMsg.TabIndex = 0;
            // 
            // chkDisable
            // 
            this.chkDisable.AutoSize = true;
            this.chkDisable.Location = new System.Drawing.Point(15, 82);
            this.chkDisable.Name = "chkDisable";
            this.chkDisable.Size = new System.Drawing.Size(156, 17);
            this.chkDisable.TabIndex = 1;
            this.chkDisable.Text = "Dont show this dialog again";
            this.chkDisable.UseVisualStyleBackColor = true;
            // 
            // frmInvalidActivation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(474, 111);
            this.Controls.Add(this.chkDisable);
            this.Controls.Add(this.lblMsg);
            this.Name = "frmInvalidActivation";
            this.Load += new System.EventHandler(this.frmInvalidActivation_Load);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.Controls.SetChildIndex(this.lblMsg, 0);
            this.Controls.SetChildIndex(this.chkDisable, 0);
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
