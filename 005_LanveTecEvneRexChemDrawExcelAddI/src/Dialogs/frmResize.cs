/*
 * A topmost dialog shown while the user resizes structures. OK calls ResizePictureEnd and Cancel
 * calls ResizePictureCancel(true) on the command handler. The two checkboxes start checked, and
 * their values are exposed through DecreaseColumnWidth and DecreaseRowHeight for reading. The form
 * has no control box and its help button is hidden, so the window offers only OK and Cancel.
 */
using System;
using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
    /// <summary>
    /// A dialog used when resizing the structures
    /// </summary>
    internal class frmResize : BaseDialog
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox chkColWidth;
        private System.Windows.Forms.CheckBox chkRowHeight;
        private System.Windows.Forms.Label lblResizeMsg;

        #region Properties 

        /// <summary>
        /// Should the column width be decreased after resizing?
        /// </summary>
        public bool DecreaseColumnWidth
        {
            // Reflects the checkbox live, so it can be read at any time while the dialog is shown,
            // not only after it closes.
            get { return chkColWidth.Checked; }
        }

        /// <summary>
        /// Should the row height be decreased after resizing?
        /// </summary>
        public bool DecreaseRowHeight
        {
            get { return chkRowHeight.Checked; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for the dialog
        /// </summary>
        public frmResize()
        {
            InitializeComponent();
           
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when the user is done resizing the structure
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDone_Click(object sender, EventArgs e)
        {
            // Finishing the resize is left to the command handler, because this dialog keeps no
            // resize state of its own.
            ClassFactory.CommandHandler.ResizePictureEnd();
        }

        /// <summary>
        /// Called when the user cancels the resizing operation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancelling likewise goes through the command handler, passing true.
            ClassFactory.CommandHandler.ResizePictureCancel(true);
        }

        #endregion

        #region Generated Code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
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
            this.chkColWidth = new System.Windows.Forms.CheckBox();
            this.chkRowHeight = new System.Windows.Forms.CheckBox();
            this.lblResizeMsg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // BaseOKButton
            // 
            this.BaseOKButton.Location = new System.Drawing.Point(262, 33);
            this.BaseOKButton.Click += new System.EventHandler(this.btnDone_Click);
            // 
            // BaseCancelButton
            // 
            this.BaseCancelButton.Location = new System.Drawing.Point(262, 62);
            this.BaseCancelButton.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // BaseHelp
            // 
            this.BaseHelp.Visible = false;
            // 
            // chkColWidth
            // 
            this.chkColWidth.AutoSize = true;
            this.chkColWidth.Checked = true;
            this.chkColWidth.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkColWidth.Location = new System.Drawing.Point(23, 37);
            this.chkColWidth.Name = "chkColWidth";
            this.chkColWidth.Size = new System.Drawing.Size(186, 17);
            this.chkColWidth.TabIndex = 2;
            this.chkColWidth.Text = "Decrease column width if required";
            this.chkColWidth.UseVisualStyleBackColor = true;
            // 
            // chkRowHeight
            // 
            this.chkRowHeight.AutoSize = true;
            this.chkRowHeight.Checked = true;
            this.chkRowHeight.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkRowHeight.Location = new System.Drawing.Point(23, 66);
            this.chkRowHeight.Name = "chkRowHeight";
            this.chkRowHeight.Size = new System.Drawing.Size(173, 17);
            this.chkRowHeight.TabIndex = 3;
            this.chkRowHeight.Text = "Decrease row height if required";
            this.chkRowHeight.UseVisualStyleBackColor = true;
            // 
            // lblResizeMsg
            // 
            this.lblResizeMsg.AutoSize = true;
            this.lblResizeMsg.Location = new System.Drawing.Point(12, 9);
            this.lblResizeMsg.Name = "lblResizeMsg";
            this.lblResizeMsg.Size = new System.Drawing.Size(223, 13);
            this.lblResizeMsg.TabIndex = 4;
            this.lblResizeMsg.Text = "Resize structures and click OK when finished.";
            // 
            // frmResize
            // 
            this.AcceptButton = null;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(374, 98);
            this.ControlBox = false;
            this.Controls.Add(this.lblResizeMsg);
            this.Controls.Add(this.chkRowHeight);
            this.Controls.Add(this.chkColWidth);
            this.Name = "frmResize";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Resize Structures";
            this.TopMost = true;
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.chkColWidth, 0);
            this.Controls.SetChildIndex(this.chkRowHeight, 0);
            this.Controls.SetChildIndex(this.lblResizeMsg, 0);
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        #endregion
    }
}
