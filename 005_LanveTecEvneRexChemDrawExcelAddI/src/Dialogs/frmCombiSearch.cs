/*
 * Lets the user choose between searching in ChemFinder or searching directly, and pick the
 * database file or connect string to search. On load it restores the saved mode and a
 * comma-separated history list from application settings into the combo box. Browse fills the
 * combo text from a file dialog or a MolServer connect-string dialog, depending on the mode. OK
 * saves the mode and rewrites the history with the current entry first and duplicates removed.
 * Callers read DatabaseFile and ChemFinderSearch after the dialog closes.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Text;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
    /// <summary>
    /// Custom form for the Reactant Search dialog.
    /// </summary>
    internal class frmCombiSearch : BaseDialog
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox grpReactantSearchOptions;
        private System.Windows.Forms.RadioButton rdoAuto;
        private System.Windows.Forms.RadioButton rdoChemFinder;
        private System.Windows.Forms.ComboBox cboDatabase;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label lblDatabase;

        /// <summary>
        /// Database file
        /// </summary>
        public string DatabaseFile
        {
            // Returns whatever is typed or selected in the combo, which is a file path in
            // ChemFinder mode or may be a connect string in the other mode.
            get { return cboDatabase.Text; }
        }

        /// <summary>
        /// ChemFinder Search or not
        /// </summary>
        public bool ChemFinderSearch
        {
            get { return rdoChemFinder.Checked; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public frmCombiSearch()
        {
            InitializeComponent();
        }

        #region Event Handlers

        /// <summary>
        /// Event handler for the Browse button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // ChemFinder mode picks a file with the standard open dialog, while direct search asks
            // the MolServer dialog for a connect string.
            if (rdoChemFinder.Checked)
            {
                using (OpenFileDialog opnDlg = new OpenFileDialog())
                {
                    //For ChemFinder
                    opnDlg.Title = Resources.CombiSearchDialogTitle;
                    opnDlg.Filter = Resources.CombiSearchFilter;
                    if (DialogResult.OK == opnDlg.ShowDialog())
                    {
                        // Only an OK result changes the text, so cancelling keeps the previous
                        // entry.
                        cboDatabase.Text = opnDlg.FileName;
                    }
                }
            }
            else
            {
                Interop.MolServer.OpenDialog dlg = null;
                try
                {
                    dlg = new Interop.MolServer.OpenDialogClass();
                    string sConnectString = dlg.QueryForConnectString(string.Empty, 0);

                    // An empty string comes back when nothing was chosen, and the current entry is
                    // then left as it was.
                    if (!string.IsNullOrEmpty(sConnectString))
                    {
                        cboDatabase.Text = sConnectString;
                    }
                }
                finally
                {
                    if (dlg != null)
                    {
                        // Released in finally so the COM reference is freed even when
                        // QueryForConnectString throws.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(dlg);
                    }
                }
            }

        }


        /// <summary>
        /// Event handler for the OK button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Empty selection
            if (string.IsNullOrEmpty(cboDatabase.Text))
            {
                // With no entry, OK behaves like Browse, and DialogResult None keeps the form open
                // so the user must press OK again to confirm the chosen value.
                btnBrowse_Click(sender, e);
                this.DialogResult = DialogResult.None;
                return;
            }

            this.DialogResult = DialogResult.OK;

            Properties.Settings.Default.CombiSearchChemFinder = rdoChemFinder.Checked;

            // DatabaseFile
            Properties.Settings.Default.CombiSearchDBList = null;
            // Inserting the current text at index 0 makes it the newest history entry, and Load
            // selects index 0, so it is preselected next time.
            cboDatabase.Items.Insert(0, cboDatabase.Text);
            Hashtable dbTable = new Hashtable(cboDatabase.Items.Count);
            StringBuilder sb = new StringBuilder();
            // Keeps the first occurrence of each non-empty string in order. For items "b", "a",
            // "b" the stored value is "b,a," with a trailing comma, which Load discards as an
            // empty piece.
            foreach (object item in cboDatabase.Items)
            {
                if (!string.IsNullOrEmpty(item.ToString()) && !dbTable.ContainsKey(item.ToString()))
                {
                    sb.Append(item.ToString() + ",");
                    dbTable.Add(item.ToString(), null);
                }
            }
            Properties.Settings.Default.CombiSearchDBList = sb.ToString();
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Load frmCombiSearch
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmCombiSearch_Load(object sender, EventArgs e)
        {
            rdoChemFinder.Checked = Properties.Settings.Default.CombiSearchChemFinder;
            // Both radio buttons are set from the one saved flag, so exactly one is checked
            // whatever the designer default.
            rdoAuto.Checked = !rdoChemFinder.Checked;

            // DatabaseFile
            string[] dbs = Properties.Settings.Default.CombiSearchDBList.Split(',');
            // Empty pieces, from the trailing comma or an empty setting, are skipped.
            for (int i = 0; i < dbs.Length; i++)
            {
                if (!string.IsNullOrEmpty(dbs[i]))
                {
                    cboDatabase.Items.Add(dbs[i]);
                }
            }

            if (cboDatabase.Items.Count != 0)
            {
                cboDatabase.SelectedIndex = 0;
            }
        }

        #endregion

        #region Dispose and InitializeComponent Methods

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
            this.grpReactantSearchOptions = new System.Windows.Forms.GroupBox();
            this.rdoAuto = new System.Windows.Forms.RadioButton();
            this.rdoChemFinder = new System.Windows.Forms.RadioButton();
            this.cboDatabase = new System.Windows.Forms.ComboBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lblDatabase = new System.Windows.Forms.Label();
            this.grpReactantSearchOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // BaseOKButton
            // 
            this.BaseOKButton.Location = new System.Drawing.Point(302, 174);
            this.BaseOKButton.TabIndex = 4;
            this.BaseOKButton.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // BaseCancelButton
            // 
            this.BaseCancelButton.Location = new System.Drawing.Point(408, 174);
            this.BaseCancelButton.TabIndex = 5;
            // 
            // BaseHelp
            // 
            this.BaseHelp.Location = new System.Drawing.Point(12, 174);
            // 
            // grpReactantSearchOptions
            // 
            this.grpReactantSearchOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.grpReactantSearchOptions.Controls.Add(this.rdoAuto);
            this.grpReactantSearchOptions.Controls.Add(this.rdoChemFinder);
            this.grpReactantSearchOptions.Location = new System.Drawing.Point(12, 12);
            this.grpReactantSearchOptions.Name = "grpReactantSearchOptions";
            this.grpReactantSearchOptions.Size = new System.Drawing.Size(496, 71);
            this.grpReactantSearchOptions.TabIndex = 0;
            this.grpReactantSearchOptions.TabStop = false;
            this.grpReactantSearchOptions.Text = "Search Options";
            // 
            // rdoAuto
            // 
            this.rdoAuto.AutoSize = true;
            this.rdoAuto.Location = new System.Drawing.Point(24, 45);
            this.rdoAuto.Name = "rdoAuto";
            this.rdoAuto.Size = new System.Drawing.Size(197, 17);
            this.rdoAuto.TabIndex = 1;
            this.rdoAuto.TabStop = true;
            this.rdoAuto.Text = "Search Directly.  Import is automatic.";
            this.rdoAuto.UseVisualStyleBackColor = true;
            // 
            // rdoChemFinder
            // 
            this.rdoChemFinder.AutoSize = true;
            this.rdoChemFinder.Checked = true;
            this.rdoChemFinder.Location = new System.Drawing.Point(24, 22);
            this.rdoChemFinder.Name = "rdoChemFinder";
            this.rdoChemFinder.Size = new System.Drawing.Size(303, 17);
            this.rdoChemFinder.TabIndex = 0;
            this.rdoChemFinder.TabStop = true;
            this.rdoChemFinder.Text = "Search in ChemFinder.  Use Import Hitlist when finished.";
            this.rdoChemFinder.UseVisualStyleBackColor = true;
            // 
            // cboDatabase
            // 
            this.cboDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cboDatabase.FormattingEnabled = true;
            this.cboDatabase.Location = new System.Drawing.Point(12, 111);
            this.cboDatabase.Name = "cboDatabase";
            this.cboDatabase.Size = new System.Drawing.Size(496, 21);
            this.cboDatabase.TabIndex = 2;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowse.Location = new System.Drawing.Point(433, 138);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 3;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // lblDatabase
            // 
            this.lblDatabase.AutoSize = true;
            this.lblDatabase.Location = new System.Drawing.Point(12, 95);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.Size = new System.Drawing.Size(108, 13);
            this.lblDatabase.TabIndex = 1;
            this.lblDatabase.Text = "Select &Database File:";
            // 
            // frmCombiSearch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BaseCancelButton;
            this.ClientSize = new System.Drawing.Size(520, 209);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.cboDatabase);
            this.Controls.Add(this.grpReactantSearchOptions);
            this.Controls.Add(this.lblDatabase);
            this.Name = "frmCombiSearch";
            this.Tag = "COMBI:25";
            this.Text = "Reactant Search";
            this.Load += new System.EventHandler(this.frmCombiSearch_Load);
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.Controls.SetChildIndex(this.lblDatabase, 0);
            this.Controls.SetChildIndex(this.grpReactantSearchOptions, 0);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.cboDatabase, 0);
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.Controls.SetChildIndex(this.btnBrowse, 0);
            this.grpReactantSearchOptions.ResumeLayout(false);
            this.grpReactantSearchOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        #endregion

    }
}
