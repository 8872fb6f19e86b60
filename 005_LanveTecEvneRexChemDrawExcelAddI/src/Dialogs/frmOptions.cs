/*
 * Lets the user edit an AddInOption through data-bound controls. The constructor only stores the
 * option. On Load, each combo is filled from a type's described fields, and then the option is
 * inserted into the binding source so every bound control shows its values. The Defaults button
 * resets the general values on that same object and re-inserts it so the controls refresh. Browse
 * writes a chosen path into the read-only style sheet box, whose binding copies it to the option.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Properties;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs
{
    internal partial class frmOptions : BaseDialog
    {
        private AddInOption _addInOption;
        private void frmOptions_Load(object sender, EventArgs e)
        {
            populateCombos(typeof(optAlignPictures), alignPictureComboBox);
            populateCombos(typeof(optImportTables), importTableComboBox);
            populateCombos(typeof(optSearchResultDisplay), searchOptionComboBox);
            populateCombos(typeof(optMDLConnTabVersion), MDLConnTabComboBox);
            populateCombos(typeof(optCopyToMSWordAs), CopyToMSWordComboBox);

            // The combos are filled before the option arrives, so their SelectedValue bindings
            // already have EnumerationName values to match against.
            addInOptionBindingSource.Insert(0, _addInOption);
            toolTip.SetToolTip(picSearch, Resources.Ttp_SearchInfo);
        }

        /// <summary>
        /// populate the combobox passed
        /// </summary>
        /// <param name="source">typeof(optEnumClass)</param>
        /// <param name="cboName">combobox to be populated</param>
        private void populateCombos(Type source, ComboBox cboName)
        {
            var table = new DataTable();
            table.Columns.Add(new DataColumn("EnumerationName", typeof(string)));
            table.Columns.Add(new DataColumn("DisplayName", typeof(string)));

            // Special-name fields are skipped. Each other public field with a Description adds a
            // row holding its name and that description text.
            foreach (var memberInfo in source.GetFields())
            {
                if (!memberInfo.IsSpecialName)
                {
                    var descAttribute = memberInfo.GetCustomAttributes(typeof(DescriptionAttribute), true)[0] as DescriptionAttribute;
                    if (descAttribute != null)
                    {
                        table.Rows.Add(memberInfo.Name, descAttribute.Description);
                    }
                }
            }

            // A field named X with description "Y" is listed as "Y", but the bound property
            // receives the string "X".
            cboName.DataSource = table;
            cboName.DisplayMember = "DisplayName";
            cboName.ValueMember = "EnumerationName";

        }

        /// <summary>
        /// Resets to default general option tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGeneralDefaults_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Resources.Msg_ResetToDefault, Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                var addInOption = addInOptionBindingSource[0] as AddInOption;
                if (addInOption != null)
                {
                    addInOption.SetGeneralDefaultValues();
                }

                // Removing and re-inserting the same object makes the bound controls re-read the
                // values that SetGeneralDefaultValues changed.
                addInOptionBindingSource.RemoveAt(0);
                addInOptionBindingSource.Insert(0, addInOption);
            }
        }

        /// <summary>
        /// Browses the stylesheet file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBrowseStyleSheet_Click(object sender, EventArgs e)
        {
            using (var openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Title = Resources.StyleSheetDialogTitle;
                openFileDialog.Filter = Resources.StyleSheetDialogFilter;
                openFileDialog.InitialDirectory = Globals.GetStyleSheetDirectory();

                // Cancelling leaves the current style sheet path unchanged.
                if (DialogResult.Cancel == openFileDialog.ShowDialog())
                {
                    return;
                }

                // The text box is read-only, so this is how a path gets in. Its OnPropertyChanged
                // binding copies the path into DefaultStyleSheet at once.
                txtStyleSheet.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Custom tool tip messages
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void toolTip_Popup(object sender, PopupEventArgs e)
        {
            // The name is compared case-insensitively, so "picSearch" matches.
            if (e.AssociatedControl.Name.Equals("picsearch", StringComparison.CurrentCultureIgnoreCase))
            {
                toolTip.ToolTipTitle = Resources.Msg_SearchTooltipText;
            }
        }

        /// <summary>
        /// The option is kept but not bound until Load runs.
        /// </summary>
        public frmOptions(AddInOption option)
        {
            InitializeComponent();
            _addInOption = option;
        }
    }
}
