/*
 * Shows a borderless about screen drawn over a background image, with the button and label layout
 * taken from the form's resources. When the form loads, it fills in the version label and the
 * notice label.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
	/// <summary>
	/// Summary description for frmAbout.
	/// </summary>
	internal class frmAbout : BaseDialog
	{
        private System.ComponentModel.IContainer components;
        private Label label2;
        private Label label5;
        private Label lblVersion;

        public frmAbout()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        private void frmAbout_Load(object sender, System.EventArgs e)
        {
            // This is set in Load, which runs after InitializeComponent has applied the resource
            // text, so this value replaces whatever the resources put in the label.
            lblVersion.Text = GlobalConstants.FileVersionForDisplay;
            // The notice is a fixed string assigned at load time, so changing the resource entry
            // for label2 has no effect on what is shown.
            label2.Text = "© 2005-2022 GalleVan Informatics, Inc.  All rights reserved.";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
           if( disposing )
           {
              if(components != null)
              {
                 components.Dispose();
              }
           }
           base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAbout));
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // BaseOKButton
            // 
            resources.ApplyResources(this.BaseOKButton, "BaseOKButton");
            // 
            // BaseCancelButton
            // 
            resources.ApplyResources(this.BaseCancelButton, "BaseCancelButton");
            // 
            // BaseHelp
            // 
            resources.ApplyResources(this.BaseHelp, "BaseHelp");
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Name = "label5";
            // 
            // lblVersion
            // 
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblVersion.Name = "lblVersion";
            // 
            // frmAbout
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = Resources.AboutScreen;
            this.ControlBox = false;
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmAbout";
            this.Load += new System.EventHandler(this.frmAbout_Load);
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.Controls.SetChildIndex(this.lblVersion, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
