using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
	/// <summary>
	/// Summary description for frmHiddenCDAX.
	/// </summary>
	public class frmHiddenCDAX : System.Windows.Forms.Form
	{
        /// <summary>
        /// A form that hosts the ChemDraw ActiveX control so callers can use the control without
        /// showing any window.
        /// </summary>
        private LanveTec.EvneRex.Interop.AxChemDrawControl.AxChemDrawCtl cdaxControl;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Get the ChemDraw Control
        /// </summary>
        public LanveTec.EvneRex.Interop.AxChemDrawControl.AxChemDrawCtl CDAXControl
        {
            get
            {
                return cdaxControl;
            }
        }
        /// <summary>
        /// Constructor of Hidden CDAX Form
        /// </summary>
        public frmHiddenCDAX()
		{
            InitializeComponent();
            // Set before display. SetVisibleCore below also keeps it hidden later.
            this.Visible = false;
		}

        /// <summary>
        /// Coercing Visible to false as well.
        /// </summary>
        /// <param name="value">Whether the form is visible</param>
        protected override void SetVisibleCore(bool value)
        {
            // Always passes false, so Show() or Visible = true never makes this window visible.
            base.SetVisibleCore(false);   
        }

        #region Dispose and InitializeComponent Methods

        /// <summary>
        /// Clean up the component
        /// </summary>
        /// <param name="disposing">Whether to clean up or not</param>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmHiddenCDAX));
            this.cdaxControl = new LanveTec.EvneRex.Interop.AxChemDrawControl.AxChemDrawCtl();
            ((System.ComponentModel.ISupportInitialize)(this.cdaxControl)).BeginInit();
            this.SuspendLayout();
            // 
            // cdaxControl
            // 
            this.cdaxControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cdaxControl.Enabled = true;
            this.cdaxControl.Location = new System.Drawing.Point(0, 0);
            this.cdaxControl.Name = "cdaxControl";
            this.cdaxControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("cdaxControl.OcxState")));
            this.cdaxControl.Size = new System.Drawing.Size(925, 45);
            this.cdaxControl.TabIndex = 22;
            // 
            // frmHiddenCDAX
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(925, 45);
            this.ControlBox = false;
            this.Controls.Add(this.cdaxControl);
            this.Name = "frmHiddenCDAX";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.cdaxControl)).EndInit();
            this.ResumeLayout(false);
		}
		#endregion

        #endregion

    }
}
