/*
 * Lets the user pick one matching key from a list of CF field names and one from a list of Excel
 * column names. The constructor copies the counts and names. Load fills both combo boxes, sets the
 * explanation text and then preselects a likely key pair. OK copies the two selected texts into
 * CFPrimaryKey and ExcelPrimaryKey for the caller to read after the dialog closes. Cancel sets
 * both to empty strings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
    internal class frmChoosePrimaryKeys : BaseDialog
    {
       /// <summary>
       /// This count bounds the loop that fills the CF combo box, and noofXLField does the same for
       /// the Excel box; names past the count are never shown.
       /// </summary>
       public long noofCFField;
       public long noofXLField;
       public string[] CFFieldName;
       public string[] ExcelColName;
       /// <summary>
       /// This is filled only by the OK or Cancel handler, so it stays null until one of them runs.
       /// </summary>
       public string CFPrimaryKey;
       public string ExcelPrimaryKey;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblExplanation;
		private System.Windows.Forms.Label lblCFPrimaryKey;
        private System.Windows.Forms.ComboBox cmbCFPrimaryKey;
		private System.Windows.Forms.Label lblExcelPrimaryKey;
        private System.Windows.Forms.ComboBox cmbExcelPrimaryKey;

        /// <summary>
        /// With this constructor the counts stay zero and the name arrays stay null, so loading
        /// adds no items to either combo box.
        /// </summary>
        public frmChoosePrimaryKeys()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Each name array must hold at least as many entries as its count, or the copy throws. Only
        /// the first count names reach the combo boxes.
        /// </summary>
        public frmChoosePrimaryKeys( long gnCFField, long gnExcelCol, string[] gascffieldname, string[] gasexcelcolname )
		{
			noofCFField = gnCFField;
			noofXLField = gnExcelCol;
			// The copies are sized exactly to the counts, so later loops can index them from 0 to
			// count-1 without bounds checks.
			CFFieldName = new string[noofCFField];
			ExcelColName = new string[noofXLField];
			Array.Copy(gascffieldname, CFFieldName, noofCFField);
			Array.Copy(gasexcelcolname, ExcelColName, noofXLField);

			InitializeComponent();
		}
		/// <summary>
		/// Both combo boxes must be filled before the defaults are chosen, because the default
		/// search scans their Items.
		/// </summary>
		private void frmChoosePrimaryKeys_Load(object sender, System.EventArgs e)
		{
			FillComboBox_CF();
			FillComboBox_XL();
			FillLabel_Explanation();
			SetDefaultItemsForComboBoxes();
		}


		//***************************Methods to fill three components*************************
            //****************************************************************
            //This method will fill the Comboboxes with all fields in the
            //ChemDraw.
            //****************************************************************
        private void FillComboBox_CF()
        {
            for ( long i = 0 ; i < noofCFField ; i++ )
            {
                cmbCFPrimaryKey.Items.Add( CFFieldName[i] );
            }
        }
        //****************************************************************
        //This method will fill the Comboboxes with all field names from the
        //specified Excel file
        //****************************************************************
        private void FillComboBox_XL()
        {
            for( long i = 0 ; i < noofXLField ; i++ )
            {
                cmbExcelPrimaryKey.Items.Add( ExcelColName[i]  );
            }
        }
        //****************************************************************
        //This method will output the explanation of whole operation
        //****************************************************************
        private void FillLabel_Explanation()
        {
            lblExplanation.Text = Resources.Msg_SyncInfoText;
        }
        //****************************************************************
        //This method will set the default items for comboboxes
        //****************************************************************
        private void SetDefaultItemsForComboBoxes()
        {
            // A pair is used only if both lists match in the same pass. For example, a CF list
            // with "MOL_ID" and an Excel list with "MolID" both match here, case-insensitively. If
            // only one side matches, the code falls through to the "reg" search.
            int iIndexCF = Convert.ToInt32(IndexOfMolIDItem(cmbCFPrimaryKey));
            int iIndexXL = Convert.ToInt32(IndexOfMolIDItem(cmbExcelPrimaryKey));
            if (((iIndexCF >= 0) && (iIndexXL >= 0)))
            {
                cmbCFPrimaryKey.SelectedIndex = iIndexCF;
                cmbExcelPrimaryKey.SelectedIndex = iIndexXL;
                return;
            }
            // This second pass matches any name containing "reg", so "ExtRegID" on one side pairs
            // with "Reg_No" on the other.
            iIndexCF = Convert.ToInt32(IndexOfRegItem(cmbCFPrimaryKey));
            iIndexXL = Convert.ToInt32(IndexOfRegItem(cmbExcelPrimaryKey));
            if (((iIndexCF >= 0) && (iIndexXL >= 0)))
            {
                cmbCFPrimaryKey.SelectedIndex = iIndexCF;
                cmbExcelPrimaryKey.SelectedIndex = iIndexXL;
                return;
            }
            // If neither pass matched both lists, the first entry of each list is used. This needs
            // each list to hold at least one item.
            cmbCFPrimaryKey.SelectedIndex = 0;
            cmbExcelPrimaryKey.SelectedIndex = 0;
        }
        //----------------------------------------------------------
        long IndexOfMolIDItem(ComboBox cmb)
        {
            // The whole list is checked for an exact "mol_id" before any "molid" is considered.
            // For example, ["MolID", "Mol_ID"] returns 1, not 0.
            for (int i = 0; i < cmb.Items.Count; i++)
            {
                if (cmb.Items[i].ToString().ToLower() == "mol_id")
                {
                    return i;
                }
            }
            for (int i = 0; i < cmb.Items.Count; i++)
            {
                if (cmb.Items[i].ToString().ToLower() == "molid")
                {
                    return i;
                }
            }
            // A result of -1 means no match; the caller converts the result to int and treats any
            // negative value as not found.
            return -1;
        }
        //----------------------------------------------------------
        //----------------------------------------------------------
        long IndexOfRegItem(ComboBox cmb)
        {
            for (int i = 0; i < cmb.Items.Count; i++)
            {
                // This is a substring test on the lower-cased text, so any position counts, and
                // the first matching item in list order wins.
                if (cmb.Items[i].ToString().ToLower().Contains("reg"))
                {
                    return i;
                }
            }
            return -1;
        }
        //----------------------------------------------------------
        //----------------------------------------------------------
        private void btnOK_Click( object sender, EventArgs e )
        {
			// Both boxes are DropDownList, so Text is the selected item's text rather than free
			// typing.
			CFPrimaryKey = cmbCFPrimaryKey.Text;
			ExcelPrimaryKey = cmbExcelPrimaryKey.Text;
			this.DialogResult = DialogResult.OK;
			this.Close();
        }
        //----------------------------------------------------------
        //----------------------------------------------------------
        private void btnCancel_Click( object sender, EventArgs e )
        {
			CFPrimaryKey = "";
			ExcelPrimaryKey = "";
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmChoosePrimaryKeys));
            this.lblExplanation = new System.Windows.Forms.Label();
            this.lblCFPrimaryKey = new System.Windows.Forms.Label();
            this.cmbCFPrimaryKey = new System.Windows.Forms.ComboBox();
            this.lblExcelPrimaryKey = new System.Windows.Forms.Label();
            this.cmbExcelPrimaryKey = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // BaseOKButton
            // 
            this.BaseOKButton.AccessibleDescription = null;
            this.BaseOKButton.AccessibleName = null;
            resources.ApplyResources(this.BaseOKButton, "BaseOKButton");
            this.BaseOKButton.BackgroundImage = null;
            this.BaseOKButton.Font = null;
            this.BaseOKButton.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // BaseCancelButton
            // 
            this.BaseCancelButton.AccessibleDescription = null;
            this.BaseCancelButton.AccessibleName = null;
            resources.ApplyResources(this.BaseCancelButton, "BaseCancelButton");
            this.BaseCancelButton.BackgroundImage = null;
            this.BaseCancelButton.Font = null;
            this.BaseCancelButton.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // BaseHelp
            // 
            this.BaseHelp.AccessibleDescription = null;
            this.BaseHelp.AccessibleName = null;
            resources.ApplyResources(this.BaseHelp, "BaseHelp");
            this.BaseHelp.BackgroundImage = null;
            this.BaseHelp.Font = null;
            // 
            // lblExplanation
            // 
            this.lblExplanation.AccessibleDescription = null;
            this.lblExplanation.AccessibleName = null;
            resources.ApplyResources(this.lblExplanation, "lblExplanation");
            this.lblExplanation.Font = null;
            this.lblExplanation.Name = "lblExplanation";
            // 
            // lblCFPrimaryKey
            // 
            this.lblCFPrimaryKey.AccessibleDescription = null;
            this.lblCFPrimaryKey.AccessibleName = null;
            resources.ApplyResources(this.lblCFPrimaryKey, "lblCFPrimaryKey");
            this.lblCFPrimaryKey.Font = null;
            this.lblCFPrimaryKey.Name = "lblCFPrimaryKey";
            // 
            // cmbCFPrimaryKey
            // 
            this.cmbCFPrimaryKey.AccessibleDescription = null;
            this.cmbCFPrimaryKey.AccessibleName = null;
            resources.ApplyResources(this.cmbCFPrimaryKey, "cmbCFPrimaryKey");
            this.cmbCFPrimaryKey.BackgroundImage = null;
            this.cmbCFPrimaryKey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCFPrimaryKey.Font = null;
            this.cmbCFPrimaryKey.FormattingEnabled = true;
            this.cmbCFPrimaryKey.Name = "cmbCFPrimaryKey";
            // 
            // lblExcelPrimaryKey
            // 
            this.lblExcelPrimaryKey.AccessibleDescription = null;
            this.lblExcelPrimaryKey.AccessibleName = null;
            resources.ApplyResources(this.lblExcelPrimaryKey, "lblExcelPrimaryKey");
            this.lblExcelPrimaryKey.Font = null;
            this.lblExcelPrimaryKey.Name = "lblExcelPrimaryKey";
            // 
            // cmbExcelPrimaryKey
            // 
            this.cmbExcelPrimaryKey.AccessibleDescription = null;
            this.cmbExcelPrimaryKey.AccessibleName = null;
            resources.ApplyResources(this.cmbExcelPrimaryKey, "cmbExcelPrimaryKey");
            this.cmbExcelPrimaryKey.BackgroundImage = null;
            this.cmbExcelPrimaryKey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbExcelPrimaryKey.Font = null;
            this.cmbExcelPrimaryKey.FormattingEnabled = true;
            this.cmbExcelPrimaryKey.Name = "cmbExcelPrimaryKey";
            // 
            // frmChoosePrimaryKeys
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.BaseCancelButton;
            this.Controls.Add(this.cmbExcelPrimaryKey);
            this.Controls.Add(this.lblExcelPrimaryKey);
            this.Controls.Add(this.cmbCFPrimaryKey);
            this.Controls.Add(this.lblCFPrimaryKey);
            this.Controls.Add(this.lblExplanation);
            this.Font = null;
            this.Icon = null;
            this.Name = "frmChoosePrimaryKeys";
            this.Tag = "GENERAL:17";
            this.Load += new System.EventHandler(this.frmChoosePrimaryKeys_Load);
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.Controls.SetChildIndex(this.lblExplanation, 0);
            this.Controls.SetChildIndex(this.lblCFPrimaryKey, 0);
            this.Controls.SetChildIndex(this.cmbCFPrimaryKey, 0);
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.Controls.SetChildIndex(this.lblExcelPrimaryKey, 0);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.cmbExcelPrimaryKey, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

    }
}
