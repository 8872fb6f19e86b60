/*
 * Runs the add-in's named commands and implements the clipboard, Word-table, export and import
 * commands they reach. Execute captures the active cell and sheet, keeps the per-workbook data map
 * keyed by the active workbook's name, and puts Excel into a busy state. It then finds a
 * same-named non-public method by reflection and invokes it. The command methods share
 * _ActiveCell, _ActiveSheet and _Selection, which are valid only during that call and cleared
 * afterwards. Flags such as _problemStructureExists and _GDIQuotaExceeded, set while a command
 * runs, are turned into popups once it finishes. Long commands report through the two handlers at
 * the top, which drive the shared progress form.
 */
using System.Collections.Generic;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Reflection;
    using System.Windows.Forms;
    using LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper;
    using LanveTec.EvneRex.ChemDrawExcelAddIn;
    using LanveTec.EvneRex.ChemDrawExcelAddIn.FileWriters;
    using LanveTec.EvneRex.Interop.ChemDraw;
    using LanveTec.EvneRex.Interop.ChemFinder;
    using LanveTec.EvneRex.Interop.MolServer;
    using Microsoft.Office.Interop.Excel;
    using Microsoft.Office.Interop.Word;
    using LanveTec.EvneRex.ChemDrawExcelAddIn.ClipboardHelper;
    using LanveTec.EvneRex.ChemDrawExcelAddIn.UndoRedoClasses;
    using Globals = LanveTec.EvneRex.ChemDrawExcelAddIn.Globals;

    internal partial class CommandHandler
    {
        /// <summary>
        /// Progress handler for long operations. It is also the path by which a cancel reaches the
        /// operation: when the user has cancelled, it sets e.Cancel, which callers such as
        /// CopyAsWordTable check after raising the event.
        /// </summary>
        private void CommandHandler_OperationProgress(object sender, OperationEventArgs e)
        {
            // With NoCommandUI set, nothing on the progress form is touched and the progress is
            // only traced.
            if (false == NoCommandUI)
            {
                // A cancel suppresses every form update for this tick, so the bars stay where they
                // were when the user cancelled.
                if (ClassFactory.ProgressForm.UserCancelled)
                {
                    e.Cancel = true;
                }
                else
                {
                    // A ProcessedCount of -1 or below leaves the main bar as it is, so an event
                    // can update just the sub-progress or the message.
                    if (e.ProcessedCount > -1)
                    {
                        ClassFactory.ProgressForm.ProgressValue = e.ProcessedCount;
                    }
                    // Sub-progress values are pushed only when the form has its second bar
                    // enabled; otherwise SubTotalCount and SubProcessedCount are ignored.
                    if (ClassFactory.ProgressForm.IsSubProgressEnabled)
                    {
                        ClassFactory.ProgressForm.SubProgressMax = e.SubTotalCount;
                        ClassFactory.ProgressForm.SubProgressValue = e.SubProcessedCount;
                    }
                    if (null != e.DialogMessage)
                    {
                        ClassFactory.ProgressForm.Message = e.DialogMessage;
                    }
                }
                // Pumps the message queue so the form repaints and a click on its cancel button is
                // processed before the next tick, since the work runs on the UI thread.
                System.Windows.Forms.Application.DoEvents();
            }
            else
            {
                Trace.WriteLine("CommandHandler_OperationProgress> Skipping because of noUI flag. ProgressValue: " + e.ProcessedCount);
            }
        }

        /// <summary>
        /// Closes the progress dialog at the end of an operation. The IsProgressFormAvailable check
        /// means a command that never opened the form does not cause one to be created just to
        /// close it.
        /// </summary>
        private void CommandHandler_OperationComplete(object sender, OperationEventArgs e)
        {
            if (false == NoCommandUI && ClassFactory.IsProgressFormAvailable)
            {
                ClassFactory.ProgressForm.CloseProgressDialog();
            }
            else
            {
                Trace.WriteLine("CommandHandler_OperationComplete> Skipping because of noUI flag");
            }
        }

        #region "Command handling methods"
        /// <summary>
        /// Invokes the corresponding method for a given command.
        /// Returns "false" if the method returned an error, "true" on success
        /// </summary>
        public bool Execute(Commands command)
        {
            // Passing null args makes Invoke supply no arguments, so this overload can only reach
            // handlers that take no parameters.
            return Execute(command, null);
        }
        /// <summary>
        /// Entry point for every command. Its finally block also runs on the early return for edit
        /// mode, so UI refresh, OperationComplete, popups and undo bookkeeping happen even when no
        /// handler ran. Any exception, including one thrown inside the invoked handler, is logged
        /// and turns into a false return.
        /// </summary>
        public bool Execute(Commands command, CommandArgs args)
        {
            bool result = true;
            try
            {
                // Culture is set for the command and restored with ResetCultureInfo as the last
                // step of the finally block.
                Globals.SetCultureInfo();
                // A disabled NewWorksheetMenuItem is taken as the sign that Excel is editing a
                // cell; the command is refused with a warning.
                if (false == Globals.NewWorksheetMenuItem.Enabled)
                {
                    System.Windows.Forms.MessageBox.Show(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.Msg_InEditMode,
                        LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.MsgBoxTitle,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return false;
                }
                // Every handler reads these fields; they are reset to null in finally, so they
                // must not be used outside a command.
                this._ActiveCell = ClassFactory.ThisApplication.ActiveCell;
                this._ActiveSheet = (Microsoft.Office.Interop.Excel.Worksheet)ClassFactory.ThisApplication.ActiveSheet;
                // Without an open workbook the per-workbook map is left untouched.
                if (null != ClassFactory.ThisApplication.ActiveWorkbook)
                {
                    // When a refresh left data under another workbook name, that entry is moved to
                    // the active workbook's name. Example: RefreshWorkbookName "A", active "B":
                    // WorkbookData["B"] takes A's data and key "A" is removed. If "A" has no
                    // entry, nothing is added for "B" on this call. When the names match, the
                    // else-if below ensures the active workbook has an entry.
                    if (null != Globals.RefreshWorkbookName && ClassFactory.ThisApplication.ActiveWorkbook.Name != Globals.RefreshWorkbookName)
                    {
                        if (ClassFactory.WorkbookData.ContainsKey(Globals.RefreshWorkbookName))
                        {
                            if (null != ClassFactory.ThisApplication.ActiveWorkbook)
                            {
                                ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name] = ClassFactory.WorkbookData[Globals.RefreshWorkbookName];
                            }
                            ClassFactory.WorkbookData.Remove(Globals.RefreshWorkbookName);
                        }
                    }
                    else if (false == ClassFactory.WorkbookData.ContainsKey(ClassFactory.ThisApplication.ActiveWorkbook.Name))
                    {
                        // A fresh WorkbookData is created the first time a workbook is seen, so
                        // handlers can index the map by the active workbook's name.
                        ClassFactory.WorkbookData.Add(ClassFactory.ThisApplication.ActiveWorkbook.Name, new WorkbookData());
                    }
                }

                // _AddedShapes collects the shapes a handler adds during this command; it is
                // cleared first so only this run's shapes get their placement changed after the
                // handler returns.
                _AddedShapes.Clear();
                // The rename hint is used once; clearing it stops a later command from moving data
                // again.
                Globals.RefreshWorkbookName = null;
                // Turns off Excel events and shows the wait cursor; the matching call with false
                // runs in catch and again in finally.
                ProcessingCommand(true);
                this._problemStructureExists = false;
                this._CommandName = command;
                Trace.WriteLine("CommandHandler::Execute> Executing command: " + command);
                this._executionTime = DateTime.Now;
                // The handler is looked up by the enum value's name, ignoring case, among
                // non-public instance methods declared on this class. A Commands value with no
                // matching method only logs a warning, and Execute still returns true.
                MethodInfo classMethod = this.GetType().GetMethod(command.ToString(), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase);
                if (null != classMethod)
                {
                    // With args the handler must take exactly one CommandArgs parameter, without
                    // args none; a signature mismatch throws and is logged by the catch below.
                    classMethod.Invoke(this, args == null ? null : new object[] { args });
                }
                else
                {
                    Logger.WriteLog("CommandHandler::Execute", string.Format(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.Msg_MethodNotSpecified, command.ToString()), EventLogEntryType.Warning);
                }

                // This is a workaround for the ActiveX control (CDX? and Grids) alignment issue. 
                _AddedShapes.ForEach(shape => { shape.Placement = XlPlacement.xlMoveAndSize; });

            }
            catch (Exception exceptionError)
            {
                // A thrown command returns false to the caller; Excel's state is restored here and
                // again in finally.
                result = false;
                ProcessingCommand(false);
                Logger.WriteLog("CommandHandler::Execute", exceptionError, EventLogEntryType.Error);
            }
            finally
            {
                // Runs in every outcome so the ribbon and menu state match the sheet and selection
                // left by the command.
                Globals.UpdateCommandUI(ClassFactory.ThisApplication.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet, ClassFactory.ThisApplication.Selection as Microsoft.Office.Interop.Excel.Range);
                OperationComplete(this, null);
                ProcessingCommand(false);
                this._ActiveCell = null;
                this._ActiveSheet = null;
                this._Selection = null;
                Globals.CurrentCommand = Commands.None;
                // _GDIQuotaExceeded is nullable; only an explicit true shows the popup, and it is
                // then set back to false.
                if (null != _GDIQuotaExceeded && _GDIQuotaExceeded.Value)
                {
                    MessagePopupOnTop(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.Msg_GDIObjectQuota);
                    _GDIQuotaExceeded = false;
                }

                // Set by handlers when a structure could not be converted or drawn, for example a
                // null picture in CopyAsWordTable; the user sees one popup per command, not one
                // per cell.
                if (_problemStructureExists)
                {
                    MessagePopupOnTop(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.Msg_ProblemStructure);
                    _problemStructureExists = false;
                }

                // Commands the undo manager lists as ignored record no state here; any other
                // command records one whether it succeeded or failed.
                if (false == this._undoRedoManager.IsIgnored(this._CommandName))
                {
                    this._undoRedoManager.SaveState();
                }

                // Cleared after every command, whether or not state was saved.
                this._undoRedoManager.ResetLastRedo();
                Trace.WriteLine("CommandHandler::Execute> Execution complete for command: " + this._CommandName + ", Took(ms): " + DateTime.Now.Subtract(_executionTime).TotalMilliseconds);

                this._CommandName = Commands.None;
                Trace.Flush();
                Globals.ResetCultureInfo();
            }
            return result;
        }

        /// <summary>
        /// Enters or leaves Excel's busy state. Leaving restores ScreenUpdating, Interactive and
        /// DisplayAlerts only when they are off, so handlers may turn any of them off without
        /// restoring them, as PasteFromCSTable does with ScreenUpdating.
        /// </summary>
        private void ProcessingCommand(bool processing)
        {
            Microsoft.Office.Interop.Excel.Application thisApplication = ClassFactory.ThisApplication;
            if (processing)
            {
                // With events off, changes made by a handler do not trigger the add-in's own Excel
                // event handlers.
                thisApplication.EnableEvents = false;
                thisApplication.Cursor = XlMousePointer.xlWait;
            }
            else
            {
                thisApplication.EnableEvents = true;
                if (false == thisApplication.ScreenUpdating)
                {
                    thisApplication.ScreenUpdating = true;
                }
                if (false == thisApplication.Interactive)
                {
                    thisApplication.Interactive = true;
                }
                if (false == thisApplication.DisplayAlerts)
                {
                    thisApplication.DisplayAlerts = true;
                }
                // Assigning false hands the status bar back to Excel, removing texts such as the
                // ones ExportTable writes.
                thisApplication.StatusBar = false;
                thisApplication.Cursor = XlMousePointer.xlDefault;
            }
        }
        #endregion

        #region Clipboard handling
        /// <summary>
        /// Execute reaches a method like this when a Commands value has the same name, ignoring
        /// case. Excel's own command runs first; when the selection is a range, ClipboardManager
        /// also places it on the clipboard, relying on _Selection.
        /// </summary>
        private void CutMolecule()
        {
            ClassFactory.ThisApplication.RunExecute(5003, 0);
            if (SelectionIsRange())
            {
                ClipboardManager.CopyToClipboard(_Selection);
            }
        }

        /// <summary>
        /// Same sequence as CutMolecule with a different application command id.
        /// </summary>
        private void CopyMolecule()
        {
            ClassFactory.ThisApplication.RunExecute(5002, 0);
            if (SelectionIsRange())
            {
                ClipboardManager.CopyToClipboard(_Selection);
            }
        }

        // Paste
        private void PasteMolecule()
        {
            // Pastes in one of three ways, chosen by the clipboard formats present: the add-in's
            // table format, a single ChemDraw structure, or anything else. The first two record
            // undo and redo range states around the paste; the last records none.
            UndoRedoState undoRedoState = null;
            try
            {
                undoRedoState = new UndoRedoState(Commands.PasteMolecule.ToString(), LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.UndoStr_PasteMolecule);
                // A clipboard filled by a cut in Excel makes this a move, which changes where the
                // redo state is read from and skips the comment fix-up below.
                bool pasteAsReplace = (ClassFactory.ThisApplication.CutCopyMode == XlCutCopyMode.xlCut);
                Microsoft.Office.Interop.Excel.Range rangeToPaste = ClassFactory.ThisApplication.Selection as Microsoft.Office.Interop.Excel.Range;
                // The table branch pastes cell data through ClipboardManager, then lets Excel
                // paste the pictures that belong to it.
                if (ClipboardManager.IsClipboardFormatAvailable((UInt32)ClipboardManager.Formats.CDXLTableFormatIdentifier))
                {
                    ClipboardManager.CDXLTableContent[,] pastedTable = ClipboardManager.GetCDXLTable();
                    // Expand the selected range to accomodate for pasted table
                    rangeToPaste = rangeToPaste.Expand(pastedTable.GetLength(0) - 1, pastedTable.GetLength(1) - 1);
                    undoRedoState.UndoState.SaveRangeState(rangeToPaste);
                    ClipboardManager.PasteFromClipboard(rangeToPaste);
                    // Picture counts before and after the sheet paste identify the new pictures:
                    // they are the items numbered picturesBefore + 1 to picturesAfter.
                    Microsoft.Office.Interop.Excel.Pictures pictures = _ActiveSheet.Pictures(Type.Missing) as Microsoft.Office.Interop.Excel.Pictures;
                    int picturesBefore = pictures.Count;
                    // Excel's paste selects the pasted cells, which the cut case reads back as the
                    // range to save.
                    _ActiveSheet.Paste(Type.Missing, Type.Missing);
                    if (pasteAsReplace)
                    {
                        rangeToPaste = ClassFactory.ThisApplication.Selection as Microsoft.Office.Interop.Excel.Range;
                        // For a cut, the area Excel pasted into is also saved as undo state,
                        // passing true as the second argument, since it differs from the expanded
                        // range saved above.
                        undoRedoState.UndoState.SaveRangeState(rangeToPaste, true);
                    }
                    int picturesAfter = (_ActiveSheet.Pictures(Type.Missing) as Microsoft.Office.Interop.Excel.Pictures).Count;
                    // Structure pictures that arrived with the paste are linked to their cells:
                    // each new picture whose top-left cell holds structure comment data gets its
                    // name written back into that data.
                    if (picturesAfter - picturesBefore != 0)
                    {
                        // Walks from the last new picture down to the first new one; earlier
                        // pictures are not visited.
                        for (int pictureIndex = picturesAfter; pictureIndex > picturesBefore; pictureIndex--)
                        {
                            Microsoft.Office.Interop.Excel.Picture picture = pictures.Item(pictureIndex) as Microsoft.Office.Interop.Excel.Picture;
                            CellData pictureCellData = Globals.GetCellData(picture.TopLeftCell);
                            if (pictureCellData.IsCDXLComment)
                            {
                                Globals.SetCellData(picture.TopLeftCell, pictureCellData.Text, picture.Name, pictureCellData.Data);
                            }
                        }
                    }
                    else if (false == pasteAsReplace)
                    {
                        // With no new pictures and not a cut, the pasted cells keep their
                        // structure data but have the picture name cleared, passing null in place
                        // of a name.
                        foreach (Microsoft.Office.Interop.Excel.Range pastedCell in rangeToPaste)
                        {
                            if (null != pastedCell.Comment)
                            {
                                CellData pastedCellData = Globals.GetCellData(pastedCell);
                                if (pastedCellData.IsCDXLComment)
                                {
                                    Globals.SetCellData(pastedCell, pastedCellData.Text, null, pastedCellData.Data);
                                }
                            }
                        }
                    }
                    // The redo state is taken after all cell data is rewritten, so redo restores
                    // the linked names.
                    undoRedoState.RedoState.SaveRangeState(rangeToPaste);
                }
                else if (ClipboardManager.IsClipboardFormatAvailable((UInt32)ClipboardManager.Formats.CDIFFormatIdentifier))
                {
                    // Only the active cell is written below, but the whole selection is saved so
                    // undo covers it.
                    undoRedoState.UndoState.SaveRangeState(rangeToPaste);
                    IntPtr data = IntPtr.Zero;
                    ClipboardMol clipMol = null;
                    try
                    {
                        // Plain text on the clipboard takes priority over the structure format and
                        // is written as the cell value.
                        if (Clipboard.ContainsText(TextDataFormat.Text))
                        {
                            this._ActiveCell.Value2 = Clipboard.GetText(TextDataFormat.Text);
                        }
                        else
                        {
                            // The structure bytes are copied into unmanaged memory because
                            // ClipboardMol is built from a pointer; the finally block frees that
                            // memory and releases the object on every path.
                            MemoryStream strm = Clipboard.GetData("ChemDraw Interchange Format") as MemoryStream;
                            if (strm != null)
                            {
                                byte[] cdxml = new byte[strm.Length];
                                strm.Read(cdxml, 0, (int)strm.Length);
                                data = Marshal.AllocHGlobal(cdxml.Length);
                                Marshal.Copy(cdxml, 0, data, cdxml.Length);
                                clipMol = new ClipboardMol(data);
                                byte[] formatFlags;
                                // An empty formula is treated as an invalid structure: the user is
                                // warned and no picture or text is added.
                                string formula = clipMol.GetFormulaWithFormatting(out formatFlags);
                                if (!string.IsNullOrEmpty(formula))
                                {
                                    AddPicture(_ActiveSheet, cdxml, _ActiveCell, formula);
                                    this._ActiveCell.Value2 = formula;
                                    FormatFormulaWithFlags(_ActiveCell, formatFlags);
                                }
                                else
                                {
                                    MessageBox.Show(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.Msg_NotValidStructure,
                                        LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.MsgBoxTitle,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // data stays IntPtr.Zero when the text path was taken or no stream was
                        // found, so nothing is freed then.
                        if (IntPtr.Zero != data)
                        {
                            Marshal.FreeHGlobal(data);
                        }
                        if (null != clipMol)
                        {
                            clipMol.Release();
                        }
                    }
                    undoRedoState.RedoState.SaveRangeState(rangeToPaste);
                }
                else
                {
                    // Any other clipboard content goes to Excel's normal paste.
                    string[] formats = System.Windows.Forms.Clipboard.GetDataObject().GetFormats();
                    if (null != formats && formats.Length > 0)
                    {
                        // Nulling the state makes the finally block skip the undo manager for this
                        // paste.
                        undoRedoState = null; // No need to save state for pasting arbitrary content
                        _ActiveSheet.Paste(Type.Missing, Type.Missing);
                    }
                }
            }
            finally
            {
                // The state built here is pushed into the undo manager directly, then the redo
                // pointer is reset as in Execute.
                if (null != undoRedoState)
                {
                    ClassFactory.CommandHandler.UndoRedoManager.CurrentState = undoRedoState;
                    ClassFactory.CommandHandler.UndoRedoManager.SaveState();
                    ClassFactory.CommandHandler.UndoRedoManager.ResetLastRedo();
                }
            }
        }

        /// <summary>
        /// Pastes a table stored under the "CS_Excel" clipboard format. It is turned into cells
        /// through Excel's text paste, and each encoded structure cell is then replaced by a
        /// numbered label with the structure stored as cell data. Headers are then formatted and
        /// columns sized.
        /// </summary>
        private void PasteFromCSTable()
        {
            if (Clipboard.ContainsData("CS_Excel"))
            {
                // ScreenUpdating is left off here; Execute turns it back on when the command
                // finishes.
                ClassFactory.ThisApplication.ScreenUpdating = false;

                MemoryStream strm = Clipboard.GetData("CS_Excel") as MemoryStream;
                if (strm != null)
                {
                    // The whole stream is read from its current position, with one buffer the size
                    // of the stream.
                    byte[] cs_excelData = new byte[strm.Length];
                    strm.Read(cs_excelData, 0, cs_excelData.Length);

                    object oldClipboardData = Clipboard.GetData(DataFormats.Text);
                    // The bytes are decoded with the system's default code page and placed on the
                    // clipboard as text, so Excel's paste splits them into cells; the earlier text
                    // content is put back right after.
                    string csExcel = System.Text.Encoding.Default.GetString(cs_excelData);
                    Clipboard.SetData(DataFormats.Text, csExcel);
                    _ActiveSheet.Paste(Type.Missing, Type.Missing);
                    Clipboard.SetData(DataFormats.Text, oldClipboardData);

                    Microsoft.Office.Interop.Excel.Range csTable = ClassFactory.ThisApplication.Selection as Microsoft.Office.Interop.Excel.Range;
                    if (csTable != null)
                    {
                        // Both header lookups scan the pasted table's first row from its first
                        // column; GetColumnIndex returns 0 when a header is absent.
                        int startColumn = GetColumnIndex(_ActiveSheet, LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.StructurePrefix, csTable.Row, csTable.Column);
                        int formulaColumn = GetColumnIndex(_ActiveSheet, "Formula", csTable.Row, csTable.Column);
                        Microsoft.Office.Interop.Excel.Range wCell = null;
                        int row = csTable.Row + 1;
                        int molIndex = 1;
                        // Data rows start one below the header row and end on the table's last
                        // row. Example: a 4-row selection at row 10 visits rows 11 to 13.
                        for (; row <= csTable.Row + csTable.Rows.Count - 1; row++)
                        {
                            wCell = _ActiveSheet.Cells[row, startColumn] as Microsoft.Office.Interop.Excel.Range;
                            string base64Cdx = wCell.Value2 as string;
                            // The first five characters of the cell text are dropped before
                            // decoding; any other text layout makes the decode throw, ending the
                            // command through Execute's catch.
                            ClipboardMol clipMol = new ClipboardMol(Convert.FromBase64String(base64Cdx.Substring(5, base64Cdx.Length - 5))); // "_X1-{Base64cdx}-"
                            string cdxFileName = clipMol.WriteToDisk();
                            // molIndex rises only when a file was written, so labels stay
                            // consecutive among successful rows. Example: rows 11 to 13 with row
                            // 12 failing give labels ending 1 for row 11 and 2 for row 13, and row
                            // 12 keeps its encoded text.
                            if (!string.IsNullOrEmpty(cdxFileName))
                            {
                                // The label is written as the cell value and stored again as the
                                // cell data text, with the CDX read back from the temporary file.
                                wCell.Value2 = LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.StructurePrefix + molIndex.ToString();
                                byte[] cdx = Globals.GetCDXFromFile(cdxFileName);
                                Globals.SetCellData(wCell, LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.StructurePrefix + (molIndex++).ToString(), null, cdx);
                                if (System.IO.File.Exists(cdxFileName))
                                {
                                    System.IO.File.Delete(cdxFileName);
                                }
                            }
                            // Released for every row, including rows whose file could not be
                            // written.
                            clipMol.Release();

                            // Formula cells are formatted only when the header was found and the
                            // AutoFormatFormulaColumn setting is on.
                            if (formulaColumn > 0 && Properties.Settings.Default.AutoFormatFormulaColumn)
                            {
                                wCell = _ActiveSheet.Cells[row, formulaColumn] as Microsoft.Office.Interop.Excel.Range;
                                FormatFormulaColumn(wCell);
                            }
                        }
                        // The autoformat style comes from the TableHeaderFormatStyle setting, cast
                        // to XlRangeAutoFormat.
                        csTable.AutoFormat((XlRangeAutoFormat)Properties.Settings.Default.TableHeaderFormatStyle, Type.Missing, Type.Missing, Type.Missing, true);
                        // Each column is fitted once with wrapping off, then wrapping is switched
                        // on and the column fitted again.
                        foreach (Microsoft.Office.Interop.Excel.Range columnData in csTable.Columns)
                        {
                            columnData.EntireColumn.WrapText = false;
                            columnData.EntireColumn.AutoFit();
                            columnData.EntireColumn.WrapText = true;
                            columnData.EntireColumn.AutoFit();
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The three copy-as commands differ only in the CopyAsOption passed to CopyAs.
        /// </summary>
        private void CopyAsSMILES()
        {
            CopyAs(CopyAsOption.SMILES);
        }

        private void CopyAsInChi()
        {
            CopyAs(CopyAsOption.InChi);
        }

        private void CopyAsInChiKey()
        {
            CopyAs(CopyAsOption.InChiKey);
        }

        /// <summary>
        /// Finds a column by its header text. It returns the first column at or after
        /// startColumnIndex in the given row whose displayed text equals columnName, or 0 when none
        /// does.
        /// </summary>
        internal int GetColumnIndex(Microsoft.Office.Interop.Excel.Worksheet worksheet, string columnName, int rowIndex, int startColumnIndex)
        {
            int result = 0;
            Microsoft.Office.Interop.Excel.Range wCell = null;
            // A miss reads every cell up to the worksheet's last column.
            for (int columnIndex = startColumnIndex; columnIndex <= worksheet.Columns.Count; columnIndex++)
            {
                wCell = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[rowIndex, columnIndex];
                // string.Compare is case-sensitive and compares the displayed Text, not the stored
                // value, so a header shown with different case or formatting is not found.
                if (string.Compare(wCell.Text.ToString(), columnName) == 0)
                {
                    return wCell.Column;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts the active cell's stored structure to InChI, InChIKey or SMILES and puts the
        /// result on the clipboard as text. The structure bytes are copied to unmanaged memory for
        /// ClipboardMol, and the finally block frees that memory and releases the object on every
        /// return path.
        /// </summary>
        private void CopyAs(CopyAsOption option)
        {
            IntPtr data = IntPtr.Zero;
            ClipboardMol clipMol = null;
            try
            {
                // A cell without structure data only writes a trace line; the clipboard is left
                // unchanged.
                CellData cellData = Globals.GetCellData(_ActiveCell);
                if (null != cellData.Data)
                {
                    data = Marshal.AllocHGlobal(cellData.Data.Length);
                    Marshal.Copy(cellData.Data, 0, data, cellData.Data.Length);
                    clipMol = new ClipboardMol(data);
                    string textOutput = null;
                    if (CopyAsOption.InChi == option)
                    {
                        textOutput = clipMol.GetInChi();
                    }
                    else if (CopyAsOption.InChiKey == option)
                    {
                        textOutput = clipMol.GetInChiKey();
                    }
                    else if (CopyAsOption.SMILES == option)
                    {
                        textOutput = clipMol.GetSMILESString();
                    }
                    else
                    {
                        Trace.WriteLine("CopyAs> Invalid option specified: " + option);
                        return;
                    }

                    // Clipboard.SetText throws on a null or empty string, so a conversion that
                    // yields nothing ends in Execute's catch with the clipboard untouched.
                    System.Windows.Forms.Clipboard.SetText(textOutput, TextDataFormat.Text);
                }
                else
                {
                    Trace.WriteLine("CopyAs> There is no data in cell to copy");
                    return;
                }
            }
            finally
            {
                if (IntPtr.Zero != data)
                {
                    Marshal.FreeHGlobal(data);
                }
                if (null != clipMol)
                {
                    clipMol.Release();
                }
            }
        }

        /// <summary>
        /// Applies per-character format flags to a formula in a Word cell. Index i walks
        /// formatFlags while rangeIndex walks Word's 1-based Characters, so each flag lands on the
        /// next character of the formula text.
        /// </summary>
        private void FormatWordCellFormula(Microsoft.Office.Interop.Word.Range wCell, byte[] formatFlags)
        {
            int i = 0;

            int rangeIndex = 1;
            // The loop ends when every flag is used; characters beyond the last flag keep their
            // formatting.
            while (i < formatFlags.Length)
            {
                Microsoft.Office.Interop.Word.Range characterRange = wCell.Characters[rangeIndex];
                // Carriage return and line feed characters are passed over without using up a
                // flag. Example: "C6" with flags Normal, Subscript gives "C" normal and "6"
                // subscript even if a line break sits between them.
                if (!(characterRange.Text == "\r") && !(characterRange.Text == "\n"))
                {
                    byte formatValue = formatFlags[i];
                    switch (formatValue)
                    {
                        case (byte)FormatFlags.Normal:
                            // Normal clears both script settings and resets the colour, since Word
                            // keeps formatting from earlier passes.
                            characterRange.Font.Subscript = characterRange.Font.Superscript = 0;
                            characterRange.Font.Color = 0;
                            break;
                        case (byte)FormatFlags.Subscript:
                            // Word's COM font properties use -1 for true.
                            characterRange.Font.Subscript = -1;
                            break;
                        case (byte)FormatFlags.Superscript:
                            characterRange.Font.Superscript = -1;
                            break;
                        case (byte)FormatFlags.Greyed:
                            characterRange.Font.Color = (WdColor)0x808080;
                            break;
                        default:
                            break;
                    }
                    i++;
                }
                rangeIndex++;
            }
        }

        /// <summary>
        /// Word's largest table.
        /// </summary>
        private const int WordMaxTableRows = 32767, WordMaxTableColumns = 63;
        /// <summary>
        /// ProgID given to AddOLEObject in CopyAsWordTable, so each structure is embedded as an
        /// object of this class built from the temporary .cdx file.
        /// </summary>
        private const string ChemDrawDocumentProgId = "ChemDraw.Document.6.0";

        // Copy As Word Table
        /// <summary>
        /// Copies the table around the selection (its field-name row, then the selected rows that are
        /// not hidden) to the clipboard as a Word table: text cells as text, formulas formatted, and
        /// structures as embedded ChemDraw objects or bitmaps, as the CopyToMSWordAs setting says.
        /// </summary>
        private void CopyAsWordTable()
        {
            // Without a range selection the command does nothing.
            if (false == SelectionIsRange())
            {
                return;
            }
            Microsoft.Office.Interop.Excel.Range table = GetTable();
            if (null == table)
            {
                MessageBox.Show(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.Msg_SelectionNotInTable, LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // As in ExportTable, rows and columns are capped at the used range.
            Microsoft.Office.Interop.Excel.Range usedRange = _ActiveSheet.UsedRange;
            // Counts are capped where the used range ends. Example: a table starting at row 5 with
            // 1000 rows and a used range covering rows 1 to 20 gives min(1000, 1 + 20 - 5) = 16
            // rows, rows 5 to 20.
            int rowCount = Math.Min(table.Rows.Count, usedRange.Row + usedRange.Rows.Count - table.Row);
            int columnCount = Math.Min(table.Columns.Count, usedRange.Column + usedRange.Columns.Count - table.Column);
            // A single selected cell exports the whole table; otherwise only rows that meet the
            // selection's entire rows are taken.
            bool wholeTable = MethodExtensions.GetCountLarge(_Selection.Cells) == 1;
            // Table row 1, the field-name row, is always included and is not checked for height or
            // selection.
            List<int> rows = new List<int> { 1 };
            for (int row = 2; row <= rowCount; row++)
            {
                Microsoft.Office.Interop.Excel.Range rowRange = _ActiveSheet.get_Range(table.Cells[row, 1], table.Cells[row, columnCount]);
                // A height of 0 marks a hidden or filtered row, which is skipped.
                if ((double)rowRange.Height != 0.0 && (wholeTable || null != ClassFactory.ThisApplication.Intersect(rowRange, _Selection.EntireRow)))
                {
                    rows.Add(row);
                }
            }
            // The limits are checked against the rows actually chosen, so a large table with a
            // small selection can still be copied.
            if (rows.Count > WordMaxTableRows || columnCount > WordMaxTableColumns)
            {
                MessageBox.Show(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.Msg_WordTableLimitExceeded, LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            OperationEventArgs progress = new OperationEventArgs(rows.Count, LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs.ProgressDisplayIcon.Export2Word, LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.Msg_Export2Word);
            OperationInit(this, progress);
            // The CopyToMSWordAs setting selects bitmaps or embedded ChemDraw objects for every
            // structure cell in this run.
            bool asBitmap = (optCopyToMSWordAs)LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.CopyToMSWordAs == optCopyToMSWordAs.Bitmap;
            // The formula column is recognised by the second comma-separated entry of
            // TableHeaderText.
            string formulaHeader = LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.TableHeaderText.Split(',')[1];
            // One temporary file is reused for every structure, overwritten each time, and deleted
            // in finally.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + (asBitmap ? ".bmp" : ".cdx"));
            Microsoft.Office.Interop.Word.Application wordApp = new Microsoft.Office.Interop.Word.Application();
            Microsoft.Office.Interop.Word.Document document = null;
            try
            {
                document = wordApp.Documents.Add();
                // The Word table spans the whole new document, with one Word row per chosen Excel
                // row, in order.
                Microsoft.Office.Interop.Word.Table wTable = document.Tables.Add(document.Range(), rows.Count, columnCount);
                for (int i = 0; i < rows.Count; i++)
                {
                    // The row's structure gives the format flags of its formula cells.
                    byte[] structure = null;
                    // structure keeps the last structure seen in this row, so only formula columns
                    // to the right of a structure column can be formatted.
                    for (int column = 1; column <= columnCount; column++)
                    {
                        Microsoft.Office.Interop.Excel.Range cell = (Microsoft.Office.Interop.Excel.Range)table.Cells[rows[i], column];
                        Microsoft.Office.Interop.Word.Range wCell = wTable.Cell(i + 1, column).Range;
                        CellData cellData = Globals.GetCellData(cell);
                        if (cellData.IsCDXLComment && null != cellData.Data)
                        {
                            structure = cellData.Data;
                            // For bitmaps the CDX is converted through Globals.ConvertUsingCDAX; a
                            // null result marks a problem structure and leaves that Word cell
                            // empty.
                            byte[] picture = asBitmap ? Globals.ConvertUsingCDAX("chemical/x-cdx", structure, "image/bmp").Data as byte[] : structure;
                            if (null == picture)
                            {
                                _problemStructureExists = true;
                                continue;
                            }
                            // Word reads the picture or object from the file, so the file is
                            // written before each insert.
                            File.WriteAllBytes(file, picture);
                            if (asBitmap)
                                wCell.InlineShapes.AddPicture(file);
                            else
                                wCell.InlineShapes.AddOLEObject(ChemDrawDocumentProgId, file);
                        }
                        else
                        {
                            wCell.Text = cell.Text as string;
                            byte[] formatFlags;
                            // Flags are applied only when the column header is the formula header
                            // and the cell's text equals the formula recomputed from the row's
                            // structure, so an edited formula is copied as plain text.
                            if (null != structure && formulaHeader == ((Microsoft.Office.Interop.Excel.Range)table.Cells[1, column]).Text as string
                                && cell.Text as string == GetFormulaFromClipboardMol(structure, out formatFlags))
                                FormatWordCellFormula(wCell, formatFlags);
                        }
                    }
                    progress.ProcessedCount = i + 1;
                    OperationProgress(this, progress);
                    // A cancel returns before the table is copied, leaving the clipboard as it
                    // was; the finally block still closes Word.
                    if (progress.Cancel)
                    {
                        return;
                    }
                }
                // The table is copied while the document is open; the document is then closed
                // without saving.
                wTable.Range.Copy();
            }
            finally
            {
                // File.Delete does nothing when the file was never written, as happens when no
                // structure was exported.
                File.Delete(file);
                if (null != document)
                {
                    document.Close(false);
                }
                wordApp.Quit(false);
                Marshal.ReleaseComObject(wordApp);
            }
        }

        // Export Table
        private void ExportTable()
        {
            string fileName = string.Empty;
            Microsoft.Office.Interop.Excel.Range currentSelection = null;
            TableWriter tableWriter;
            // An external call passes the file name, the range address to select and the worksheet
            // in _ExternalCallArgs[0], [1] and [2]; the user's current selection is kept and
            // restored in finally.
            if (_ExternalCall)
            {
                fileName = (string)_ExternalCallArgs[0];
                _ActiveSheet = (Microsoft.Office.Interop.Excel.Worksheet)ClassFactory.ThisApplication.Worksheets[_ExternalCallArgs[2]];
                currentSelection = ClassFactory.ThisApplication.Selection as Microsoft.Office.Interop.Excel.Range;
                _ActiveSheet.get_Range(_ExternalCallArgs[1], Type.Missing).Select();
            }
            else
            {
                // Cancelling the dialog returns before a writer is created.
                using (SaveFileDialog fileDialog = new SaveFileDialog())
                {
                    fileDialog.Filter = LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.ExportTableFilter;
                    if (System.Windows.Forms.DialogResult.Cancel == fileDialog.ShowDialog())
                    {
                        return;
                    }
                    fileName = fileDialog.FileName;
                }
            }

            // The writer is chosen from the file name and released in finally on every later path.
            tableWriter = TableWriter.GetTableWriter(fileName);
            try
            {
                Microsoft.Office.Interop.Excel.Range fieldNamesRange = null;
                // The writer is initialised before the selection check, so a non-range selection
                // still leaves the writer created and then released.
                tableWriter.Init(fileName);
                if (false == SelectionIsRange())
                {
                    return;
                }
                ClassFactory.ThisApplication.ScreenUpdating = false;
                Microsoft.Office.Interop.Excel.Range table = null;
                table = GetTable();
                fieldNamesRange = _ActiveSheet.get_Range(table.Cells[1, 1], table.Cells[1, table.Columns.Count]);
                // When the first header cell reads UseColumnText, the first column is dropped from
                // both the table and the field-name row.
                if (((Microsoft.Office.Interop.Excel.Range)fieldNamesRange.Cells[1, 1]).Text.ToString().Equals(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.UseColumnText))
                {
                    table = _ActiveSheet.get_Range(table.Cells[1, 2], table.Cells[table.Rows.Count, table.Columns.Count]);

                    // Now reassign the fieldNamesRange
                    fieldNamesRange = _ActiveSheet.get_Range(table.Cells[1, 1], table.Cells[1, table.Columns.Count]);
                }
                Microsoft.Office.Interop.Excel.Range rowRange;
                // Any selection larger than one cell narrows the table; a single cell keeps the
                // whole table from GetTable.
                if (_Selection.Columns.Count > 1 || _Selection.Rows.Count > 1 || _Selection.Areas.Count > 1)
                {
                    // Several areas are reduced to their bounding box, clamped so it starts no
                    // higher or further left than the table. Example: areas B5:C6 and E10:E12 give
                    // rows 5 to 12 and columns 2 to 5, B5:E12.
                    if (_Selection.Areas.Count > 1)
                    {
                        int minRow, minCol, maxRow, maxCol;
                        minRow = minCol = Int32.MaxValue;
                        maxRow = maxCol = 0;
                        foreach (Microsoft.Office.Interop.Excel.Range area in _Selection.Areas)
                        {
                            if (area.Row < minRow) minRow = area.Row;
                            if (area.Column < minCol) minCol = area.Column;
                            if (area.Row + area.Rows.Count - 1 > maxRow) maxRow = area.Row + area.Rows.Count - 1;
                            if (area.Column + area.Columns.Count - 1 > maxCol) maxCol = area.Column + area.Columns.Count - 1;
                        }
                        if (minCol < table.Column) minCol = table.Column;
                        if (minRow < table.Row) minRow = table.Row;

                        table = _ActiveSheet.get_Range(_ActiveSheet.Cells[minRow, minCol], _ActiveSheet.Cells[maxRow, maxCol]);
                    }
                    else
                    {
                        // A single multi-cell area is exported exactly as selected.
                        table = _Selection;
                    }
                }
                rowRange = null;
                Microsoft.Office.Interop.Excel.Range lastCell = null;
                // Row and column counts are capped by the used range's sizes only, not by its
                // position on the sheet.
                int usedRowCount = ((Microsoft.Office.Interop.Excel.Worksheet)ClassFactory.ThisApplication.ActiveSheet).UsedRange.Rows.Count;
                int rowCount;
                if (table.Rows.Count > usedRowCount)
                {
                    rowCount = usedRowCount;
                }
                else rowCount = table.Rows.Count;

                int usedColumnCount = ((Microsoft.Office.Interop.Excel.Worksheet)ClassFactory.ThisApplication.ActiveSheet).UsedRange.Columns.Count;
                int columnCount;
                if (table.Columns.Count > usedColumnCount)
                {
                    columnCount = usedColumnCount;
                }
                else columnCount = table.Columns.Count;

                ClassFactory.ThisApplication.StatusBar = LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.Msg_WritingTable;
                int recordCount = 0;
                Microsoft.Office.Interop.Excel.Range firstCell;
                // row is a sheet row number; subtracting table.Row and adding 1 turns it into the
                // 1-based index that table.Cells expects.
                for (int row = table.Row; row <= table.Row + rowCount - 1; row++)
                {
                    firstCell = (Microsoft.Office.Interop.Excel.Range)table.Cells[row - table.Row + 1, 1]; // Offset
                    lastCell = (Microsoft.Office.Interop.Excel.Range)table.Cells[row - table.Row + 1, table.Columns.Count]; // Offset
                    rowRange = ClassFactory.ThisApplication.get_Range(firstCell, lastCell);
                    // Only multi-area selections filter rows here; the bounding box above may
                    // include rows between the areas.
                    if (RowIsSelected(rowRange))
                    {
                        string firstCellText = ((Microsoft.Office.Interop.Excel.Range)table.Cells[row - table.Row + 1, 1]).Text as string; // Offset
                        // A row whose first cell equals StructurePrefix, ignoring case, becomes
                        // the field-name row for the rows after it and is not exported.
                        if (!string.IsNullOrEmpty(firstCellText) && firstCellText.ToLower().Equals(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.StructurePrefix.ToLower()))
                        {
                            fieldNamesRange = rowRange;
                            continue;
                        }
                        else if ((double)rowRange.Height != 0.0)
                        {
                            // Each visible row starts a record with the first cell's structure
                            // data; the cell text is passed as the comment only when that cell
                            // holds structure comment data.
                            LanveTec.EvneRex.ChemDrawExcelAddIn.CellData cellData = Globals.GetCellData((Microsoft.Office.Interop.Excel.Range)rowRange.Cells[1, 1]);
                            tableWriter.WriteMolecule(cellData.Data, cellData.IsCDXLComment ? firstCellText : string.Empty, LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.MDLStructureComment);
                            recordCount++;
                            string fieldName = string.Empty;
                            string fieldValue = string.Empty;
                            for (int column = table.Column; column <= table.Column + columnCount - 1; column++)
                            {
                                // Field names are looked up by sheet column relative to
                                // fieldNamesRange, so values stay aligned with their headers even
                                // when the table was narrowed to a selection.
                                fieldName = ((Microsoft.Office.Interop.Excel.Range)fieldNamesRange.Cells[1, column - fieldNamesRange.Column + 1]).Text as string;
                                // The structure column is skipped, since its content was written
                                // as the molecule.
                                if (!fieldName.ToLower().Equals(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.StructurePrefix.ToLower()))
                                {
                                    fieldValue = ((Microsoft.Office.Interop.Excel.Range)table.Cells[row - table.Row + 1, column - table.Column + 1]).Text as string; // Offset
                                    tableWriter.WriteField(fieldName, fieldValue);
                                }
                            }
                            tableWriter.EndRecord();
                            ClassFactory.ThisApplication.StatusBar = string.Format(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.Msg_ReadingMolecule, row);
                            // COM references are released only for rows that were written; skipped
                            // rows keep theirs.
                            Marshal.ReleaseComObject(firstCell);
                            Marshal.ReleaseComObject(lastCell);
                            Marshal.ReleaseComObject(rowRange);
                        }
                    }
                }
                // The no-records message is shown only to an interactive user; an external caller
                // reads the count instead.
                if (0 == recordCount && false == _ExternalCall)
                {
                    System.Windows.Forms.MessageBox.Show(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.Msg_NoRecordsExported,
                                LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Resources.MsgBoxTitle,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                }
                if (_ExternalCall)
                {
                    _ExternalCallReturnVals = new object[] { recordCount };
                }
                // Restores the selection this command started with; after an external call, the
                // finally block then reselects the user's earlier range.
                _Selection.Select();
            }
            finally
            {
                if (null != tableWriter)
                {
                    tableWriter.Release();
                }
                if (null != currentSelection)
                {
                    currentSelection.Select();
                }
            }
        }

        /// <summary>
        /// Tells whether a table row belongs to the selection. With one area it always returns
        /// true, since the table was already narrowed to that area; with several, a row matches
        /// when any area contains the same sheet row, whatever its columns.
        /// </summary>
        private bool RowIsSelected(Microsoft.Office.Interop.Excel.Range row)
        {
            if (_Selection.Areas.Count > 1)
            {
                foreach (object range in _Selection.Areas)
                {
                    foreach (Microsoft.Office.Interop.Excel.Range selectedRow in ((Microsoft.Office.Interop.Excel.Range)range).Rows)
                    {
                        if (row.Row == selectedRow.Row)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            return true;
        }

        private void ImportCFList()
        {
            // Sheets marked as MasterReactant use the combinatorial hitlist import; all others go
            // to ImportCFListInternal with the DoDirectImportOfCFDB setting.
            if (_ActiveSheet.GetCdxlProperty().SheetType == LanveTec.EvneRex.ChemDrawExcelAddIn.EvneRexSheetType.MasterReactant)
            {
                CombiImportCFHitlist();
            }
            else
            {
                ImportCFListInternal(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.DoDirectImportOfCFDB);
            }
        }
    }
}
