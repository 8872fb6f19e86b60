/*
 * Lets the user choose which CF fields should be written to an Excel range. Load lists every field
 * name except the primary key and adds " (New)" to names that are not in the range's first row. OK
 * gathers the selected items, in list order, into UpdateFields and stores their count in
 * UpdateField. The returned strings keep any " (New)" suffix.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;
using System.ComponentModel;
namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
	/// <summary>
	/// Summary description for frmChooseUpdateFields.
	/// </summary>
	internal class frmChooseUpdateFields : BaseDialog
	{
        /// <summary>
        /// This holds the number of entries in UpdateFields after OK. It is set to 0 on Cancel.
        /// </summary>
        public int UpdateField;
        public int fField;
        public string[] UpdateFields;
        public string[] FieldNames;
        public string PrimaryKey;
        /// <summary>
        /// Only the first row of this range is read, as column headers, to decide which fields
        /// already exist.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Range table;
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblExplanation;
        private System.Windows.Forms.ListBox lbxCFFields;

        public frmChooseUpdateFields()
		{
			InitializeComponent();
		}

        /// <summary>
        /// The name array must hold at least gnCFField entries, or the copy throws. Table is read for
        /// its first row of headers.
        /// </summary>
        public frmChooseUpdateFields(int gnCFField, string[] gasCFFieldName, string gsCFPrimaryKey, Range mngrtable)
		{
            fField = gnCFField;
            FieldNames = new string[fField];
            Array.Copy(gasCFFieldName, FieldNames, fField);
            PrimaryKey = gsCFPrimaryKey;
            table = mngrtable;

			InitializeComponent();
		}

        private void frmChooseUpdateFields_Load(object sender, System.EventArgs e)
        {
            FillExplanationLabel();
            FillListBox();
        }
        private void FillExplanationLabel()
        {
            lblExplanation.Text = Resources.Msg_SyncInfoText2;
        }
        private void FillListBox()
        {
            long i;
            string strField = null;
            for (i = 0; (i < fField); i++)
            {
                // The primary key is excluded by an exact, case-sensitive comparison, while the
                // header lookup below ignores case.
                if (FieldNames[i] != PrimaryKey)
                {
                    //if the field does not exist in the worksheet yet, append (New) to it
                    if (NumberOfLinkColumn(FieldNames[i]) > 0)
                    {
                        strField = FieldNames[i];
                    }
                    else
                    {
                        strField = FieldNames[i] + " (New)";
                    }
                    lbxCFFields.Items.Add(strField);
                }
            }
        }
        //* This function returns the index of the link column requested by the caller. */
        private long NumberOfLinkColumn(string sInput)
        {
            long i;
            // The range is resized to one row that is as wide as the table, which keeps the scan
            // inside the header row.
            long cols1 = table.Columns.Count;
            Microsoft.Office.Interop.Excel.Range cell1 = (Microsoft.Office.Interop.Excel.Range)table.Cells[1, 1];
            cell1 = table.get_Resize(1, cols1);
            for (i = 1; (i <= cols1); i++)
            {
                // Convert.ToString turns an empty cell's null Value2 into an empty string, so
                // blank headers never match. For example, a header "Weight" matches the field
                // "weight".
                if (Convert.ToString(((Microsoft.Office.Interop.Excel.Range)cell1.Cells[1, i]).Value2).ToLower() == sInput.ToLower())
                {
                    // The returned position is relative to the table's first column, not to the
                    // sheet.
                    return i;
                }
            }

            return -1;
        }


        private void btnOK_Click(object sender, System.EventArgs e)
        {
            long i;
            long j;
            UpdateField = 0;

            // The first pass counts the selections so the array can be sized exactly. The second
            // pass then fills the array in list order using j as the write position.
            for (i = 0; (i <= (lbxCFFields.Items.Count - 1)); i++)
            {
                if (lbxCFFields.SelectedIndices.Contains(Convert.ToInt32(i)))
                {
                    UpdateField = UpdateField + 1;
                }
            }
            UpdateFields = new string[UpdateField];
            j = 0;
            for (i = 0; (i <= (lbxCFFields.Items.Count - 1)); i++)
            {
                if (lbxCFFields.SelectedItems.Contains(lbxCFFields.Items[Convert.ToInt32(i)]))
                {
                    UpdateFields[j] = lbxCFFields.Items[Convert.ToInt32(i)].ToString();
                    j = j + 1;
                }
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        //----------------------------------------------------------
        //----------------------------------------------------------
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // UpdateFields is not cleared here, so callers should rely on UpdateField or the
            // DialogResult, not on the array.
            UpdateField = 0;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        //----------------------------------------------------------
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
            this.lblExplanation = new System.Windows.Forms.Label();
            this.lbxCFFields = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // BaseOKButton
            // 
            this.BaseOKButton.Location = new System.Drawing.Point(187, 220);
            this.BaseOKButton.TabIndex = 2;
            this.BaseOKButton.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // BaseCancelButton
            // 
            this.BaseCancelButton.Location = new System.Drawing.Point(293, 220);
            this.BaseCancelButton.TabIndex = 3;
            this.BaseCancelButton.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // BaseHelp
            // 
            this.BaseHelp.Location = new System.Drawing.Point(12, 220);
            // 
            // lblExplanation
            // 
            this.lblExplanation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblExplanation.Location = new System.Drawing.Point(12, 9);
            this.lblExplanation.Name = "lblExplanation";
            this.lblExplanation.Size = new System.Drawing.Size(381, 69);
            this.lblExplanation.TabIndex = 0;
            // 
            // lbxCFFields
            // 
            this.lbxCFFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbxCFFields.FormattingEnabled = true;
            this.lbxCFFields.Location = new System.Drawing.Point(12, 81);
            this.lbxCFFields.Name = "lbxCFFields";
            this.lbxCFFields.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.lbxCFFields.Size = new System.Drawing.Size(381, 121);
            this.lbxCFFields.TabIndex = 1;
            // 
            // frmChooseUpdateFields
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BaseCancelButton;
            this.ClientSize = new System.Drawing.Size(405, 255);
            this.Controls.Add(this.lbxCFFields);
            this.Controls.Add(this.lblExplanation);
            this.Name = "frmChooseUpdateFields";
            this.Tag = "GENERAL:17";
            this.Text = "Choose fields to update";
            this.Load += new System.EventHandler(this.frmChooseUpdateFields_Load);
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.Controls.SetChildIndex(this.lblExplanation, 0);
            this.Controls.SetChildIndex(this.lbxCFFields, 0);
            this.ResumeLayout(false);

		}
		#endregion

    }
}
