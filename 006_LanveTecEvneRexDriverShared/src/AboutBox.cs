using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// Provides a standard about box for use by applications.
	/// </summary>
	internal class AboutBox : System.Windows.Forms.Form
	{
		#region Private members
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label lblLicensedTo1;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.Label txtLicensedTo;
		private System.Windows.Forms.Label txtExpires;
		private System.Windows.Forms.Label lblExpires1;
		private System.Windows.Forms.Label txtVersion;
		private System.Windows.Forms.Label txtFeature;
		private System.Windows.Forms.Label lblVersion1;
		private System.Windows.Forms.Label lblFeature1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label txtOrg;
		private Label txtSerialNo;
		 /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructor and dispose
		/// <summary>
		/// Initializes a new instance of the <see cref="AboutBox"/> class.
		/// </summary>
		public AboutBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         System.ComponentModel.ComponentResourceManager resources = 
            new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
         this.button1 = new System.Windows.Forms.Button();
         this.lblLicensedTo1 = new System.Windows.Forms.Label();
         this.lblCopyright = new System.Windows.Forms.Label();
         this.txtLicensedTo = new System.Windows.Forms.Label();
         this.txtExpires = new System.Windows.Forms.Label();
         this.lblExpires1 = new System.Windows.Forms.Label();
         this.txtVersion = new System.Windows.Forms.Label();
         this.txtFeature = new System.Windows.Forms.Label();
         this.lblVersion1 = new System.Windows.Forms.Label();
         this.lblFeature1 = new System.Windows.Forms.Label();
         this.panel1 = new System.Windows.Forms.Panel();
         this.txtOrg = new System.Windows.Forms.Label();
         this.txtSerialNo = new System.Windows.Forms.Label();
         this.panel1.SuspendLayout();
         this.SuspendLayout();
         // 
         // button1
         // 
         this.button1.BackColor = System.Drawing.Color.Transparent;
         resources.ApplyResources(this.button1, "button1");
         this.button1.Name = "button1";
         this.button1.UseVisualStyleBackColor = false;
         this.button1.Click += new System.EventHandler(this.button1_Click);
         // 
         // lblLicensedTo1
         // 
         this.lblLicensedTo1.BackColor = System.Drawing.Color.Transparent;
         resources.ApplyResources(this.lblLicensedTo1, "lblLicensedTo1");
         this.lblLicensedTo1.Name = "lblLicensedTo1";
         // 
         // lblCopyright
         // 
         this.lblCopyright.BackColor = System.Drawing.Color.Transparent;
         resources.ApplyResources(this.lblCopyright, "lblCopyright");
         this.lblCopyright.Name = "lblCopyright";
         // 
         // txtLicensedTo
         // 
         this.txtLicensedTo.BackColor = System.Drawing.Color.Transparent;
         resources.ApplyResources(this.txtLicensedTo, "txtLicensedTo");
         this.txtLicensedTo.Name = "txtLicensedTo";
         // 
         // txtExpires
         // 
         this.txtExpires.BackColor = System.Drawing.Color.Transparent;
         resources.ApplyResources(this.txtExpires, "txtExpires");
         this.txtExpires.Name = "txtExpires";
         // 
         // lblExpires1
         // 
         this.lblExpires1.BackColor = System.Drawing.Color.Transparent;
         resources.ApplyResources(this.lblExpires1, "lblExpires1");
         this.lblExpires1.Name = "lblExpires1";
         // 
         // txtVersion
         // 
         this.txtVersion.BackColor = System.Drawing.Color.Transparent;
         resources.ApplyResources(this.txtVersion, "txtVersion");
         this.txtVersion.Name = "txtVersion";
         // 
         // txtFeature
         // 
         this.txtFeature.BackColor = System.Drawing.Color.Transparent;
         resources.ApplyResources(this.txtFeature, "txtFeature");
         this.txtFeature.Name = "txtFeature";
         // 
         // lblVersion1
         // 
         this.lblVersion1.BackColor = System.Drawing.Color.Transparent;
         resources.ApplyResources(this.lblVersion1, "lblVersion1");
         this.lblVersion1.Name = "lblVersion1";
         // 
         // lblFeature1
         // 
         this.lblFeature1.BackColor = System.Drawing.Color.Transparent;
         resources.ApplyResources(this.lblFeature1, "lblFeature1");
         this.lblFeature1.Name = "lblFeature1";
         // 
         // panel1
         // 
         this.panel1.BackColor = System.Drawing.Color.Transparent;
         this.panel1.Controls.Add(this.lblFeature1);
         this.panel1.Controls.Add(this.lblVersion1);
         this.panel1.Controls.Add(this.txtFeature);
         this.panel1.Controls.Add(this.txtVersion);
         resources.ApplyResources(this.panel1, "panel1");
         this.panel1.Name = "panel1";
         // 
         // txtOrg
         // 
         this.txtOrg.BackColor = System.Drawing.Color.Transparent;
         resources.ApplyResources(this.txtOrg, "txtOrg");
         this.txtOrg.Name = "txtOrg";
         // 
         // txtSerialNo
         // 
         this.txtSerialNo.BackColor = System.Drawing.Color.Transparent;
         resources.ApplyResources(this.txtSerialNo, "txtSerialNo");
         this.txtSerialNo.Name = "txtSerialNo";
         // 
         // AboutBox
         // 
         resources.ApplyResources(this, "$this");
         this.Controls.Add(this.txtSerialNo);
         this.Controls.Add(this.txtOrg);
         this.Controls.Add(this.panel1);
         this.Controls.Add(this.button1);
         this.Controls.Add(this.lblLicensedTo1);
         this.Controls.Add(this.lblExpires1);
         this.Controls.Add(this.txtExpires);
         this.Controls.Add(this.txtLicensedTo);
         this.Controls.Add(this.lblCopyright);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "AboutBox";
         this.ShowInTaskbar = false;
         this.Load += new System.EventHandler(this.AboutBox_Load);
         this.panel1.ResumeLayout(false);
         this.ResumeLayout(false);

		}
		#endregion

		#region Properties
		/// <summary>
		/// Sets the feature that is licensed.
		/// </summary>
		/// <value>The feature.</value>
		public string Feature
		{
			// The value must not be null, since it is trimmed; the caption label shows only when
			// the text is not blank.
			set
			{
				this.txtFeature.Text = value;
				this.lblFeature1.Visible = (value.Trim().Length > 0);
			}
		}
		
		/// <summary>
		/// Level of the license; the value is ignored.
		/// </summary>
		/// <value>The level.</value>
		public string Level
		{
			// The value is discarded; setting it has no effect.
			set
			{					
			}
		}
				
		/// <summary>
		/// Does nothing; the title passed in is not shown anywhere.
		/// </summary>
		public void SetTitle(string title)
		{	
		}

		/// <summary>
		/// Sets the version string.
		/// </summary>
		/// <value>The version.</value>
		public string Version
		{
			set
			{
				// A null version leaves the previous text and caption visibility unchanged.
				if (value != null)
				{
					this.txtVersion.Text = value;
					this.lblVersion1.Visible = (value.Trim().Length > 0);
				}
			}
		}
		/// <summary>
		/// Sets the Licensed To string.
		/// </summary>
		/// <value>The Licensed To.</value>
		public string LicensedTo
		{
			// The value must not be null; a blank value hides the caption label.
			set
			{
				this.txtLicensedTo.Text = value;
				this.lblLicensedTo1.Visible = (value.Trim().Length > 0);
			}
		}

        /// <summary>
        /// Sets the Org string.
        /// </summary>
        /// <value>The org.</value>
        public string Org
        {
            // Unlike the other setters, no caption label is toggled here.
            set
            {
                this.txtOrg.Text = value;
            }
        }
		/// <summary>
		/// Sets the Serial Number
		/// </summary>
		/// <value>The serial number.</value>
		public string SerialNo
		{
			set
			{
				this.txtSerialNo.Text = value;
			}
		}

		/// <summary>
		/// Sets the expiry date string.
		/// </summary>
		/// <value>The expiration date.</value>
		public string Expires
		{
			// The value must not be null; a blank value hides the caption label.
			set
			{
				this.txtExpires.Text = value;
				this.lblExpires1.Visible = (value.Trim().Length > 0);
			}
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// Handles the Load event of the AboutBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void AboutBox_Load(object sender, System.EventArgs e)
		{
			lblCopyright.Text = GlobalConstants.OfficeCopyright;

			this.CenterToParent();
		}

		/// <summary>
		/// Handles the Click event of the button1 control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void button1_Click(object sender, System.EventArgs e)
		{
			// The form has no border or caption bar, so this button is how the dialog closes.
			this.Close();
		}
		#endregion
	}
}
