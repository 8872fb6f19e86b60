/*
 * Task pane that lists the properties of UDFunctions as worksheet functions, each grouped and
 * given a tooltip from its HelpTextAttribute. Double-clicking a function opens Excel's Function
 * Wizard for it on the first cell of the selection. The handler first writes a call to the chosen
 * function into that cell, then shows the wizard. If the wizard does not return true, it puts back
 * the cell's original formula or value and its number format. The _displayingDlg flag ignores
 * further double-clicks while one is being handled.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LanveTec.EvneRex.Interop.MolServer;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Controls
{
    [ComVisible(true), Guid("2F64963E-12A9-4467-B3E3-2024C51DCFAB"), ProgId("ChemDrawExcel.FunctionControl")]
    public partial class FunctionControl : TaskPaneControl
    {
        /// <summary>
        /// True while a double-click is being handled, so that nested clicks return at once.
        /// </summary>
        private bool _displayingDlg;
        public FunctionControl()
        {
            InitializeComponent();
            _displayingDlg = false;
            columnFunction.Name = "columnFunction";
        }

        private void FunctionControl_Load(object sender, EventArgs e)
        {
            LoadFunctions();
        }

        private void LoadFunctions()
        {
            ListViewItem item = null;
            // A UDFunctions built with an empty string is used only to enumerate its properties;
            // each property becomes one list item with the property's name.
            foreach (PropertyDescriptor f in TypeDescriptor.GetProperties(new UDFunctions(String.Empty)))
            {
                item = new ListViewItem(f.Name);
                if (f.Attributes.Count > 0)
                {
                    foreach (Attribute a in f.Attributes)
                    {
                        if (a is HelpTextAttribute)
                        {
                            // An empty AboutText falls back to NoHelpText; the group is looked up
                            // by name among the groups defined in the designer.
                            item.ToolTipText = String.IsNullOrEmpty(((HelpTextAttribute)a).AboutText) ? Properties.Resources.NoHelpText : ((HelpTextAttribute)a).AboutText;
                            item.Group = lstFunctions.Groups[((HelpTextAttribute)a).Group];
                        }
                    }
                }
                else
                    item.ToolTipText = Properties.Resources.NoHelpText;
                lstFunctions.Items.Add(item);
            }
        }

        private void lstFunctions_DoubleClick(object sender, EventArgs e)
        {
            if (_displayingDlg)
                return;
            _displayingDlg = true;

            object originalFormula = null;
            // True means the finally block leaves the cell alone. It becomes false once the cell's
            // original state is captured, and then holds the wizard's result.
            bool restoreFormula = true;
            Range selectedCell = null;
            bool hasFormula = false;
            string originalNumberFormat = null;
            try
            {
                Range SelectedRange = ClassFactory.ThisApplication.Selection as Range;
                string SelectedFunction = lstFunctions.SelectedItems[0].Text;

                if (SelectedRange != null && !String.IsNullOrEmpty(SelectedFunction) && SelectedRange.Cells.GetCountLarge() > 0)
                {
                    // Only the top-left cell of the selection is used.
                    selectedCell = (Range)SelectedRange.Cells[1, 1];
                    hasFormula = (bool)selectedCell.HasFormula;
                    // A formula is kept when the cell has one, otherwise the raw Value2; the
                    // finally block restores it the same way.
                    originalFormula = hasFormula ? selectedCell.Formula : selectedCell.Value2;
                    originalNumberFormat = selectedCell.NumberFormat as string;
                    restoreFormula = false;

                    // The cell is rewritten only when it does not already start with a call to the
                    // chosen function, so an existing call keeps its arguments for the wizard.
                    if (!hasFormula || !selectedCell.Formula.ToString().StartsWith("=" + SelectedFunction))
                    {
                        // The number format is set to General before the new formula goes in; the
                        // old format is restored if the wizard is cancelled.
                        selectedCell.NumberFormat = "General";
                        selectedCell.Formula = String.Format("={0}.{1}()", "ChemDrawExcelAddIn22.Functions", SelectedFunction);
                    }
                    // A true result means the wizard was confirmed and the cell keeps its new
                    // formula; any other result leaves restoreFormula false, so the finally block
                    // puts the original back.
                    restoreFormula = ClassFactory.ThisApplication.Dialogs[XlBuiltInDialog.xlDialogFunctionWizard].Show();
                    Globals.UpdateCommandUI(ClassFactory.ThisApplication.ActiveSheet as Worksheet, ClassFactory.ThisApplication.Selection as Range);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("frmFloating::lstFunctions_DoubleClick", ex, EventLogEntryType.Error);
            }
            finally
            {
                try
                {
                    // Runs when the original was captured and either the wizard returned something
                    // other than true or an exception occurred after capture.
                    if (!restoreFormula)
                    {
                        selectedCell.NumberFormat = originalNumberFormat;
                        if (hasFormula)
                        {
                            if (selectedCell.Formula != originalFormula)
                                selectedCell.Formula = originalFormula;
                        }
                        else
                            selectedCell.Value2 = originalFormula;
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLog("frmFloating::lstFunctions_DoubleClick", ex, EventLogEntryType.Error);
                }
                // Cleared in finally so that an error never leaves the list ignoring
                // double-clicks.
                _displayingDlg = false;
            }
        }

        public override void LocalizeSpecial(Control ctl)
        {
            // Only the functions list needs special handling: its column header text comes from
            // resources.
            if (ctl is ListView && ctl == lstFunctions)
            {
                columnFunction.Text = Properties.Resources.Ctl_columnFunction;
            }
        }

        

    }
}
