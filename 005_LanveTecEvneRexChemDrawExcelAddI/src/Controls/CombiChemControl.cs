/*
 * Task pane that lists the experiments recorded for the active workbook and lets the user select
 * an experiment's sheets, delete an experiment, toggle the visibility of its sheets, or start a
 * new experiment through the command handler. UpdateExperimentList rebuilds the list from
 * ClassFactory.WorkbookData, keyed by workbook name. Each handler reads the selected item's
 * ExperimentNo and looks up the same experiment entry. While a handler works it turns off Excel
 * screen updating, and also events or alerts where needed. Each handler logs any exception and
 * turns those settings back on in its finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.Controls
{
    [ComVisible(true), Guid("7F2A87B2-FD2C-4300-8126-8E326E09A212"), ProgId("ChemDrawExcel.CombiChemControl")]
    public partial class CombiChemControl : TaskPaneControl
    {
        public CombiChemControl()
        {
            InitializeComponent();
            // Resource strings replace the menu texts set in the designer.
            deleteMenuItem.Text = Properties.Resources.Ctl_deleteMenuItem;
            toggleMenuItem.Text = Properties.Resources.Ctl_toggleMenuItem;
        }

        public void UpdateExperimentList()
        {
            // If Combi is not installed, or the active workbook has no WorkbookData entry, the
            // method returns early and the list keeps its old contents.
            if (!ClassFactory.CombiInstalled)
                return;
            WorkbookData workbookData = null;
            if (!ClassFactory.WorkbookData.TryGetValue(ClassFactory.ThisApplication.ActiveWorkbook.Name, out workbookData))
                return;
            lstExperiments.Items.Clear();
            // Experiments with no sheets are collected here and removed after the loop, because
            // the dictionary cannot change while it is being enumerated. For example, keys 1, 2
            // and 3 where 2 has no sheets list Experiment 1 and Experiment 3, and key 2 is
            // dropped.
            List<int> invalidExperiments = new List<int>();
            foreach (var kvp in workbookData._Experiments)
            {
                if (kvp.Value._ExperimentSheets.Count > 0)
                    lstExperiments.Items.Add(new { ExperimentNo = kvp.Key, Text = String.Format("Experiment {0}", kvp.Key) });
                else
                    invalidExperiments.Add(kvp.Key);
            }
            invalidExperiments.ForEach(removeIndex => workbookData._Experiments.Remove(removeIndex));
        }

        private void CombiChemControl_Load(object sender, EventArgs e)
        {
            UpdateExperimentList();
        }

        private void lstExperiments_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lstExperiments.SelectedItem == null)
                    return;
                ClassFactory.ThisApplication.ScreenUpdating = false;
                // Events are off so that selecting sheets does not trigger the add-in's own
                // workbook event handling.
                ClassFactory.ThisApplication.EnableEvents = false;
                // Items are anonymous types, so ExperimentNo is read through reflection by the
                // ValueMember name and cast to int.
                int experimentNo = (int)lstExperiments.SelectedItem.GetType().GetProperty(lstExperiments.ValueMember).GetValue(lstExperiments.SelectedItem, null);
                LanveTec.EvneRex.ChemDrawExcelAddIn.WorkbookData workbookData = ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name];
                // Only the first visible sheet calls Select(true), which replaces the current
                // selection. Later sheets use Select(false) to extend it, so the experiment's
                // visible sheets end up selected together and hidden ones are skipped.
                bool flag = true;
                List<Worksheet> sheets = workbookData._Experiments[experimentNo]._ExperimentSheets;
                for (int i = 0; i < sheets.Count; i++)
                {
                    if (sheets[i].Visible == XlSheetVisibility.xlSheetVisible)
                    {
                        sheets[i].Select(flag);
                        flag = false;
                    }
                }
                if (workbookData._Experiments[experimentNo]._ProductSheet.Visible == XlSheetVisibility.xlSheetVisible)
                    workbookData._Experiments[experimentNo]._ProductSheet.Select(false);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("lstExperiments_SelectedIndexChanged", ex, EventLogEntryType.Error);
            }
            finally
            {
                // Runs on every exit, including the early return when nothing is selected.
                ClassFactory.ThisApplication.ScreenUpdating = true;
                ClassFactory.ThisApplication.EnableEvents = true;
            }
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            try
            {
                // Only runs the command; the list is refreshed elsewhere through
                // UpdateExperimentList.
                ClassFactory.CommandHandler.Execute(Commands.CombiNewExperiment);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("CombiChemControl::btnNew_Click", ex, EventLogEntryType.Error);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (lstExperiments.SelectedItem == null)
                    return;
                // Alerts are off so that deleting sheets shows no Excel prompts; the user confirms
                // once through the message box below. Answering No returns through the finally
                // block, which restores the settings.
                ClassFactory.ThisApplication.DisplayAlerts = false;
                ClassFactory.ThisApplication.ScreenUpdating = false;
                int experimentNo = (int)lstExperiments.SelectedItem.GetType().GetProperty(lstExperiments.ValueMember).GetValue(lstExperiments.SelectedItem, null);
                LanveTec.EvneRex.ChemDrawExcelAddIn.WorkbookData workbookData = ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name];
                if (MessageBox.Show(Properties.Resources.Msg_ConfirmDeleteExperiment, Properties.Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
                ClassFactory.ThisApplication.EnableEvents = false;
                // The experiment is deleted before its dictionary entry and list item are removed.
                // If Delete throws, neither is removed and the error is logged.
                workbookData._Experiments[experimentNo].Delete();
                workbookData._Experiments.Remove(experimentNo);
                lstExperiments.Items.Remove(lstExperiments.SelectedItem);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("CombiChemControl::btnDelete_Click", ex, EventLogEntryType.Error);
            }
            finally
            {
                ClassFactory.ThisApplication.DisplayAlerts = true;
                ClassFactory.ThisApplication.EnableEvents = true;
                ClassFactory.ThisApplication.ScreenUpdating = true;
            }
        }
        

        private void btnToggle_Click(object sender, EventArgs e)
        {
            try
            {
                if (lstExperiments.SelectedItem == null)
                    return;
                ClassFactory.ThisApplication.ScreenUpdating = false;
                int experimentNo = (int)lstExperiments.SelectedItem.GetType().GetProperty(lstExperiments.ValueMember).GetValue(lstExperiments.SelectedItem, null);
                LanveTec.EvneRex.ChemDrawExcelAddIn.WorkbookData workbookData = ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name];
                // Each sheet is flipped separately: a hidden sheet becomes visible and any other
                // state becomes hidden. For example, a visible sheet and a hidden sheet become
                // hidden and visible.
                workbookData._Experiments[experimentNo]._ExperimentSheets.ForEach(
                    (Excel.Worksheet worksheet) => { worksheet.Visible = worksheet.Visible == XlSheetVisibility.xlSheetHidden ? XlSheetVisibility.xlSheetVisible : XlSheetVisibility.xlSheetHidden; });
                workbookData._Experiments[experimentNo]._ProductSheet.Visible = workbookData._Experiments[experimentNo]._ProductSheet.Visible == XlSheetVisibility.xlSheetHidden ? XlSheetVisibility.xlSheetVisible : XlSheetVisibility.xlSheetHidden;
            }
            catch (Exception ex)
            {
                Logger.WriteLog("CombiChemControl::btnToggle_Click", ex, EventLogEntryType.Error);
            }
            finally
            {
                ClassFactory.ThisApplication.ScreenUpdating = true;
            }
        }

        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Both menu items are enabled only while a list item is selected.
            deleteMenuItem.Enabled = toggleMenuItem.Enabled = lstExperiments.SelectedIndex >= 0;
        }

    }
}
