/*
 * Edits an AddInOption object through data binding. The three combo boxes are bound by
 * SelectedValue, and the check boxes by CheckState, to properties of that object. Each combo box
 * is filled from an enum type: the member names are the values and their Description attributes
 * are the displayed text. Load fills the combo boxes first and only then inserts the option object
 * into the binding source, so the bound values can find matching rows. The defaults button resets
 * the object and re-inserts it so the controls show the new values.
 */
using LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
    /// <summary>
    /// Summary description for frmCombiOptions.
    /// </summary>
    internal class frmCombiOptions : BaseDialog
    {
        private System.ComponentModel.IContainer components;
        private ComboBox plateRowLabelComboBox;
        private AddInOption _addInOption;
        private BindingSource addInOptionBindingSource;
        private CheckBox showFullReactionCheckBox;
        private ComboBox plateColumnLabelComboBox;
        private CheckBox addInstructionsToEverySheetCheckBox;
        private ComboBox assignCompoundsFromComboBox;
        private Button btnDefaults;
        private GroupBox grpPlates;
        private CheckBox discardDuplicateProductsCheckBox;

        public frmCombiOptions(AddInOption option)
        {
            InitializeComponent();
            // The option is only stored here. It reaches the controls when Load inserts it into
            // the binding source.
            _addInOption = option;
        }

        private void frmCombiOptions_Load(object sender, EventArgs e)
        {
            populateCombos(typeof(optAssignType), assignCompoundsFromComboBox);
            populateCombos(typeof(optLabelType), plateColumnLabelComboBox);
            populateCombos(typeof(optLabelType), plateRowLabelComboBox);
            // Inserting at index 0 makes this object the binding source's current item, and the
            // bindings push its values into the controls. This must follow populateCombos, or
            // SelectedValue has no rows to match.
            addInOptionBindingSource.Insert(0, _addInOption);
        }

        private void populateCombos(Type source, ComboBox cboName)
        {
            //Fill the comboboxes with specific item taken from the resource file
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("EnumerationName", typeof(string)));
            dataTable.Columns.Add(new DataColumn("DisplayName", typeof(string)));
            // The IsSpecialName test skips the enum's hidden instance field, which holds the
            // underlying value, so only the named members are listed.
            foreach (FieldInfo valueInfo in source.GetFields())
            {
                if (!valueInfo.IsSpecialName)
                {
                    DescriptionAttribute customDescription = valueInfo.GetCustomAttributes(typeof(DescriptionAttribute), true)[0] as DescriptionAttribute;
                    if (customDescription != null)
                    {
                        // The member name goes in the value column and its Description goes in the
                        // display column. The selection therefore maps back to the enum member by
                        // name.
                        dataTable.Rows.Add(new object[] { valueInfo.Name, customDescription.Description });
                    }
                }
            }
            cboName.DataSource = dataTable;
            cboName.DisplayMember = "DisplayName";
            cboName.ValueMember = "EnumerationName";
        }

        private void btnCombiDefaults_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to reset the values to default?", Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The current item is read back from the binding source; it is the object that
                // Load inserted.
                AddInOption addInOption = addInOptionBindingSource[0] as AddInOption;

                if (addInOption != null)
                    addInOption.SetCombiDefaultValues();

                // SetCombiDefaultValues changes the object in place. Removing it and inserting it
                // again forces the bound controls to read the reset values.
                addInOptionBindingSource.RemoveAt(0);
                addInOptionBindingSource.Insert(0, addInOption);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCombiOptions));
            this.plateRowLabelComboBox = new System.Windows.Forms.ComboBox();
            this.addInOptionBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.showFullReactionCheckBox = new System.Windows.Forms.CheckBox();
            this.plateColumnLabelComboBox = new System.Windows.Forms.ComboBox();
            this.addInstructionsToEverySheetCheckBox = new System.Windows.Forms.CheckBox();
            this.assignCompoundsFromComboBox = new System.Windows.Forms.ComboBox();
            this.btnDefaults = new System.Windows.Forms.Button();
            this.grpPlates = new System.Windows.Forms.GroupBox();
            this.discardDuplicateProductsCheckBox = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Label plateRowLabelLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label plateColumnLabelLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label assignCompoundsFromLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.addInOptionBindingSource)).BeginInit();
            this.grpPlates.SuspendLayout();
            this.SuspendLayout();
            // 
            // BaseOKButton
            // 
            resources.ApplyResources(this.BaseOKButton, "BaseOKButton");
            // 
            // BaseCancelButton
            // 
            resources.ApplyResources(this.BaseCancelButton, "BaseCancelButton");
            // 
            // BaseHelp
            // 
            resources.ApplyResources(this.BaseHelp, "BaseHelp");
            // 
            // plateRowLabelLabel
            // 
            resources.ApplyResources(plateRowLabelLabel, "plateRowLabelLabel");
            plateRowLabelLabel.Name = "plateRowLabelLabel";
            // 
            // plateColumnLabelLabel
            // 
            resources.ApplyResources(plateColumnLabelLabel, "plateColumnLabelLabel");
            plateColumnLabelLabel.Name = "plateColumnLabelLabel";
            // 
            // assignCompoundsFromLabel
            // 
            resources.ApplyResources(assignCompoundsFromLabel, "assignCompoundsFromLabel");
            assignCompoundsFromLabel.Name = "assignCompoundsFromLabel";
            // 
            // plateRowLabelComboBox
            // 
            this.plateRowLabelComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.addInOptionBindingSource, "PlateRowLabel", true));
            this.plateRowLabelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.plateRowLabelComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.plateRowLabelComboBox, "plateRowLabelComboBox");
            this.plateRowLabelComboBox.Name = "plateRowLabelComboBox";
            // 
            // addInOptionBindingSource
            // 
            this.addInOptionBindingSource.DataSource = typeof(LanveTec.EvneRex.ChemDrawExcelAddIn.AddInOption);
            // 
            // showFullReactionCheckBox
            // 
            resources.ApplyResources(this.showFullReactionCheckBox, "showFullReactionCheckBox");
            this.showFullReactionCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("CheckState", this.addInOptionBindingSource, "ShowFullReaction", true));
            this.showFullReactionCheckBox.Name = "showFullReactionCheckBox";
            // 
            // plateColumnLabelComboBox
            // 
            this.plateColumnLabelComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.addInOptionBindingSource, "PlateColumnLabel", true));
            this.plateColumnLabelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.plateColumnLabelComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.plateColumnLabelComboBox, "plateColumnLabelComboBox");
            this.plateColumnLabelComboBox.Name = "plateColumnLabelComboBox";
            // 
            // addInstructionsToEverySheetCheckBox
            // 
            resources.ApplyResources(this.addInstructionsToEverySheetCheckBox, "addInstructionsToEverySheetCheckBox");
            this.addInstructionsToEverySheetCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("CheckState", this.addInOptionBindingSource, "AddInstructionsToEverySheet", true));
            this.addInstructionsToEverySheetCheckBox.Name = "addInstructionsToEverySheetCheckBox";
            // 
            // assignCompoundsFromComboBox
            // 
            this.assignCompoundsFromComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.addInOptionBindingSource, "AssignCompoundsFrom", true));
            this.assignCompoundsFromComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.assignCompoundsFromComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.assignCompoundsFromComboBox, "assignCompoundsFromComboBox");
            this.assignCompoundsFromComboBox.Name = "assignCompoundsFromComboBox";
            // 
            // btnDefaults
            // 
            resources.ApplyResources(this.btnDefaults, "btnDefaults");
            this.btnDefaults.Name = "btnDefaults";
            this.btnDefaults.UseVisualStyleBackColor = true;
            this.btnDefaults.Click += new System.EventHandler(this.btnCombiDefaults_Click);
            // 
            // grpPlates
            // 
            this.grpPlates.Controls.Add(this.plateColumnLabelComboBox);
            this.grpPlates.Controls.Add(this.plateRowLabelComboBox);
            this.grpPlates.Controls.Add(assignCompoundsFromLabel);
            this.grpPlates.Controls.Add(this.assignCompoundsFromComboBox);
            this.grpPlates.Controls.Add(plateColumnLabelLabel);
            this.grpPlates.Controls.Add(plateRowLabelLabel);
            resources.ApplyResources(this.grpPlates, "grpPlates");
            this.grpPlates.Name = "grpPlates";
            this.grpPlates.TabStop = false;
            // 
            // discardDuplicateProductsCheckBox
            // 
            resources.ApplyResources(this.discardDuplicateProductsCheckBox, "discardDuplicateProductsCheckBox");
            this.discardDuplicateProductsCheckBox.Checked = true;
            this.discardDuplicateProductsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.discardDuplicateProductsCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("CheckState", this.addInOptionBindingSource, "DiscardDuplicateProducts", true));
            this.discardDuplicateProductsCheckBox.Name = "discardDuplicateProductsCheckBox";
            // 
            // frmCombiOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BaseCancelButton;
            this.Controls.Add(this.discardDuplicateProductsCheckBox);
            this.Controls.Add(this.grpPlates);
            this.Controls.Add(this.showFullReactionCheckBox);
            this.Controls.Add(this.btnDefaults);
            this.Controls.Add(this.addInstructionsToEverySheetCheckBox);
            this.Name = "frmCombiOptions";
            this.Tag = "COMBI:13";
            this.Load += new System.EventHandler(this.frmCombiOptions_Load);
            this.Controls.SetChildIndex(this.BaseHelp, 0);
            this.Controls.SetChildIndex(this.addInstructionsToEverySheetCheckBox, 0);
            this.Controls.SetChildIndex(this.btnDefaults, 0);
            this.Controls.SetChildIndex(this.BaseOKButton, 0);
            this.Controls.SetChildIndex(this.BaseCancelButton, 0);
            this.Controls.SetChildIndex(this.showFullReactionCheckBox, 0);
            this.Controls.SetChildIndex(this.grpPlates, 0);
            this.Controls.SetChildIndex(this.discardDuplicateProductsCheckBox, 0);
            ((System.ComponentModel.ISupportInitialize)(this.addInOptionBindingSource)).EndInit();
            this.grpPlates.ResumeLayout(false);
            this.grpPlates.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
