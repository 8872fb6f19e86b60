namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
    partial class frmOptions
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.BindingSource addInOptionBindingSource;
        private System.Windows.Forms.ComboBox alignPictureComboBox;
        private System.Windows.Forms.CheckBox doubleClickToAddMoleculeCheckBox;
        private System.Windows.Forms.ComboBox importTableComboBox;
        private System.Windows.Forms.NumericUpDown recordImportCountNumericUpDown;
        private System.Windows.Forms.Button btnDefaults;
        private System.Windows.Forms.CheckBox askBeforeAddingMoleculeCheckBox;
        private System.Windows.Forms.Button btnBrowseStyleSheet;
        private System.Windows.Forms.TextBox txtStyleSheet;
        private System.Windows.Forms.ComboBox searchOptionComboBox;
        private System.Windows.Forms.CheckBox chkAutoGeneratePic;
        private System.Windows.Forms.CheckBox askBeforeClearingCells;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.PictureBox picSearch;
        private System.Windows.Forms.CheckBox chkUseFileNameInLoad;
        private System.Windows.Forms.GroupBox grpImport;
        private System.Windows.Forms.GroupBox grpMolecule;
        private System.Windows.Forms.GroupBox grpMisc;
        private System.Windows.Forms.ComboBox MDLConnTabComboBox;
        private System.Windows.Forms.Label MDLConnTabLabel;
        private System.Windows.Forms.ComboBox CopyToMSWordComboBox;
        private System.Windows.Forms.Label lblCopyToMSWord;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.alignPictureComboBox = new System.Windows.Forms.ComboBox();
            this.addInOptionBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.doubleClickToAddMoleculeCheckBox = new System.Windows.Forms.CheckBox();
            this.importTableComboBox = new System.Windows.Forms.ComboBox();
            this.recordImportCountNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.chkUseFileNameInLoad = new System.Windows.Forms.CheckBox();
            this.picSearch = new System.Windows.Forms.PictureBox();
            this.askBeforeClearingCells = new System.Windows.Forms.CheckBox();
            this.btnBrowseStyleSheet = new System.Windows.Forms.Button();
            this.txtStyleSheet = new System.Windows.Forms.TextBox();
            this.chkAutoGeneratePic = new System.Windows.Forms.CheckBox();
            this.searchOptionComboBox = new System.Windows.Forms.ComboBox();
            this.askBeforeAddingMoleculeCheckBox = new System.Windows.Forms.CheckBox();
            this.btnDefaults = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.grpImport = new System.Windows.Forms.GroupBox();
            this.MDLConnTabComboBox = new System.Windows.Forms.ComboBox();
            this.MDLConnTabLabel = new System.Windows.Forms.Label();
            this.grpMolecule = new System.Windows.Forms.GroupBox();
            this.grpMisc = new System.Windows.Forms.GroupBox();
            this.CopyToMSWordComboBox = new System.Windows.Forms.ComboBox();
            this.lblCopyToMSWord = new System.Windows.Forms.Label();
            System.Windows.Forms.Label alignPictureLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label importTableLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label recordImportCountLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblDefaultStyleSheet = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblSearchOption = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.addInOptionBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.recordImportCountNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSearch)).BeginInit();
            this.grpImport.SuspendLayout();
            this.grpMolecule.SuspendLayout();
            this.grpMisc.SuspendLayout();
            this.SuspendLayout();
            // 
            // BaseOKButton
            // 
            this.BaseOKButton.Location = new System.Drawing.Point(525, 322);
            this.BaseOKButton.TabIndex = 6;
            // 
            // BaseCancelButton
            // 
            this.BaseCancelButton.Location = new System.Drawing.Point(631, 322);
            this.BaseCancelButton.TabIndex = 0;
            // 
            // BaseHelp
            // 
            this.BaseHelp.Location = new System.Drawing.Point(12, 322);
            this.BaseHelp.TabIndex = 4;
            // 
            // alignPictureLabel
            // 
            alignPictureLabel.AutoSize = true;
            alignPictureLabel.Location = new System.Drawing.Point(23, 98);
            alignPictureLabel.Name = "alignPictureLabel";
            alignPictureLabel.Size = new System.Drawing.Size(79, 13);
            alignPictureLabel.TabIndex = 3;
            alignPictureLabel.Text = "Align Structure:";
            // 
            // importTableLabel
            // 
            importTableLabel.AutoSize = true;
            importTableLabel.Location = new System.Drawing.Point(15, 26);
            importTableLabel.Name = "importTableLabel";
            importTableLabel.Size = new System.Drawing.Size(69, 13);
            importTableLabel.TabIndex = 0;
            importTableLabel.Text = "Import Table:";
            // 
            // recordImportCountLabel
            // 
            recordImportCountLabel.AutoSize = true;
            recordImportCountLabel.Location = new System.Drawing.Point(15, 83);
            recordImportCountLabel.Name = "recordImportCountLabel";
            recordImportCountLabel.Size = new System.Drawing.Size(182, 13);
            recordImportCountLabel.TabIndex = 3;
            recordImportCountLabel.Text = "Ask If Record Import Count Exceeds:";
            // 
            // lblDefaultStyleSheet
            // 
            lblDefaultStyleSheet.AutoSize = true;
            lblDefaultStyleSheet.Location = new System.Drawing.Point(17, 107);
            lblDefaultStyleSheet.Name = "lblDefaultStyleSheet";
            lblDefaultStyleSheet.Size = new System.Drawing.Size(101, 13);
            lblDefaultStyleSheet.TabIndex = 5;
            lblDefaultStyleSheet.Text = "Default Style Sheet:";
            // 
            // lblSearchOption
            // 
            lblSearchOption.AutoSize = true;
            lblSearchOption.Location = new System.Drawing.Point(17, 79);
            lblSearchOption.Name = "lblSearchOption";
            lblSearchOption.Size = new System.Drawing.Size(82, 13);
            lblSearchOption.TabIndex = 3;
            lblSearchOption.Text = "Search Results:";
            // 
            // alignPictureComboBox
            // 
            this.alignPictureComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.alignPictureComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.addInOptionBindingSource, "AlignPicture", true));
            this.alignPictureComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.alignPictureComboBox.FormattingEnabled = true;
            this.alignPictureComboBox.Location = new System.Drawing.Point(24, 114);
            this.alignPictureComboBox.Name = "alignPictureComboBox";
            this.alignPictureComboBox.Size = new System.Drawing.Size(338, 21);
            this.alignPictureComboBox.TabIndex = 4;
            // 
            // addInOptionBindingSource
            // 
            this.addInOptionBindingSource.DataSource = typeof(AddInOption);
            // 
            // doubleClickToAddMoleculeCheckBox
            // 
            this.doubleClickToAddMoleculeCheckBox.AutoSize = true;
            this.doubleClickToAddMoleculeCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("CheckState", this.addInOptionBindingSource, "DoubleClickToAddMolecule", true));
            this.doubleClickToAddMoleculeCheckBox.Location = new System.Drawing.Point(26, 23);
            this.doubleClickToAddMoleculeCheckBox.Name = "doubleClickToAddMoleculeCheckBox";
            this.doubleClickToAddMoleculeCheckBox.Size = new System.Drawing.Size(170, 17);
            this.doubleClickToAddMoleculeCheckBox.TabIndex = 0;
            this.doubleClickToAddMoleculeCheckBox.Text = "Double Click To Add Molecule";
            // 
            // importTableComboBox
            // 
            this.importTableComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.importTableComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.addInOptionBindingSource, "ImportTable", true));
            this.importTableComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.importTableComboBox.FormattingEnabled = true;
            this.importTableComboBox.Location = new System.Drawing.Point(138, 21);
            this.importTableComboBox.Name = "importTableComboBox";
            this.importTableComboBox.Size = new System.Drawing.Size(200, 21);
            this.importTableComboBox.TabIndex = 1;
            // 
            // recordImportCountNumericUpDown
            // 
            this.recordImportCountNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.addInOptionBindingSource, "RecordImportCount", true));
            this.recordImportCountNumericUpDown.Location = new System.Drawing.Point(242, 81);
            this.recordImportCountNumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.recordImportCountNumericUpDown.Name = "recordImportCountNumericUpDown";
            this.recordImportCountNumericUpDown.Size = new System.Drawing.Size(62, 20);
            this.recordImportCountNumericUpDown.TabIndex = 4;
            // 
            // chkUseFileNameInLoad
            // 
            this.chkUseFileNameInLoad.AutoSize = true;
            this.chkUseFileNameInLoad.DataBindings.Add(new System.Windows.Forms.Binding("CheckState", this.addInOptionBindingSource, "UseFileNameInLoadMolecule", true));
            this.chkUseFileNameInLoad.Location = new System.Drawing.Point(26, 68);
            this.chkUseFileNameInLoad.Name = "chkUseFileNameInLoad";
            this.chkUseFileNameInLoad.Size = new System.Drawing.Size(174, 17);
            this.chkUseFileNameInLoad.TabIndex = 2;
            this.chkUseFileNameInLoad.Text = "Use Filename in Load Molecule";
            // 
            // picSearch
            // 
            this.picSearch.Image = global::LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.Help_r;
            this.picSearch.Location = new System.Drawing.Point(449, 79);
            this.picSearch.Name = "picSearch";
            this.picSearch.Size = new System.Drawing.Size(16, 16);
            this.picSearch.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picSearch.TabIndex = 16;
            this.picSearch.TabStop = false;
            // 
            // askBeforeClearingCells
            // 
            this.askBeforeClearingCells.AutoSize = true;
            this.askBeforeClearingCells.DataBindings.Add(new System.Windows.Forms.Binding("CheckState", this.addInOptionBindingSource, "AskBeforeClearingCells", true));
            this.askBeforeClearingCells.Location = new System.Drawing.Point(20, 23);
            this.askBeforeClearingCells.Name = "askBeforeClearingCells";
            this.askBeforeClearingCells.Size = new System.Drawing.Size(144, 17);
            this.askBeforeClearingCells.TabIndex = 0;
            this.askBeforeClearingCells.Text = "Ask Before Clearing Cells";
            // 
            // btnBrowseStyleSheet
            // 
            this.btnBrowseStyleSheet.Location = new System.Drawing.Point(507, 102);
            this.btnBrowseStyleSheet.Name = "btnBrowseStyleSheet";
            this.btnBrowseStyleSheet.Size = new System.Drawing.Size(65, 22);
            this.btnBrowseStyleSheet.TabIndex = 7;
            this.btnBrowseStyleSheet.Text = "&Browse...";
            this.btnBrowseStyleSheet.UseVisualStyleBackColor = true;
            this.btnBrowseStyleSheet.Click += new System.EventHandler(this.btnBrowseStyleSheet_Click);
            // 
            // txtStyleSheet
            // 
            this.txtStyleSheet.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.addInOptionBindingSource, "DefaultStyleSheet", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.txtStyleSheet.Location = new System.Drawing.Point(169, 103);
            this.txtStyleSheet.Name = "txtStyleSheet";
            this.txtStyleSheet.ReadOnly = true;
            this.txtStyleSheet.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.txtStyleSheet.Size = new System.Drawing.Size(332, 20);
            this.txtStyleSheet.TabIndex = 6;
            // 
            // chkAutoGeneratePic
            // 
            this.chkAutoGeneratePic.AutoSize = true;
            this.chkAutoGeneratePic.Checked = true;
            this.chkAutoGeneratePic.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoGeneratePic.DataBindings.Add(new System.Windows.Forms.Binding("CheckState", this.addInOptionBindingSource, "AutoGeneratePictures", true));
            this.chkAutoGeneratePic.Location = new System.Drawing.Point(15, 53);
            this.chkAutoGeneratePic.Name = "chkAutoGeneratePic";
            this.chkAutoGeneratePic.Size = new System.Drawing.Size(289, 17);
            this.chkAutoGeneratePic.TabIndex = 2;
            this.chkAutoGeneratePic.Text = "Automatically generate structures while importing a table";
            // 
            // searchOptionComboBox
            // 
            this.searchOptionComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.addInOptionBindingSource, "SearchResultDisplay", true));
            this.searchOptionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.searchOptionComboBox.FormattingEnabled = true;
            this.searchOptionComboBox.Location = new System.Drawing.Point(169, 76);
            this.searchOptionComboBox.Name = "searchOptionComboBox";
            this.searchOptionComboBox.Size = new System.Drawing.Size(274, 21);
            this.searchOptionComboBox.TabIndex = 4;
            // 
            // askBeforeAddingMoleculeCheckBox
            // 
            this.askBeforeAddingMoleculeCheckBox.AutoSize = true;
            this.askBeforeAddingMoleculeCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("CheckState", this.addInOptionBindingSource, "AskBeforeAddingMolecule", true));
            this.askBeforeAddingMoleculeCheckBox.Location = new System.Drawing.Point(26, 45);
            this.askBeforeAddingMoleculeCheckBox.Name = "askBeforeAddingMoleculeCheckBox";
            this.askBeforeAddingMoleculeCheckBox.Size = new System.Drawing.Size(160, 17);
            this.askBeforeAddingMoleculeCheckBox.TabIndex = 1;
            this.askBeforeAddingMoleculeCheckBox.Text = "Ask Before Adding Molecule";
            // 
            // btnDefaults
            // 
            this.btnDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDefaults.Location = new System.Drawing.Point(118, 322);
            this.btnDefaults.Name = "btnDefaults";
            this.btnDefaults.Size = new System.Drawing.Size(100, 23);
            this.btnDefaults.TabIndex = 5;
            this.btnDefaults.Text = "Defaults";
            this.btnDefaults.UseVisualStyleBackColor = true;
            this.btnDefaults.Click += new System.EventHandler(this.btnGeneralDefaults_Click);
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 10000;
            this.toolTip.InitialDelay = 500;
            this.toolTip.ReshowDelay = 100;
            this.toolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip.ToolTipTitle = "Preference Option Information";
            this.toolTip.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip_Popup);
            // 
            // grpImport
            // 
            this.grpImport.Controls.Add(this.MDLConnTabComboBox);
            this.grpImport.Controls.Add(this.MDLConnTabLabel);
            this.grpImport.Controls.Add(this.recordImportCountNumericUpDown);
            this.grpImport.Controls.Add(recordImportCountLabel);
            this.grpImport.Controls.Add(this.chkAutoGeneratePic);
            this.grpImport.Controls.Add(this.importTableComboBox);
            this.grpImport.Controls.Add(importTableLabel);
            this.grpImport.Location = new System.Drawing.Point(387, 12);
            this.grpImport.Name = "grpImport";
            this.grpImport.Size = new System.Drawing.Size(344, 147);
            this.grpImport.TabIndex = 1;
            this.grpImport.TabStop = false;
            this.grpImport.Text = "Import/Export";
            // 
            // MDLConnTabComboBox
            // 
            this.MDLConnTabComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.MDLConnTabComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.addInOptionBindingSource, "MDLConnTabVersion", true));
            this.MDLConnTabComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MDLConnTabComboBox.FormattingEnabled = true;
            this.MDLConnTabComboBox.Location = new System.Drawing.Point(139, 107);
            this.MDLConnTabComboBox.Name = "MDLConnTabComboBox";
            this.MDLConnTabComboBox.Size = new System.Drawing.Size(99, 21);
            this.MDLConnTabComboBox.TabIndex = 6;
            // 
            // MDLConnTabLabel
            // 
            this.MDLConnTabLabel.AutoSize = true;
            this.MDLConnTabLabel.Location = new System.Drawing.Point(15, 110);
            this.MDLConnTabLabel.Name = "MDLConnTabLabel";
            this.MDLConnTabLabel.Size = new System.Drawing.Size(102, 13);
            this.MDLConnTabLabel.TabIndex = 5;
            this.MDLConnTabLabel.Text = "SDF Export Version:";
            // 
            // grpMolecule
            // 
            this.grpMolecule.Controls.Add(this.askBeforeAddingMoleculeCheckBox);
            this.grpMolecule.Controls.Add(this.doubleClickToAddMoleculeCheckBox);
            this.grpMolecule.Controls.Add(this.chkUseFileNameInLoad);
            this.grpMolecule.Controls.Add(this.alignPictureComboBox);
            this.grpMolecule.Controls.Add(alignPictureLabel);
            this.grpMolecule.Location = new System.Drawing.Point(13, 12);
            this.grpMolecule.Name = "grpMolecule";
            this.grpMolecule.Size = new System.Drawing.Size(368, 147);
            this.grpMolecule.TabIndex = 0;
            this.grpMolecule.TabStop = false;
            this.grpMolecule.Text = "Molecule && Structures";
            // 
            // grpMisc
            // 
            this.grpMisc.Controls.Add(this.CopyToMSWordComboBox);
            this.grpMisc.Controls.Add(this.lblCopyToMSWord);
            this.grpMisc.Controls.Add(this.btnBrowseStyleSheet);
            this.grpMisc.Controls.Add(lblSearchOption);
            this.grpMisc.Controls.Add(this.searchOptionComboBox);
            this.grpMisc.Controls.Add(lblDefaultStyleSheet);
            this.grpMisc.Controls.Add(this.picSearch);
            this.grpMisc.Controls.Add(this.txtStyleSheet);
            this.grpMisc.Controls.Add(this.askBeforeClearingCells);
            this.grpMisc.Location = new System.Drawing.Point(12, 165);
            this.grpMisc.Name = "grpMisc";
            this.grpMisc.Size = new System.Drawing.Size(719, 151);
            this.grpMisc.TabIndex = 3;
            this.grpMisc.TabStop = false;
            this.grpMisc.Text = "Misc";
            // 
            // CopyToMSWordComboBox
            // 
            this.CopyToMSWordComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CopyToMSWordComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.addInOptionBindingSource, "CopyToMSWordAs", true));
            this.CopyToMSWordComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CopyToMSWordComboBox.FormattingEnabled = true;
            this.CopyToMSWordComboBox.Location = new System.Drawing.Point(207, 49);
            this.CopyToMSWordComboBox.Name = "CopyToMSWordComboBox";
            this.CopyToMSWordComboBox.Size = new System.Drawing.Size(99, 21);
            this.CopyToMSWordComboBox.TabIndex = 2;
            // 
            // lblCopyToMSWord
            // 
            this.lblCopyToMSWord.AutoSize = true;
            this.lblCopyToMSWord.Location = new System.Drawing.Point(17, 52);
            this.lblCopyToMSWord.Name = "lblCopyToMSWord";
            this.lblCopyToMSWord.Size = new System.Drawing.Size(160, 13);
            this.lblCopyToMSWord.TabIndex = 1;
            this.lblCopyToMSWord.Text = "Copy Structures to MS Word As:";
            // 
            // frmOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BaseCancelButton;
            this.ClientSize = new System.Drawing.Size(743, 357);
            this.Controls.Add(this.grpMisc);
            this.Controls.Add(this.grpMolecule);
            this.Controls.Add(this.grpImport);
            this.Controls.Add(this.btnDefaults);
            this.Name = "frmOptions";
            this.Tag = "GENERAL:14";
            this.Text = "General Preferences";
            this.Load += new System.EventHandler(this.frmOptions_Load);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.Controls.SetChildIndex(this.btnDefaults, 0);
            this.Controls.SetChildIndex(this.grpImport, 0);
            this.Controls.SetChildIndex(this.grpMolecule, 0);
            this.Controls.SetChildIndex(this.grpMisc, 0);
            ((System.ComponentModel.ISupportInitialize)(this.addInOptionBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.recordImportCountNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSearch)).EndInit();
            this.grpImport.ResumeLayout(false);
            this.grpImport.PerformLayout();
            this.grpMolecule.ResumeLayout(false);
            this.grpMolecule.PerformLayout();
            this.grpMisc.ResumeLayout(false);
            this.grpMisc.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
