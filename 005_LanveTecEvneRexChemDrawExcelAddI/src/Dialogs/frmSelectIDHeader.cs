/*
 * Lets the user choose which column header of a master reactant sheet serves as the reactant ID,
 * and stores the choice in the ReactantIDColumnHeader user setting. On load the list gets a
 * default item first, then, only for master reactant sheets, the headers from row 4 of the active
 * sheet. Whichever item matches the stored setting is preselected. OK saves the setting, storing
 * an empty string when the default item is chosen.
 */
using System;
using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
    internal class frmSelectIDHeader : BaseDialog
    {
        public frmSelectIDHeader()
        {
            InitializeComponent();
        }

        private void frmSelectIDHeader_Load(object sender, EventArgs e)
        {
            lstHeaders.Items.Add(Properties.Resources.SelectIDDefaultItemText);
            // An empty setting means the default item, which sits at index 0 because it is added
            // first.
            if (Properties.Settings.Default.ReactantIDColumnHeader.Equals(string.Empty))
            {
                lstHeaders.SelectedIndex = 0;
            }
            Microsoft.Office.Interop.Excel.Worksheet activeSheet = ClassFactory.ThisApplication.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet;
            if (activeSheet.GetCdxlProperty().SheetType == EvneRexSheetType.MasterReactant)
            {
                int headerID = 1;
                object headerValue = Properties.Resources.SelectIDDefaultItemText;
                string[] tableHeader = Properties.Resources.TableHeaderText.Split(',');
                while (headerValue != null)
                {
                    // Walks row 4 from column 1 to the right and stops at the first empty cell;
                    // headerValue starts non-null only so the loop is entered.
                    headerValue = (activeSheet.Cells[4, headerID++] as Microsoft.Office.Interop.Excel.Range).Value2;

                    // Headers matching the use-column text or the first entry of the
                    // comma-separated table header text are left out, compared case-insensitively.
                    if (headerValue != null && string.Compare(headerValue.ToString(), Properties.Resources.UseColumnText, true) != 0 && string.Compare(headerValue.ToString(), tableHeader[0], true) != 0)
                    {
                        int selectedIndex = lstHeaders.Items.Add(headerValue);
                        // Case-insensitive match; if the header appears twice, the later one wins
                        // the selection.
                        if (string.Compare(headerValue.ToString(), Properties.Settings.Default.ReactantIDColumnHeader, true) == 0)
                        {
                            lstHeaders.SelectedIndex = selectedIndex;
                        }
                    }
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With nothing selected the setting stays unchanged.
            if (lstHeaders.SelectedItem == null)
            {
                return;
            }

            if (string.Compare(lstHeaders.SelectedItem.ToString(), Properties.Resources.SelectIDDefaultItemText, true) == 0)
            {
                Properties.Settings.Default.ReactantIDColumnHeader = string.Empty;
                Properties.Settings.Default.Save();
            }
            else
            {
                Properties.Settings.Default.ReactantIDColumnHeader = lstHeaders.SelectedItem.ToString();
                Properties.Settings.Default.Save();
            }
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox lstHeaders;
        private System.Windows.Forms.Label lblHeader;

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
            this.lstHeaders = new System.Windows.Forms.ListBox();
            this.lblHeader = new System.Windows.Forms.Label();
            this.SuspendLayout();

            this.BaseOKButton.Location = new System.Drawing.Point(133, 191);
            this.BaseOKButton.TabIndex = 2;
            this.BaseOKButton.Click += new System.EventHandler(this.btnOK_Click);

            this.BaseCancelButton.Location = new System.Drawing.Point(239, 191);
            this.BaseCancelButton.TabIndex = 3;

            this.BaseHelp.Visible = false;

            this.lstHeaders.FormattingEnabled = true;
            this.lstHeaders.Location = new System.Drawing.Point(13, 25);
            this.lstHeaders.Name = "lstHeaders";
            this.lstHeaders.Size = new System.Drawing.Size(324, 160);
            this.lstHeaders.TabIndex = 1;

            this.lblHeader.AutoSize = true;
            this.lblHeader.Location = new System.Drawing.Point(10, 9);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(91, 13);
            this.lblHeader.TabIndex = 0;
            this.lblHeader.Text = "&Select ID column:";

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BaseCancelButton;
            this.ClientSize = new System.Drawing.Size(351, 223);
            this.Controls.Add(this.lstHeaders);
            this.Controls.Add(this.lblHeader);
            this.Name = "frmSelectIDHeader";
            this.Text = "Select ID Header";
            this.Load += new System.EventHandler(this.frmSelectIDHeader_Load);
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.Controls.SetChildIndex(this.lblHeader, 0);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.Controls.SetChildIndex(this.lstHeaders, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
