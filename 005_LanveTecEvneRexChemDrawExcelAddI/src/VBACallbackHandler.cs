/*
 * Receives numbered commands from Excel-side macro callbacks and sends each one, by the range its
 * id falls in, to handlers for workbook and sheet events, internal cell and picture commands,
 * external SDK calls, or a few miscellaneous actions. Execute is the single entry point. It picks
 * the handler, turns exceptions into "ERROR:" strings, and afterwards clears the external-call
 * fields and UseThisSelection on the shared command handler. The event handlers keep some state
 * between calls: the last deactivated workbook feeds the sheet-copy check on sheet activation, an
 * open flag makes the next workbook activation run the upgrade and link repair once, and a click
 * timestamp turns two quick picture clicks into a double click. Most handlers wrap their work in
 * SetCultureInfo and ResetCultureInfo, with the reset in finally so that early returns and
 * failures still restore the culture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Properties;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;
using LanveTec.EvneRex.ChemDrawExcelAddIn.UndoRedoClasses;
using LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    internal class VBACallbackHandler
    {
        /// <summary>
        /// Workbook most recently deactivated. CheckCtrlDrag looks up the source of a dragged sheet
        /// copy in it, because by the time the copy's sheet is activated the new workbook is the
        /// active one.
        /// </summary>
        Excel.Workbook _lastWorkbook;
        /// <summary>
        /// Set by the open event (2009) and cleared by the next workbook activation. As a result,
        /// the upgrade scan, combi data fill and link repair run once per opened workbook, not on
        /// every workbook switch.
        /// </summary>
        bool _workbookWasOpened;
        /// <summary>
        /// Time of the last single click on a picture (command 1003). It starts at
        /// DateTime.MinValue, so the first click can never count as a double click.
        /// </summary>
        DateTime _lastClick;

        /// <summary>
        /// While true, the next sheet change is treated as the result of a paste special. That
        /// change clears the flag at once, rewrites the pasted cells that have comments, and shows
        /// their pictures.
        /// </summary>
        public bool IsPasteSpecialExecuted { get; set; }
        /// <summary>
        /// Names of shapes to delete from the active sheet on the next sheet change, after any
        /// paste handling. The list is emptied once they have been processed.
        /// </summary>
        List<string> _danglingObjectNames;

        #region Events Processed

        /// <summary>
        /// Handles event ids 2001 to 2009. For the ids that resolve a workbook, objArgs[0] is the
        /// workbook key, objArgs[1] an optional sheet key, objArgs[2] a cell address and, for 2007,
        /// objArgs[3] the SaveAsUI flag. The result is an object array whose first element is true;
        /// for 2002, 2006 and 2007 the second element is the cancel flag. Ids without a case return
        /// 0.
        /// </summary>
        object ProcessAppEvents(int commandId, object args)
        {
            bool cancel = false;
            object retVal = 0;
            Excel.Workbook workbook = null;
            Excel.Worksheet sheet = null;
            Excel.Range changedCells = null;

            object[] objArgs = args as object[];

            // 2009 lies outside this range, so the open event never resolves a workbook and passes
            // null. 2006 (close) carries a plain name used as the WorkbookData key, not a workbook
            // to look up.
            if (commandId >= 2001 && commandId < 2009 && commandId != 2006)
            {
                workbook = (Excel.Workbook)ClassFactory.ThisApplication.Workbooks[objArgs[0]];
                // A workbook in in-place editing stops every one of these events before any
                // handler runs, and the caller gets a string instead of the usual array.
                if (workbook.IsInplace)
                {
                    return "ERROR: Inplace Editing";
                }
                // The sheet is looked up through the application's Worksheets collection. With no
                // sheet key, sheet stays null; the workbook-level events 2005, 2007 and 2008 never
                // use it, while 2001 to 2004 do.
                if (objArgs[1] != null)
                    sheet = ClassFactory.ThisApplication.Worksheets[objArgs[1]] as Excel.Worksheet;
            }

            switch (commandId)
            {
                case 2001:
                    ThisApplication_SheetActivate(sheet);
                    retVal = new object[] { true };
                    break;
                case 2002:
                    // objArgs[2] is the address of the double-clicked cell. The cancel flag set by
                    // the handler goes back as the second array element.
                    changedCells = sheet.get_Range(objArgs[2], Type.Missing);
                    ThisApplication_SheetBeforeDoubleClick(sheet, changedCells, ref cancel);
                    retVal = new object[] { true, cancel };
                    break;
                case 2003:
                    changedCells = sheet.get_Range(objArgs[2], Type.Missing);
                    ThisApplication_SheetChange(sheet, changedCells);
                    retVal = new object[] { true };
                    break;
                case 2004:
                    changedCells = sheet.get_Range(objArgs[2], Type.Missing);
                    ThisApplication_SheetSelectionChange(sheet, changedCells);
                    retVal = new object[] { true };
                    break;
                case 2005:
                    ThisApplication_WorkbookActivate(workbook);
                    retVal = new object[] { true };
                    break;
                case 2006:
                    // Close event: drops the cached entry for that workbook name if there is one.
                    // cancel is never changed here, so the second element is always false.
                    if (ClassFactory.WorkbookData.ContainsKey((string)(args as object[])[0]))
                    {
                        ClassFactory.WorkbookData.Remove((string)(args as object[])[0]);
                    }

                    retVal = new object[] { true, cancel };
                    break;
                case 2007:
                    // A missing or null fourth argument is treated as a plain save without the
                    // Save As dialog.
                    bool saveAsUI = (objArgs != null && objArgs[3] != null) ?
                        (bool)objArgs[3] : false;
                    ThisApplication_WorkbookBeforeSave(workbook, saveAsUI, ref cancel);
                    retVal = new object[] { true, cancel };
                    break;
                case 2008:
                    ThisApplication_WorkbookDeactivate(workbook);
                    retVal = new object[] { true };
                    break;
                case 2009:
                    // Only raises _workbookWasOpened; the actual work waits for the activation
                    // that follows.
                    ThisApplication_WorkbookOpen(null);
                    retVal = new object[] { true };
                    break;
                default:
                    break;
            }

            return retVal;
        }

        void ThisApplication_WorkbookDeactivate(Excel.Workbook Wb)
        {
            try
            {
                // Remembered so that a sheet dragged into a new workbook can be traced back to its
                // source sheet in CheckCtrlDrag.
                _lastWorkbook = Wb;
                Globals.UpdateCommandUI();
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ExcelAddIn::ThisApplication_WorkbookDeactivate", ex, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        void ThisApplication_WorkbookBeforeSave(Excel.Workbook Wb, bool SaveAsUI, ref bool Cancel)
        {
            // Records the name of the workbook being saved in Globals. Cancel is never set, so
            // event 2007 always reports false.
            Globals.RefreshWorkbookName = Wb.Name;
        }

        void ThisApplication_WorkbookOpen(Excel.Workbook Wb)
        {
            _workbookWasOpened = true;
        }

        void ThisApplication_SheetActivate(Excel.Worksheet wks)
        {
            // Stays false if CheckCtrlDrag or SetKeyHandlers throws, so the finally then records
            // the sheet as not cdxl.
            var isLastSheetCdxl = false;

            try
            {
                Globals.SetCultureInfo();
                // Runs before SetKeyHandlers and UpdateCommandUI, so a copied sheet already
                // carries its cdxl property when they read it.
                CheckCtrlDrag(wks);
                isLastSheetCdxl = Globals.SetKeyHandlers(wks);
                Globals.UpdateCommandUI(wks, ClassFactory.ThisApplication.Selection as Excel.Range);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ExcelAddIn::ThisApplication_SheetActivate", ex, System.Diagnostics.EventLogEntryType.Error);
            }
            finally
            {
                Globals.LastWorksheetWasCdxl = isLastSheetCdxl;
                Globals.ResetCultureInfo();
            }
        }

        void ThisApplication_WorkbookActivate(Excel.Workbook Wb)
        {
            try
            {
                // The in-place return below still passes through finally, so the culture is reset
                // on that path too.
                Globals.SetCultureInfo();

                //ignore if a chemofiice in-place editing is in progress
                if (Wb.IsInplace)
                    return;

                //check for upgrade only once per load
                if (_workbookWasOpened)
                {
                    _workbookWasOpened = false;
                    bool needsUpgrade = false;
                    // A sheet marked for auto-conversion, either by its cdxl property or by a
                    // "cdxlautoconvert" value equal to "True" ignoring case, is converted at once
                    // with the command UI suppressed. Other sheets only flag the workbook, and
                    // only when their stored version is below the current CdxlVersion and they are
                    // not NonCS sheets.
                    foreach (Excel.Worksheet wks in Wb.Worksheets)
                    {
                        var sheetProperty = wks.GetCdxlProperty();
                        string propertyValue;
                        if (sheetProperty.AutoConvert || (wks.GetProperty("cdxlautoconvert", out propertyValue)!=-1
                            && propertyValue.Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase)) )
                        {
                            ClassFactory.CommandHandler.NoCommandUI = true;
                            ClassFactory.CommandHandler.ConvertUpgradeInternal(true, wks);
                            ClassFactory.CommandHandler.NoCommandUI = false;
                        }
                        else if (sheetProperty.Version != null && sheetProperty.Version < Globals.CdxlVersion &&
                                 sheetProperty.SheetType != EvneRexSheetType.NonCS)
                        {
                            needsUpgrade = true;
                        }
                    }

                    // One prompt covers the whole workbook, however many sheets are out of date.
                    // Answering No leaves those sheets unchanged.
                    if (needsUpgrade && DialogResult.Yes == MessageBox.Show(ClassFactory.Win32hWnd,
                        Resources.Msg_UpgradeWorkbook, Resources.MsgBoxTitle, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question))
                    {
                        ClassFactory.CommandHandler.Execute(Commands.UpgradeWorkbook);
                    }

                    ClassFactory.CommandHandler.FillCombiData(Wb);

                    // Replacement target for broken links: the xla of that name in the add-in
                    // assembly's own folder.
                    string targetXlaPath = System.IO.Path.Combine(ExcelAddIn.ExecutingAssemblyLocation, "ChemDrawExcel22.xla");
                    bool linksUpdated = false;
                    // Excel returns the link paths as an array, or null when the workbook has
                    // none. sNum is the 1-based position of the current path in that array.
                    Array linkSrcs = Wb.LinkSources(Excel.XlLinkType.xlLinkTypeExcelLinks) as Array;
                    if(linkSrcs != null)
                    {
                        int sNum = 1;
                        foreach (string oAdd in linkSrcs)
                        {
                            // Only a missing xla of this file name is repointed. Example: links
                            // [a.xls, ChemDrawExcel22.xla in a folder that no longer exists] give
                            // sNum 2 for the second entry. Every picture on a non-NonCS sheet
                            // whose OnAction starts with "[2]" is then rewritten.
                            if (oAdd.EndsWith("ChemDrawExcel22.xla") && !File.Exists(oAdd))
                            {
                                try
                                {
                                    ClassFactory.ThisApplication.StatusBar = "Changing Link: [" + oAdd + "]. Please wait...";
                                    // Splitting this constant at '!' keeps the macro part after
                                    // the workbook name, giving "'<targetXlaPath>'!'Execute
                                    // \"1003\", 0'". The id 1003 matches the picture-click case in
                                    // ProcessInternalCommand.
                                    string[] linkFuncAndArgs = "ChemDrawExcel22.xla!'Execute \"1003\", 0'".Split('!');
                                    if(linkFuncAndArgs.Length != 2)
                                    {
                                        Trace.WriteLine("ThisApplication_WorkbookActivate: Invalid OnAction macro string: ChemDrawExcel22.xla!'Execute \"1003\", 0'");
                                        continue;
                                    }
                                    string newLinkAction = string.Format("'{0}'!{1}", targetXlaPath, linkFuncAndArgs[1]);

                                    foreach (Excel.Worksheet wks in Wb.Worksheets)
                                    {
                                        if (wks.GetCdxlProperty().SheetType != EvneRexSheetType.NonCS)
                                        {
                                            foreach (Excel.Shape shpWks in wks.Shapes)
                                            {
                                                if (shpWks.Type == Office.MsoShapeType.msoPicture &&
                                                    !string.IsNullOrEmpty(shpWks.OnAction))
                                                {
                                                    // A picture action tied to a link starts with the
                                                    // bracketed link index, so this matches only actions
                                                    // that pointed at the missing file.
                                                    if(shpWks.OnAction.StartsWith(string.Format("[{0}]",sNum)))
                                                    {
                                                        Trace.WriteLine(string.Format("ThisApplication_WorkbookActivate: Changing link from: {0}, To: {1}",shpWks.OnAction, newLinkAction));
                                                        shpWks.OnAction = newLinkAction;
                                                        linksUpdated = true;
                                                    }   
                                                    else
                                                    {
                                                        Trace.WriteLine(string.Format("ThisApplication_WorkbookActivate: NO MATCH for Link: {0}", shpWks.OnAction));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Leaves the loop over link sources after the first missing
                                    // xla is handled. The finally still restores the status bar.
                                    break;//break out of outer for loop
                                }
                                finally
                                {
                                    // Setting StatusBar to false hands the bar back to Excel's own
                                    // messages.
                                    ClassFactory.ThisApplication.StatusBar = false;
                                }
                            }
                            sNum++;
                        }
                    }

                    if (linksUpdated)
                    {
                        MessageBox.Show(Resources.Msg_LinksUpdated, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }

                // Runs on every activation, not only the first one after an open.
                Globals.UpdateCommandUI(Wb.ActiveSheet as Excel.Worksheet, ClassFactory.ThisApplication.Selection as Excel.Range);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ExcelAddIn::ThisApplication_WorkbookActivate", ex, System.Diagnostics.EventLogEntryType.Error);
            }
            finally
            {
                Globals.ResetCultureInfo();
            }
        }

        void ThisApplication_SheetBeforeDoubleClick(Excel.Worksheet Sh, Excel.Range Target, ref bool Cancel)
        {
            try
            {
                Globals.SetCultureInfo();
                // Both early returns skip the molecule command but still reach finally, which
                // resets the status bar and the culture.
                if (!Sh.IsCdxlSheet())
                    return;
                if (!Settings.Default.DoubleClickToAddMolecule)
                    return;
                ClassFactory.CommandHandler.Execute(Commands.AddMolecule);
                // Sent back through event 2002's result so that Excel does not go on to its own
                // double-click behaviour on the cell.
                Cancel = true;
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog("ExcelAddIn::ThisApplication_SheetBeforeDoubleClick", ex, System.Diagnostics.EventLogEntryType.Error);
            }
            finally
            {
                //reset status-bar
                ClassFactory.ThisApplication.StatusBar = Resources.IdleStatusMessage;
                Globals.ResetCultureInfo();
            }
        }

        void ThisApplication_SheetChange(object Sh, Excel.Range Target)
        {
            try
            {
                Globals.SetCultureInfo();
                if (IsPasteSpecialExecuted)
                {
                    // Cleared before anything else, so that a failure below does not leave later
                    // sheet changes treated as pastes.
                    IsPasteSpecialExecuted = false;

                    // The scan is capped at the used range's row and column counts. Example:
                    // pasting 1000 rows on a sheet whose used range spans 40 rows scans only rows
                    // 1 to 40 of the target.
                    int row = Target.Rows.Count > ((Excel.Worksheet)Target.Worksheet).UsedRange.Rows.Count ? ((Excel.Worksheet)Target.Worksheet).UsedRange.Rows.Count : Target.Rows.Count;
                    int col = Target.Columns.Count > ((Excel.Worksheet)Target.Worksheet).UsedRange.Columns.Count ? ((Excel.Worksheet)Target.Worksheet).UsedRange.Columns.Count : Target.Columns.Count;

                    // maxRow and maxCol start at 1 and end at the largest row and column of any
                    // cell found with a comment. Example: comments at (2,5) then (4,1) leave maxRow=4 and
                    // maxCol=5, so the region is the top-left cell through row 4, column 5.
                    int maxRow = 1;
                    int maxCol = 1;

                    for (int rowCount = 1; rowCount <= row; rowCount++)
                        for (int colCount = 1; colCount <= col; colCount++)
                        {
                            // Indexes are relative to Target, so (1,1) is its top-left cell,
                            // wherever it sits on the sheet.
                            Excel.Range cell = Target.Cells[rowCount, colCount] as Excel.Range;
                            if (cell.Comment != null)      //If the object is present.
                            {
                                maxRow = Math.Max(maxRow, rowCount);
                                maxCol = Math.Max(maxCol, colCount);

                                // Reads the cell's data and writes back its text and data, passing
                                // null as SetCellData's third argument.
                                var cellData = Globals.GetCellData(cell);
                                Globals.SetCellData(cell, cellData.Text, null, cellData.Data);
                            }
                        }

                    // Narrows ShowPicture to the region found above. The outer finally clears
                    // UseThisSelection again.
                    ClassFactory.CommandHandler.UseThisSelection = ((Excel.Worksheet)Target.Worksheet).get_Range(Target.Cells[1, 1], Target.Cells[maxRow, maxCol]);
                    try
                    {
                        ClassFactory.CommandHandler.ShowPicture();
                    }
                    finally
                    {
                        // Screen updating is switched back on whether or not ShowPicture throws.
                        ClassFactory.ThisApplication.ScreenUpdating = true;
                    }
                }
                // Queued shapes are deleted by name from the active sheet. A name that no longer
                // resolves is traced and skipped, and the queue is emptied afterwards.
                if (_danglingObjectNames.Count > 0)
                {
                    Excel.Worksheet wks = ClassFactory.ThisApplication.ActiveSheet as Excel.Worksheet;
                    foreach (string objName in _danglingObjectNames)
                    {
                        try
                        {
                            wks.Shapes.Item(objName).Delete();
                        }
                        catch
                        {//this can sometimes happen if the pasted range also contains a sheet functions that became invalid
                            Trace.WriteLine("SheetChange::Error while trying to access Shape: " + objName);
                        }
                    }
                    _danglingObjectNames.Clear();
                    Globals.UpdateCommandUI(wks);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ExcelAddIn::ThisApplication_SheetChange", ex, System.Diagnostics.EventLogEntryType.Error);                
            }
            finally
            {
                Globals.ResetCultureInfo();
                // Cleared here so that a selection set for the paste cannot leak into later
                // commands.
                ClassFactory.CommandHandler.UseThisSelection = null;
                ClassFactory.ThisApplication.StatusBar = Resources.IdleStatusMessage;
            }
        }

        void ThisApplication_SheetSelectionChange(Excel.Worksheet Sh, Excel.Range Target)
        {
            try
            {
                Globals.SetCultureInfo();
                // Returns early for non-cdxl sheets, yet the finally still calls ResetLastRedo on
                // every selection change.
                if (!Sh.IsCdxlSheet())
                    return;

                // The search pane's toolbar is hidden whenever the selection moves on a cdxl
                // sheet.
                if (ExcelAddIn.TaskPaneController.Available(UIHandlers.TaskPane.Panes.Search))
                {
                    ExcelAddIn.TaskPaneController.Search.HideCdaxToolbar();
                }

                if (ClassFactory.CommandHandler.ResizeDialog != null)
                {
                    // An open resize dialog is cancelled when the selection moves.
                    ClassFactory.CommandHandler.ResizePictureCancel(false);
                }
                Globals.UpdateCommandUI(Sh, Target);
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ExcelAddIn::ThisApplication_SheetSelectionChange", ex, System.Diagnostics.EventLogEntryType.Error);                
            }
            finally
            {
                ClassFactory.CommandHandler.UndoRedoManager.ResetLastRedo();
                Globals.ResetCultureInfo();
            }
        }
        #endregion

        #region Private & internal Methods

        #region CheckCtrlDrag

        /// <summary>
        /// Gives a sheet that Excel has just copied the cdxl property of its source sheet, stamped
        /// with the current CdxlVersion and the source's sheet type. Two cases are recognised: a
        /// lone sheet dragged into a new workbook, and a copy inside the active workbook named
        /// "Name (n)".
        /// </summary>
        void CheckCtrlDrag(Excel.Worksheet wks)
        {
            Excel.Worksheet origWks = null;
            // This branch handles a sheet dragged into a brand-new workbook: a single sheet named
            // "evnerex…" while the NewSheet command is active. The source sheet is looked up by
            // the same name in the workbook that was deactivated last.
            if (wks.Name.ToLower().StartsWith("evnerex") &&
                ClassFactory.CommandHandler._CommandName == Commands.NewWorksheet &&
                wks.Application.ActiveWorkbook.Worksheets.Count == 1 && !wks.IsCdxlSheet())
            {
                try
                {
                    // The lookup throws when the last workbook has no sheet of that name. The
                    // failure is only traced, and origWks stays null.
                    origWks = _lastWorkbook.Worksheets[wks.Name] as Excel.Worksheet;
                }
                catch
                {
                    Trace.WriteLine("VBACallbackHandler::CheckCtrlDrag> Error while getting the sheet from last workbook");
                }
            }
            else if (wks.Name.EndsWith(")") && !wks.IsCdxlSheet())
            {
                // Example: "Data (3)" gives txtNum "3" and num 3, so checkName becomes "Data (2)";
                // "Data (2)" gives checkName "Data". Non-numeric text or a number below 2 leaves
                // origWks null.
                int startPos = wks.Name.LastIndexOf('(');
                int endPos = wks.Name.LastIndexOf(')');
                string txtNum = wks.Name.Substring(startPos + 1, endPos - startPos - 1);

                int num = 0;
                if (Int32.TryParse(txtNum, out num) && num > 1)
                {
                    string checkName = wks.Name.Substring(0, startPos).Trim();
                    if (num > 2)
                    {
                        checkName = checkName + " (" + ((--num)).ToString() + ")";
                    }

                    // Searches the active workbook ignoring case, and the first match wins.
                    foreach (Excel.Worksheet wks2 in ClassFactory.ThisApplication.ActiveWorkbook.Worksheets)
                    {
                        if (wks2.Name.Equals(checkName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            origWks = wks2;
                            break;
                        }
                    }
                }
            }

            if (origWks != null && origWks.IsCdxlSheet())
            {
                // Only the source sheet's type is carried over; the version is the current
                // CdxlVersion, not the source's.
                wks.SetCdxlProperty(new CdxlSheetProperty { Version = Globals.CdxlVersion, SheetType = origWks.GetCdxlProperty().SheetType });
            }
        }
        #endregion

        #region Create and Destroy

        public VBACallbackHandler()
        {
            // Created here because SheetChange reads Count on every change.
            _danglingObjectNames = new List<string>();
        }
        #endregion

        #region HandleMessage
        //open,close,etc
        //mouse click on mol, selection change,etc,
        //commands
        //SDK and VB API
        //Excel VBA callback,new

        public object Execute(int commandId, object args)
        {
            // Ids below 100 and from 4000 to 4999 go to ProcessMiscCommands, 100 to 1999 to
            // ProcessInternalCommand, 2000 to 2999 to ProcessAppEvents, and 3000 to 3999 to
            // ProcessSDKMethods. Anything higher is rejected. Example: 1003 takes the internal
            // path, 2003 the event path, and 3006 sets the external-call fields before the SDK
            // path.
            try
            {
                // Without a command handler nothing can run, so null is returned with no dispatch,
                // and the finally skips its cleanup.
                if (ClassFactory.CommandHandler == null)
                {
                    return null;
                }
                if (commandId < 2000)
                {
                    if(commandId < 100)
                        return ProcessMiscCommands(commandId, args);
                    else
                        return ProcessInternalCommand(commandId, args);
                }
                else if (commandId < 3000)
                {
                    return ProcessAppEvents(commandId, args);
                }
                else if (commandId < 4000)
                {
                    // The SDK handlers, and the commands they start, read their arguments from
                    // these fields rather than from args.
                    ClassFactory.CommandHandler._ExternalCall = true;
                    ClassFactory.CommandHandler._ExternalCallArgs = args as object[];
                    return ProcessSDKMethods(commandId, args);
                }
                else if (commandId < 5000)
                {
                    return ProcessMiscCommands(commandId, args);
                }
                else
                {
                    return "ERROR: Command is not recognized";
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("ExcelAddIn::Execute", ex, System.Diagnostics.EventLogEntryType.Error);
                // Failures reach the macro as a returned string starting "ERROR:", never as an
                // exception.
                return "ERROR:" + ex.Message;
            }
            finally
            {
                // Cleanup runs after every command. Values left in _ExternalCallReturnVals
                // therefore have to be read before Execute returns, as ProcessSDKMethods does for
                // 3002 and 3003.
                if (ClassFactory.CommandHandler != null)
                {
                    ClassFactory.CommandHandler._ExternalCall = false;
                    ClassFactory.CommandHandler._ExternalCallReturnVals = null;
                    ClassFactory.CommandHandler.UseThisSelection = null;
                }
            }
        }

        private Excel.Range GetSortRegion()
        {
            Excel.Range cellRange = ClassFactory.ThisApplication.Selection as Excel.Range;
            // A single selected cell is widened to its CurrentRegion, the block bounded by empty
            // rows and columns. A multi-cell selection is used as it is.
            if (cellRange.Cells.Count == 1)        //Find the used range for sorting.
            {
                cellRange = cellRange.CurrentRegion;
            }
            return cellRange;
        }

        public object ProcessInternalCommand(int commandId, object args)
        {
            // Stays true unless an exception is caught. The declined-delete path and the
            // double-click path return null instead.
            bool result = true;
            UndoRedoState state = null;
            Trace.WriteLine(string.Format("VBACallbackHandler::ProcessInternalCommand> CommandId: {0}, Args: {1}", commandId, args));
            try
            {
                Globals.SetCultureInfo();
                switch (commandId)
                {
                    case 1001:
                        // 1001 only records that Escape was pressed.
                        Globals.EscapeKeyPressed = true;
                        break;
                    case VBACommandId.DeleteFormulas:
                         Excel.Range rgSelection = ClassFactory.ThisApplication.Selection as Excel.Range;
                        if (rgSelection != null)
                        {
                            state = new UndoRedoState("Delete", "Delete Molecule");
                            // usedRows and usedCols are one past the last used row and column.
                            // Example: a used range B3:D10 gives 3 + 8 = 11 and 2 + 3 = 5. The
                            // loops below stop once the 1-based index within the selection exceeds
                            // these values.
                            int usedRows = rgSelection.Worksheet.UsedRange.Row + rgSelection.Worksheet.UsedRange.Rows.Count;
                            int usedCols = rgSelection.Worksheet.UsedRange.Column + rgSelection.Worksheet.UsedRange.Columns.Count;
                            Excel.Worksheet wks = ClassFactory.ThisApplication.ActiveSheet as Excel.Worksheet;
                            if (Settings.Default.AskBeforeClearingCells)
                            {
                                if (DialogResult.No == MessageBox.Show(ClassFactory.Win32hWnd,
                                    Resources.Msg_ConfirmCellDelete, Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                                {
                                    // Answering No returns null before anything is deleted or
                                    // snapshotted.
                                    return null;
                                }
                            }
                            // The undo snapshot is taken before any deletion, and the redo
                            // snapshot only after clearing and re-merging.
                            state.UndoState.SaveRangeState(rgSelection);
                            Dictionary<string, string> offeredDelete = new Dictionary<string, string>();
                            var mergedCells = new List<object>();
                            for (int rows = 1; rows <= rgSelection.Rows.Count; rows++)
                            {
                                if (rows > usedRows)
                                {
                                    break;
                                }
                                for (int cols = 1; cols <= rgSelection.Columns.Count; cols++)
                                {
                                    if (cols > usedCols)
                                    {
                                        break;
                                    }
                                    Excel.Range cell = rgSelection.Cells[rows, cols] as Excel.Range;
                                    // A cell linked to a picture has that shape deleted by name.
                                    // Every other cell is keyed "row,column" so that shapes
                                    // anchored on it are removed further down; each cell yields a
                                    // different key, so Add never meets a duplicate.
                                    var objName = Globals.GetCellData(cell).ObjectName;
                                    if (objName != null)
                                    {
                                        var wksObj = wks.Shapes.Item(objName);
                                        wksObj.Delete();
                                    }
                                    else
                                    {
                                        offeredDelete.Add(cell.Row + "," + cell.Column, string.Empty);
                                    }
                                    // Merged areas are unmerged before clearing, and their
                                    // addresses are kept for re-merging. Unmerging at the first
                                    // cell of an area makes its later cells report a one-cell
                                    // MergeArea, so each area is recorded once.
                                    if (cell.MergeArea.Cells.Count > 1)
                                    {
                                        mergedCells.Add(cell.MergeArea.get_Address(cell.Row, cell.Column,
                                                                                   Excel.XlReferenceStyle.xlA1, Type.Missing,
                                                                                   Type.Missing));
                                        cell.MergeArea.UnMerge();
                                    }
                                    //Free the RCW picked.
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(cell);
                                }
                            }

                            if (offeredDelete.Count > 0 || mergedCells.Count > 0)
                            {
                                // Deletes any shape whose top-left cell matches a keyed cell, even
                                // though that cell held no object name.
                                foreach (Excel.Shape shape in wks.Shapes)
                                {
                                    string addr = shape.TopLeftCell.Row + "," + shape.TopLeftCell.Column;
                                        if (offeredDelete.ContainsKey(addr))
                                            shape.Delete();
                                }
                            }

                            rgSelection.ClearContents();
                            rgSelection.ClearComments();
                            foreach (var range in mergedCells)
                                wks.get_Range(range, Type.Missing).Merge(true);
                            state.RedoState.SaveRangeState(rgSelection);
                            Globals.UpdateCommandUI(wks);
                        }
                        else
                        {
                            // When the selection is not a cell range, the work is handed to
                            // RunExecute with 5001 instead.
                            ClassFactory.ThisApplication.RunExecute(5001, 0);
                        }
                        break;
                    case 1003:
                        // get_Caller yields the name of the shape whose macro fired. When the
                        // caller is not a string, nothing happens.
                        string shapeName = ClassFactory.ThisApplication.get_Caller(Type.Missing) as string;
                        if (shapeName != null)
                        {
                            // Two clicks less than 250 ms apart count as a double click. Example:
                            // clicks at 0 ms and 180 ms add a molecule, while clicks at 0 ms and
                            // 300 ms each just select the cell. The double-click path returns
                            // without updating _lastClick.
                            if( DateTime.Now.Subtract(_lastClick).TotalMilliseconds < 250)
                            {
                                //do a doubleclick instead
                                if (Settings.Default.DoubleClickToAddMolecule)
                                {
                                    ClassFactory.CommandHandler.Execute(Commands.AddMolecule);
                                }
                                return null;
                            }
                            _lastClick = DateTime.Now;
                            Excel.Worksheet activeSheet = ClassFactory.ThisApplication.ActiveSheet as Excel.Worksheet;
                            Excel.Shape shp = activeSheet.Shapes.Item(shapeName) as Excel.Shape;
                            // A single click on a picture selects the cell under its top-left
                            // corner.
                            if(shp != null)
                                shp.TopLeftCell.Select();
                        }
                        break;
                    case VBACommandId.Cut:
                        ClassFactory.CommandHandler.Execute(Commands.CutMolecule);
                        break;
                    case VBACommandId.Copy:
                        ClassFactory.CommandHandler.Execute(Commands.CopyMolecule);
                        break;
                    case VBACommandId.Paste:
                        ClassFactory.CommandHandler.Execute(Commands.PasteMolecule);
                        break;                    
                    case 1010:
                        ClassFactory.CommandHandler.Execute(Commands.MoleculeProperties);
                        break;                  
                    case 1013:
                        // An argument of 0 means undo and 1 means redo; any other value does
                        // nothing.
                        int undoRedo = Convert.ToInt32(args);
                        if(undoRedo == 0)
                            ClassFactory.CommandHandler.Execute(Commands.DoUndo);
                        else if(undoRedo == 1)
                            ClassFactory.CommandHandler.Execute(Commands.DoRedo);
                        break;
                   
                    default:
                        break;
                }
            }
            catch(Exception ex)
            {
                result = false;
                Logger.WriteLog("ExcelAddIn::VBAEventHandler", ex, System.Diagnostics.EventLogEntryType.Error);
            }
            finally
            {            
                if (state != null)
                {
                    // Only the delete path sets state. Its snapshots become the current undo state
                    // and are saved here even when a later step threw.
                    ClassFactory.CommandHandler.UndoRedoManager.CurrentState = state;
                    ClassFactory.CommandHandler.UndoRedoManager.SaveState();
                    ClassFactory.CommandHandler.UndoRedoManager.ResetLastRedo();
                }
                Globals.ResetCultureInfo();
            }
            return result;
        }       

        /// <summary>
        /// The caller receives a new UndoRedoState through state. If the user cancels the sort
        /// dialog, state is set back to null, so nothing is recorded. Otherwise ResizeOnSort runs
        /// after the sort, and then the redo snapshot is taken.
        /// </summary>
        public void DoSort(string method, string text, ref UndoRedoState state, int commandId)
        {
            Excel.Range cells = GetSortRegion();
            Excel.Range cellRange = ClassFactory.ThisApplication.Selection as Excel.Range;
            state = new UndoRedoState(method, text);

            // The snapshot covers GetSortRegion's range, which for a single selected cell is its
            // whole current region, while the sort itself acts on the selection.
            state.UndoState.SaveRangeState(cells);

            if (commandId == VBACommandId.Sort)
            {
                // Show returns false when the dialog is cancelled.
                if (!Convert.ToBoolean(ClassFactory.ThisApplication.Dialogs[Excel.XlBuiltInDialog.xlDialogSort].Show(
                    Excel.XlSortOrientation.xlSortColumns, cellRange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing,Type.Missing)))
                {
                    state = null;//no undo/redo
                    return;
                }
            }//asc
            else if (commandId == VBACommandId.SortAscending)
            {
                // Sorts the selection by columns with xlGuess, so Excel decides whether the first
                // row is a header. The descending branch differs only in its first sort order.
                cellRange.Sort(cellRange, Excel.XlSortOrder.xlAscending, Type.Missing, Type.Missing, Excel.XlSortOrder.xlAscending, Type.Missing,
                    Excel.XlSortOrder.xlAscending, Excel.XlYesNoGuess.xlGuess, Type.Missing, Type.Missing, Excel.XlSortOrientation.xlSortColumns,
                    Excel.XlSortMethod.xlPinYin, Excel.XlSortDataOption.xlSortNormal, Excel.XlSortDataOption.xlSortNormal, Excel.XlSortDataOption.xlSortNormal);
            }//desc
            else if (commandId == VBACommandId.SortDescending)
            {
                cellRange.Sort(cellRange, Excel.XlSortOrder.xlDescending, Type.Missing, Type.Missing, Excel.XlSortOrder.xlAscending, Type.Missing,
                    Excel.XlSortOrder.xlAscending, Excel.XlYesNoGuess.xlGuess, Type.Missing, Type.Missing, Excel.XlSortOrientation.xlSortColumns,
                    Excel.XlSortMethod.xlPinYin, Excel.XlSortDataOption.xlSortNormal, Excel.XlSortDataOption.xlSortNormal, Excel.XlSortDataOption.xlSortNormal);
            }

            // Runs for all three sort ids, and before the redo snapshot so that the snapshot
            // reflects the result.
            ClassFactory.CommandHandler.Execute(Commands.ResizeOnSort);

            state.RedoState.SaveRangeState(cells);
        }

        /// <summary>
        /// Ids 1, 2 and 5 run the same actions as 4001, 4002 and 4003. Ids 3, 4 and any unknown id
        /// return 0.
        /// </summary>
        private object ProcessMiscCommands(int commandId, object args)
        {
            object retVal = 0;
            switch (commandId)
            {
                case 1:
                case 4001:
                    retVal = ClassFactory.CommandHandler.Execute(Commands.NewWorksheet);
                    break;
                case 2:
                case 4002:
                    // args is only checked for null; the import itself is started without it.
                    if (args == null)
                    {
                        retVal = "No SD file specified";
                    }
                    else
                    {
                        retVal = ClassFactory.CommandHandler.Execute(Commands.ImportTable);
                    }
                    break;

                case 5:
                case 4003:
                    var paramArr = args as object[];
                    // Needs the sheet key, row, column and base64 structure data in that order.
                    // Anything shorter returns an error string without touching the sheet.
                    if(paramArr == null || paramArr.Length < 4)
                    {
                        return "ERROR: All required parameters are not specified";
                    }
                    retVal = AddStructureToSheet(paramArr);
                    break;
                case 3:
                    break;
                case 4:
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Decodes vals[3] from base64, derives formula text from it with
        /// GetFormulaFromClipboardMol, adds the picture at the cell, writes the text to the cell
        /// and returns the new shape's name. It returns null when the sheet or cell lookup yields
        /// null. Invalid base64 raises FormatException, which is not caught here, so Execute
        /// returns it as an "ERROR:" string.
        /// </summary>
        private object AddStructureToSheet(object[] vals)
        {
            object retVal = null;
            Excel.Worksheet wks = ClassFactory.ThisApplication.Worksheets[vals[0]] as Excel.Worksheet;
            if(wks != null)
            {
                Excel.Range curr_cell = wks.Cells[vals[1], vals[2]] as Excel.Range;
                if(curr_cell != null)
                {
                    byte[] sdQuiteFile = Convert.FromBase64String(vals[3].ToString());
                    byte[] meta;
                    string molStr = ClassFactory.CommandHandler.GetFormulaFromClipboardMol(sdQuiteFile, out meta);
                    var shpPicture = ClassFactory.CommandHandler.AddPicture(wks, sdQuiteFile, curr_cell, molStr);
                    // The cell's value becomes the derived formula text, next to the picture
                    // AddPicture placed at the same cell.
                    curr_cell.Value2 = molStr;
                    retVal = shpPicture.Name;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Every case returns an object array, and an id without a case returns 0. Arguments are
        /// read from _ExternalCallArgs, which Execute set just before the call.
        /// </summary>
        private object ProcessSDKMethods(int commandId, object args)
        {
            object retVal = 0;
            Excel.Worksheet wks = null;
            object[] vals = null;
            Excel.Range cellRange = null;

            bool ret = false;
            switch (commandId)
            {
                //AddSheet,
                //ExportTable,
                //ImportTable,                
                case 3001:
                    // Reuses the 4001 path, and its result is unboxed as a bool.
                    ret = (bool)ProcessMiscCommands(4001, args);
                    retVal = new object[] { ret };
                    break;
                case 3002:                    
                    ret = ClassFactory.CommandHandler.Execute(Commands.ExportTable);
                    // The command leaves its output in _ExternalCallReturnVals. The first value,
                    // or 0 when there is none, is returned ahead of the success flag, and it must
                    // be read now because Execute's finally clears the field.
                    vals = ClassFactory.CommandHandler._ExternalCallReturnVals;
                    retVal = new object[] { (vals == null ? 0 : vals[0]), ret };
                    break;
                case 3003:
                    ret = ClassFactory.CommandHandler.Execute(Commands.ImportTable);
                    vals = ClassFactory.CommandHandler._ExternalCallReturnVals;
                    retVal = new object[] { (vals == null ? 0 : vals[0]), ret };
                    break;
                //SaveStructure,
                //LoadStructure,
                //ShowStructure,
                //HideStructure,
                //ConvertWorksheet,
                //UpgradeWorksheet,
                case 3004:
                    ret = ClassFactory.CommandHandler.Execute(Commands.SaveMolecule);
                    retVal = new object[] { ret };
                    break;
                case 3005:
                    ret = ClassFactory.CommandHandler.Execute(Commands.LoadMolecule);
                    retVal = new object[] { ret };
                    break;
                case 3006:
                case 3007:

                    // Argument order is cell address, then sheet name. UseThisSelection makes the
                    // show or hide command act on that range, and Execute's finally clears it
                    // afterwards.
                    wks = ClassFactory.ThisApplication.Worksheets[ClassFactory.CommandHandler._ExternalCallArgs[1]] as Excel.Worksheet;
                    cellRange = wks.get_Range(ClassFactory.CommandHandler._ExternalCallArgs[0], Type.Missing);
                    ClassFactory.CommandHandler.UseThisSelection = cellRange;

                    if (commandId == 3006)
                    {
                        ret = ClassFactory.CommandHandler.Execute(Commands.ShowPicture);
                    }
                    else
                    {
                        ret = ClassFactory.CommandHandler.Execute(Commands.HidePicture);
                    }
                    retVal = new object[] { ret };
                    break;
                case 3008:
                    // The sheet name is the first argument here. A sheet that is already cdxl
                    // returns false without running the conversion.
                    wks = ClassFactory.ThisApplication.Worksheets[ClassFactory.CommandHandler._ExternalCallArgs[0]] as Excel.Worksheet;
                    if(!wks.IsCdxlSheet())
                    {
                        ret = ClassFactory.CommandHandler.Execute(Commands.ConvertWorksheet);
                        retVal = new object[] { ret };
                    }
                    else
                    {
                        retVal = new object[] { false };
                    }
                    break;
                case 3009:
                    //arguments order: Cell Address & Worksheet name
                    wks = ClassFactory.ThisApplication.Worksheets[ClassFactory.CommandHandler._ExternalCallArgs[1]] as Excel.Worksheet;
                    // The SMILES conversion runs only on cdxl sheets; any other sheet gets false.
                    if(wks.IsCdxlSheet())
                    {
                        ret = ClassFactory.CommandHandler.Execute(Commands.SMILESToMolecule);
                        retVal = new object[] { ret };
                    }
                    else
                    {
                        retVal = new object[] { false };
                    }
                    break;

                case 3010:
                    //arguments order: Cell Address & Worksheet name
                    wks = ClassFactory.ThisApplication.Worksheets[ClassFactory.CommandHandler._ExternalCallArgs[1]] as Excel.Worksheet;
                    cellRange = wks.get_Range(ClassFactory.CommandHandler._ExternalCallArgs[0], Type.Missing);
                    CSDataType type = cellRange.GetCSDataType();
                    // True only for the two comment-based data types. Any other type, Base64Data
                    // included, gives false.
                    if(type == CSDataType.Version13Comment || type == CSDataType.Version12Comment)
                        retVal = new object[] { true };
                    else
                        retVal = new object[] { false };
                    break;

                case 3011:
                    //arguments order: Cell Address & Worksheet name
                    wks = ClassFactory.ThisApplication.Worksheets[ClassFactory.CommandHandler._ExternalCallArgs[1]] as Excel.Worksheet;
                    cellRange = wks.get_Range(ClassFactory.CommandHandler._ExternalCallArgs[0], Type.Missing);
                    // Every cell of the range holding Base64Data is converted. The callback
                    // returns true after each cell, and the call reports true whenever no
                    // exception occurs.
                    cellRange.ForEach((cell, loopIndex) =>
                    {
                        if (cell.GetCSDataType() == CSDataType.Base64Data)
                        {
                            ClassFactory.CommandHandler.ConvertBase64Data(wks, cell);
                        }
                        return true;
                    }, true);
                    retVal = new object[] { true };
                    break;
            }
            return retVal;
        }
        #endregion

        #endregion
    }
}
