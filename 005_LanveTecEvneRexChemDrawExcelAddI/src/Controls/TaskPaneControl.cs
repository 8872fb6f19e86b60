/*
 * Provides a COM-creatable user control with a Help link docked at the bottom, for hosting in a
 * task pane. On load it passes its child controls to LocalizationProvider, and a click on the link
 * passes the control to HelpProvider.ShowHelp. The two virtual methods let derived controls supply
 * a help topic or extra localization.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Controls
{
	[System.Runtime.InteropServices.Guid("ED8293BF-1284-4dac-A0B4-817B3588C069")]
	[System.Runtime.InteropServices.ProgId("ChemDrawExcel.TaskPaneControl")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TaskPaneControl : UserControl, 
		HelpProvider.IHelpTarget, LocalizationProvider.ILocalizeTarget
	{
		#region Constructors
		public TaskPaneControl()
		{
			InitializeComponent();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The base control has no conditional topic and returns null; derived controls can
		/// override this.
		/// </summary>
		public virtual string GetConditionalTopicId()
		{
			return null;
		}

		public virtual void LocalizeSpecial(Control ctl)
		{
		}
		#endregion

		#region Event Handlers
		private void helpLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			HelpProvider.ShowHelp(this);
		}

		private void TaskPaneControl_Load(object sender, EventArgs e)
		{
			LocalizationProvider.LocalizeControls(this, Controls);
		}
		#endregion

		#region Control Overrides
		/// <summary>
		/// Disposes the designer container only when called from Dispose, not from a finalizer.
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

		#region Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.LinkLabel helpLinkLabel;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.helpLinkLabel = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // helpLinkLabel
            // 
            this.helpLinkLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.helpLinkLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.helpLinkLabel.Location = new System.Drawing.Point(0, 170);
            this.helpLinkLabel.Name = "helpLinkLabel";
            this.helpLinkLabel.Size = new System.Drawing.Size(218, 19);
            this.helpLinkLabel.TabIndex = 0;
            this.helpLinkLabel.TabStop = true;
            this.helpLinkLabel.Text = "Help";
            this.helpLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.helpLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.helpLinkLabel_LinkClicked);
            // 
            // TaskPaneControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.helpLinkLabel);
            this.Name = "TaskPaneControl";
            this.Size = new System.Drawing.Size(218, 189);
            this.Load += new System.EventHandler(this.TaskPaneControl_Load);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
