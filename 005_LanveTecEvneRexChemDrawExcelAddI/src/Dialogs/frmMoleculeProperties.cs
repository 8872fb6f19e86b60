/*
 * Shows an object's properties in a categorized PropertyGrid and can copy them to the clipboard as
 * plain text. Callers pass the object through SelectedObject and a status text through Message. A
 * null object hides the grid and disables Copy All, which exposes the message label behind it.
 * Copy All reads the object's property descriptors, groups the browsable ones by category
 * attribute and writes them as indented text. Closing the form clears Globals.PropertyDialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
    class frmMoleculeProperties : BaseDialog
    {
        #region Fields

        private System.ComponentModel.IContainer components;
        private PropertyGrid pgProperties;
        private Label lblLoadingPropMsg;
        private Button btnCopyAllProps;

        #endregion

        #region Properties

        public object SelectedObject
        {
            set 
            {
                // The chained assignment sets the grid's visibility first and gives the button's
                // Enabled the same value, so both follow whether an object is present.
                btnCopyAllProps.Enabled = pgProperties.Visible = value != null;
                pgProperties.SelectedObject = value;
            }
        }

        public string Message
        {
            set
            {
                lblLoadingPropMsg.Text = value;
            }
        }

        #endregion

        #region Constructor

        public frmMoleculeProperties()
        {
            InitializeComponent();
        }

        #endregion

        #region Events

        private void frmMoleculeProperties_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clears the shared reference when this window closes, so it no longer points at a
            // closed form.
            Globals.PropertyDialog = null;
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // The grid's object is cast with as, so an object that is not UDFunctions reaches
                // CopyToClipboard as null; any exception is logged and the finally block restores
                // the cursor.
                if (this.pgProperties.SelectedObject != null)
                    CopyToClipboard(this.pgProperties.SelectedObject as UDFunctions);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("frmMoleculeProperties::btnCopy_Click", ex, EventLogEntryType.Error);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void BaseCancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// This empty override replaces the base dialog's close handling; the FormClosed handler
        /// wired in InitializeComponent still runs.
        /// </summary>
        protected override void BaseDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            //nothing to do
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the text in two passes. Properties with no attributes are appended at once as
        /// "Name - value" lines. The rest are gathered per category and then written category by
        /// category in sorted key order.
        /// </summary>
        private void CopyToClipboard(UDFunctions udfObject)
        { 
            System.Text.StringBuilder msg = new System.Text.StringBuilder();
            SortedDictionary<string, Dictionary<string, string>> categorizedProps = new SortedDictionary<string, Dictionary<string, string>>();

            foreach (System.ComponentModel.PropertyDescriptor prop in System.ComponentModel.TypeDescriptor.GetProperties(udfObject))
            {
                bool propBrowsable = true;
                string category = null;
                string propertyName = null;

                if (prop.Attributes.Count > 0)
                {
                    foreach (Attribute attribute in prop.Attributes)
                    {
                        if (attribute is System.ComponentModel.BrowsableAttribute)
                            propBrowsable = ((System.ComponentModel.BrowsableAttribute)attribute).Browsable;
                        else if (attribute is System.ComponentModel.DisplayNameAttribute)
                            propertyName = ((System.ComponentModel.DisplayNameAttribute)attribute).DisplayName;
                        else if (attribute is System.ComponentModel.CategoryAttribute)
                            category = ((System.ComponentModel.CategoryAttribute)attribute).Category;
                    }

                    // Non-browsable properties are dropped, and a repeated display name within one
                    // category keeps the last value read.
                    if (propBrowsable)
                    { 
                        if(!categorizedProps.ContainsKey(category))
                            categorizedProps[category] = new Dictionary<string, string>();

                        categorizedProps[category][propertyName] = prop.GetValue(udfObject).ToString();
                    }
                }
                else
                    msg.AppendLine(string.Format("{0} - {1}", prop.Name, prop.GetValue(udfObject)));

                
            }

            // For example, category General holding Formula with value C6H6 yields the line
            // General, then a tab and Formula = C6H6, then a blank separator line.
            foreach (KeyValuePair<string, Dictionary<string, string>> category in categorizedProps)
            {
                msg.AppendLine(category.Key);

                foreach (KeyValuePair<string, string> p in category.Value)
                    msg.AppendLine(string.Format("\t{0} = {1}", p.Key, p.Value));

                msg.AppendLine(string.Empty);
            }

            Clipboard.SetText(msg.ToString());
        }
        #endregion

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.pgProperties = new System.Windows.Forms.PropertyGrid();
            this.lblLoadingPropMsg = new System.Windows.Forms.Label();
            this.btnCopyAllProps = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // BaseOKButton
            // 
            this.BaseOKButton.Location = new System.Drawing.Point(333, 333);
            this.BaseOKButton.Text = "&OK";
            this.BaseOKButton.Visible = false;
            // 
            // BaseCancelButton
            // 
            this.BaseCancelButton.Location = new System.Drawing.Point(308, 290);
            this.BaseCancelButton.TabIndex = 2;
            this.BaseCancelButton.Click += new System.EventHandler(this.BaseCancelButton_Click);
            // 
            // BaseHelp
            // 
            this.BaseHelp.Location = new System.Drawing.Point(8, 290);
            // 
            // pgProperties
            // 
            this.pgProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pgProperties.HelpVisible = false;
            this.pgProperties.Location = new System.Drawing.Point(8, 8);
            this.pgProperties.Name = "pgProperties";
            this.pgProperties.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.pgProperties.Size = new System.Drawing.Size(400, 276);
            this.pgProperties.TabIndex = 0;
            this.pgProperties.ToolbarVisible = false;
            // 
            // lblLoadingPropMsg
            // 
            this.lblLoadingPropMsg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLoadingPropMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLoadingPropMsg.Location = new System.Drawing.Point(5, 8);
            this.lblLoadingPropMsg.Name = "lblLoadingPropMsg";
            this.lblLoadingPropMsg.Size = new System.Drawing.Size(403, 274);
            this.lblLoadingPropMsg.TabIndex = 6;
            this.lblLoadingPropMsg.Text = "No Properties to display";
            this.lblLoadingPropMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnCopyAllProps
            // 
            this.btnCopyAllProps.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyAllProps.Location = new System.Drawing.Point(114, 290);
            this.btnCopyAllProps.Name = "btnCopyAllProps";
            this.btnCopyAllProps.Size = new System.Drawing.Size(100, 23);
            this.btnCopyAllProps.TabIndex = 1;
            this.btnCopyAllProps.Text = "&Copy All";
            this.btnCopyAllProps.UseVisualStyleBackColor = true;
            this.btnCopyAllProps.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // frmMoleculeProperties
            // 
            this.AcceptButton = null;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BaseCancelButton;
            this.ClientSize = new System.Drawing.Size(416, 321);
            this.Controls.Add(this.pgProperties);
            this.Controls.Add(this.lblLoadingPropMsg);
            this.Controls.Add(this.btnCopyAllProps);
            this.Name = "frmMoleculeProperties";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Tag = "GENERAL:12";
            this.Text = "Properties";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMoleculeProperties_FormClosed);
            this.Controls.SetChildIndex(this.btnCopyAllProps, 0);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.lblLoadingPropMsg, 0);
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.Controls.SetChildIndex(this.pgProperties, 0);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
