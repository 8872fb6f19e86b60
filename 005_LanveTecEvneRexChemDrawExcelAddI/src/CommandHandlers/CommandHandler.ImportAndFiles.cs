/*
 * Imports chemical structure records into the active worksheet, either from a running ChemFinder
 * document or from SDF and ChemFinder files, and loads or saves a single structure between a cell
 * and a file. ImportCFListInternal and LoadFile choose a reader and pass it to DisplayRecords. The
 * reader is either ChemFinderReader reading directly, or SDFReader reading an SDF export.
 * DisplayRecords writes a header row and one row per record near _ActiveCell, adding pictures and
 * field values. The fields _ActiveSheet and _ActiveCell are shared by every path; external-call
 * paths set them from _ExternalCallArgs before any work starts. Progress goes through
 * OperationInit and OperationProgress, and CheckAndClearArea can undo a cancelled import.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using ExcelInterop = Microsoft.Office.Interop.Excel;
using System.Xml.Linq;
using LanveTec.EvneRex.ChemDrawExcelAddIn.FileReader;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs;
using LanveTec.EvneRex.ChemDrawExcel.LibChemDrawWrapper;
using LanveTec.EvneRex.ChemDrawExcelAddIn.UndoRedoClasses;
using ChemFinder = LanveTec.EvneRex.Interop.ChemFinder;
using LanveTec.EvneRex.Interop.MolServer;
using LanveTec.EvneRex.Interop.CoreChemistry;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers
{
    internal partial class CommandHandler
    {
        #region ChemDraw Command Handlers

        /// <summary>
        /// On a master reactant sheet the import always reads ChemFinder directly and then adds a
        /// use column. Other sheets read directly or through an SDF export, depending on the
        /// DoDirectImportOfCFDB setting.
        /// </summary>
        private void CombiImportCFHitlist()
        {
            if (_ActiveSheet.GetCdxlProperty().SheetType == EvneRexSheetType.MasterReactant)
            {
                // DisplayRecords anchors its output at _ActiveCell, so on master reactant sheets
                // the import always lands at row 4, column 2, whatever the user had selected.
                _ActiveCell = ClassFactory.ThisApplication.Cells[4, 2] as ExcelInterop.Range;
                _ActiveCell.Select();
                int importedRecordCount = ImportCFListInternal(true);
                if (importedRecordCount > 0)
                {
                    // Called only when at least one record was imported, so a declined, empty or
                    // unavailable import adds no use column.
                    AddUseColumn(importedRecordCount);
                }
            }
            else
            {
                ImportCFListInternal(LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.DoDirectImportOfCFDB);
            }
        }

        /// <summary>
        /// Returns the number of imported records. Returns 0 when ChemFinder or its document is
        /// unavailable, when the document has no records, or when the user declines the import.
        /// Master reactant sheets must reuse the ChemFinder instance stored in _CFSearchMap under
        /// the sheet's reactant index. Other sheets attach to whatever ChemFinder instance is
        /// running.
        /// </summary>
        private int ImportCFListInternal(bool doDirectImport)
        {
            int importedRecordCount = 0;

            ChemFinder.Application cfApp = null;

            ChemFinder.Document cfdoc = null;
            ChemFinder.Recordset record = null;
            bool isMasterReactant = _ActiveSheet.GetCdxlProperty().SheetType == EvneRexSheetType.MasterReactant;
            // Per-workbook data is looked up by the active workbook's name; it holds the map of
            // ChemFinder instances keyed by reactant index.
            WorkbookData wbData = ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name];
            try
            {
                if (isMasterReactant)
                {
                    int reactantIndex = _ActiveSheet.GetCdxlProperty().ReactantIndex;
                    if (wbData._CFSearchMap.ContainsKey(reactantIndex))
                    {
                        // An instance that is no longer visible is routed into the same catch as
                        // one that throws on access. Either way it counts as gone: it is removed
                        // from the map, released, the user is warned, and the method returns 0.
                        try
                        {
                            cfApp = wbData._CFSearchMap[reactantIndex];
                            if (!cfApp.Visible)
                                throw new InvalidComObjectException();
                        }
                        catch
                        {
                            wbData._CFSearchMap.Remove(reactantIndex);
                            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cfApp);
                            MessageBox.Show(Resources.Msg_SearchHitsNotAvailable, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return 0;
                        }
                    }
                    else
                    {
                        MessageBox.Show(Resources.Msg_SearchHitsNotAvailable, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return 0;
                    }
                }
                // Reached only for non-master sheets, since master sheets either set cfApp or have
                // already returned. GetActiveObject throws a COMException when no instance is
                // registered under this ProgID, and the catch below handles that.
                if (cfApp == null)
                    cfApp = (ChemFinder.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("ChemFinder22.Application");
            }
            catch (Exception ex)
            {
                if (ex is COMException)	//Object not available, prompt user to launch it
                {
                    // If the user agrees, a new visible ChemFinder instance is started, but this
                    // call still returns 0 without importing. Any exception other than
                    // COMException propagates to the caller.
                    if (DialogResult.Yes == MessageBox.Show(Resources.Msg_RunChemFinder, Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Information))
                    {
                        MessageBox.Show(Resources.Msg_AfterChemFinderLoad, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        cfApp = new ChemFinder.Application();
                        cfApp.Visible = true;
                    }
                    return 0;
                }
                else
                {
                    throw;
                }
            }
            cfdoc = cfApp.ActiveDocument;
            // The recordset is read only when a document exists, so the zero-record check below
            // never runs on a null document.
            record = cfdoc == null ? null : cfdoc.Recordset;
            if (cfdoc == null)
            {
                MessageBox.Show(Resources.Msg_NoDocument, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (record.RecordCount == 0)
            {
                MessageBox.Show(Resources.Msg_NoRecords, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                try
                {
                    // The confirmation text is formatted with the record count as its first
                    // argument.
                    string message = string.Format(Resources.Msg_ConfirmImportCFList, record.RecordCount);
                    if (DialogResult.Yes == MessageBox.Show(message, Resources.MsgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Information))
                    {
                        // Direct import reads the ChemFinder document through ChemFinderReader.
                        // The other path exports the document to an SDF file and reads that file
                        // with SDFReader.
                        if (doDirectImport)
                        {
                            using (ChemFinderReader chemFinderReader = new ChemFinderReader())
                            {
                                chemFinderReader.Init(cfdoc);
                                importedRecordCount = DisplayRecords(chemFinderReader, false);
                            }
                        }
                        else
                        {
                            using (SDFReader sdfFileReader = new SDFReader())
                            {
                                string filename = null;
                                // A fixed temp file name is reused, so any leftover file from an
                                // earlier import is deleted before Export writes a new one.
                                filename = Path.Combine(Path.GetTempPath(), "temp.sdf");
                                if (File.Exists(filename))
                                    File.Delete(filename);
                                // The current MOL/RXNfile export setting is saved into the CAL
                                // variable V1. The setting is then forced to 1 for this export,
                                // and the finally block restores it from $V1, so the user's
                                // ChemFinder setting survives even if Export throws.
                                cfdoc.ExecuteCALCommand("get V1 \"Form export\" \"MOL/RXNfile version\"");
                                try
                                {
                                    cfdoc.ExecuteCALCommand("set \"Form export\" \"MOL/RXNfile version\" 1");
                                    cfdoc.Export(filename);
                                }
                                finally
                                {
                                    cfdoc.ExecuteCALCommand("set \"Form export\" \"MOL/RXNfile version\" $V1");
                                }
                                sdfFileReader.Init(filename);
                                importedRecordCount = DisplayRecords(sdfFileReader, false);
                            }
                        }
                    }
                }
                finally
                {
                    // The recordset and document are always released. The application is released
                    // only on non-master sheets, because master reactant sheets keep their
                    // instance in _CFSearchMap for later imports.
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(record);
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cfdoc);
                    if (!isMasterReactant && cfApp != null)
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cfApp);
                }
            }

            return importedRecordCount;
        }

        /// <summary>
        /// Loads one structure file into _ActiveCell as a picture plus formula text, and records an
        /// undo/redo state. External calls pass the file name in argument 0, the cell address in
        /// argument 1 and the worksheet key in argument 2. A structure whose formula comes out
        /// empty is rejected as invalid.
        /// </summary>
        private void LoadMolecule()
        {
            String fileName = null;
            UndoRedoState undoState = new UndoRedoState("LoadMolecule", Resources.UndoStr_LoadMolecule);
            ClipboardMol data = null;

            if (_ExternalCall)
            {
                fileName = _ExternalCallArgs[0] as string;
                _ActiveSheet = ClassFactory.ThisApplication.Worksheets[_ExternalCallArgs[2]] as ExcelInterop.Worksheet;
                _ActiveCell = _ActiveSheet.Range[_ExternalCallArgs[1]];
            }
            else
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Filter = Resources.MoleculeLoadFilter;
                    dialog.Title = Resources.MolLoadDialogTitle;
                    if (DialogResult.Cancel == dialog.ShowDialog())
                        return;

                    fileName = dialog.FileName;
                }
            }

            try
            {
                byte[] foreignClipboardData = null;
                string foreignClipboardMessage = null;
                string formula = null;
                byte[] formulaFlags = null;

                // Lower-casing the extension lets ".WMF" match as well as ".wmf".
                String extension = Path.GetExtension(fileName).ToLower();
                if (extension == ".wmf")  //To make the code work for WMF file. WMF is not supported in ClipboardMol.ReadFrom...
                {
                    foreignClipboardData = fileName.GetCDXFromFile();
                    ReturnedData convertedData = Globals.ConvertUsingCDAX("image/x-wmf", foreignClipboardData, "chemical/x-cdx");
                    foreignClipboardData = (byte[])convertedData.Data;
                    foreignClipboardMessage = convertedData.Message as string;
                    formula = GetFormulaFromClipboardMol(foreignClipboardData, out formulaFlags);
                }
                else
                {
                    data = new ClipboardMol();
                    data.FillExtensionMimeMap();
                    foreignClipboardData = data.ReadFromFile(fileName, out foreignClipboardMessage);
                }
                if (foreignClipboardData != null)
                {
                    // data is non-null only on the non-WMF path, where the formula comes from
                    // ClipboardMol. The WMF path has already computed its formula from the
                    // converted CDX data.
                    if (data != null)	//Not WMF
                    {
                        formula = data.GetFormulaWithFormatting(out formulaFlags);
                    }

                    // An empty formula means the structure is not valid. Clearing the data here
                    // makes the write block below skip the cell.
                    if (string.IsNullOrEmpty(formula))
                    {
                        foreignClipboardData = null;
                        MessageBox.Show(Resources.Msg_NotValidStructure, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                else
                {
                    // The details text is appended only when the reader returned a message.
                    string reason = string.IsNullOrEmpty(foreignClipboardMessage)?string.Empty : Resources.Msg_Details + foreignClipboardMessage;
                    MessageBox.Show(Resources.Msg_LoadMoleculeError + reason, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                if (foreignClipboardData != null)
                {
                    // The undo snapshot is taken before the cell changes and the redo snapshot
                    // after it. The state is registered only when something was written, so failed
                    // loads leave the undo history untouched.
                    undoState.UndoState.SaveRangeState(_ActiveCell);

                    // With UseFileNameInLoadMolecule set, the cell shows the file name without its
                    // extension, and all formula formatting below is skipped.
                    if (LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.UseFileNameInLoadMolecule)
                        formula = Path.GetFileNameWithoutExtension(fileName);
                    AddPicture(_ActiveSheet, foreignClipboardData, _ActiveCell, formula);
                    _ActiveCell.Value2 = formula;
                    if (!LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.UseFileNameInLoadMolecule)
                    {
                        // Without flags and with AlwaysFormatFormula set, the whole cell is
                        // formatted. In every other case FormatFormulaWithFlags is called,
                        // including with null flags when that setting is off.
                        if (formulaFlags == null && LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.AlwaysFormatFormula)
                            FormatFormulaColumn(_ActiveCell);
                        else
                        {
                            FormatFormulaWithFlags(_ActiveCell, formulaFlags);
                        }
                    }

                    undoState.RedoState.SaveRangeState(_ActiveCell);
                    _undoRedoManager.CurrentState = undoState;
                }
            }
            finally
            {
                // The ClipboardMol is released in finally, so it is freed even if adding the
                // picture or formatting throws.
                if (data != null)
                    data.Release();
            }
        }

        /// <summary>
        /// Writes the structure stored in _ActiveCell to a file, choosing the format by extension.
        /// A .wmf file gets image bytes converted by CDAX, .mol and .rxn get MDL text (V3000 when
        /// requested), and any other extension goes through MolServer's Molecule.Write. failed
        /// stays true unless a file is written, and then prompt is shown. External calls pass the
        /// file name, cell, worksheet and a V3000 flag in arguments 0 to 3.
        /// </summary>
        private void SaveMolecule()
        {
            bool saveAsV3 = false;
            bool failed = true;

            String fileName = string.Empty;
            String prompt = Resources.Msg_SaveFailure;

            if (_ExternalCall)
            {
                fileName = _ExternalCallArgs[0] as string;
                saveAsV3 = (bool)_ExternalCallArgs[3];
                _ActiveSheet = ClassFactory.ThisApplication.Worksheets[_ExternalCallArgs[2]] as ExcelInterop.Worksheet;
                _ActiveCell = _ActiveSheet.Range[_ExternalCallArgs[1]];
            }
            else
            {
                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.Filter = Resources.MoleculeSaveFilter;
                    dialog.Title = Resources.MolSaveDialogTitle;
                    if (DialogResult.Cancel == dialog.ShowDialog())
                        return;

                    fileName = dialog.FileName;
                    // FilterIndex is 1-based. Entries 6 and 9 of the save filter choose V3000
                    // output.
                    saveAsV3 = dialog.FilterIndex == 6 || dialog.FilterIndex == 9;

                }
            }
            string extension = Path.GetExtension(fileName).ToLower();

            // A cell with no stored object name has nothing to save, so the method returns without
            // showing any message.
            CellData cellData = _ActiveCell.GetCellData();
            if (cellData.ObjectName == null)
                return;

            if (extension.Equals(".wmf"))
            {
                byte[] convertedData = (byte[])Globals.ConvertUsingCDAX("chemical/x-cdx", cellData.Data, "image/x-wmf").Data;
                if (convertedData != null)
                {
                    // FileMode.Create overwrites any existing file of the same name.
                    using (FileStream fs = new FileStream(fileName, FileMode.Create))
                    {
                        fs.Write(convertedData, 0, convertedData.Length);
                        fs.Close();
                    }
                    failed = false;
                }
            }
            else if (extension.Equals(".rxn") ||
                extension.Equals(".mol"))
            {
                // isRxn is computed only for .rxn. For .mol it stays false, and the reaction check
                // below does not apply.
                bool isRxn = false;
                string flavor = null;
                if (extension.Equals(".mol"))
                    flavor = saveAsV3 ? "chemical/x-mdl-molfile-v3000" : "chemical/x-mdl-molfile";
                else
                {
                    flavor = saveAsV3 ? "chemical/x-mdl-rxn-v3000" : "chemical/x-mdl-rxn";
                    // The cell's CDX bytes are copied into global memory so ClipboardMol can test
                    // whether they describe a reaction.
                    using (HGlobal hGlobal = new HGlobal(cellData.Data))
                    {
                        using (ClipboardMol clipboardMol = new ClipboardMol(hGlobal.Handle))
                        {
                            isRxn = clipboardMol.IsReaction();
                        }
                    }
                }
                if (extension.Equals(".rxn") && !isRxn)
                {
                    // Replacing the prompt while failed stays true makes the user see the
                    // not-a-reaction message instead of the generic save failure.
                    prompt = Resources.Msg_NotAReaction;
                }
                else
                {
                    string convertedData = Globals.ConvertUsingCDAX("chemical/x-cdx", cellData.Data, flavor).Data as string;

                    // A null, non-string or empty conversion result leaves failed true.
                    if (!string.IsNullOrEmpty(convertedData))
                    {
                        using (StreamWriter sw = new StreamWriter(fileName))
                        {
                            sw.Write(convertedData);
                            sw.Close();
                        }
                        failed = false;
                    }
                }
            }
            else
            {
                MoleculeClass molecule = new MoleculeClass();
                LanveTec.EvneRex.Interop.MolServer.DataObject dataObj = molecule.DataObject;
                // The cell's bytes are handed to the MolServer molecule in the CDIF clipboard
                // format before it writes the file.
                dataObj.SetData(cellData.Data, ClipboardHelper.ClipboardManager.Formats.CDIFFormatIdentifier);
                molecule.Write(fileName, Type.Missing, Type.Missing);

                // Success is judged only by the file existing with a non-zero length after Write
                // returns.
                if (File.Exists(fileName) && new FileInfo(fileName).Length > 0)
                    failed = false;

                Marshal.ReleaseComObject(molecule);
                Marshal.ReleaseComObject(dataObj);
            }

            if (failed)
            {
                MessageBox.Show(prompt, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// External calls pass the file name in argument 0. When more arguments are given, argument
        /// 1 is the target cell and argument 2 the worksheet; otherwise the current sheet and cell
        /// are used. The imported count is returned through _ExternalCallReturnVals[0], which is
        /// preset to 0. External calls always pass false for direct ChemFinder import, while the
        /// dialog path follows the setting.
        /// </summary>
        private void ImportTable()
        {
            if (_ExternalCall)
            {
                string fileName = _ExternalCallArgs[0] as string;
                if (fileName != null)
                {
                    if (_ExternalCallArgs.Length > 1)
                    {
                        _ActiveSheet = ClassFactory.ThisApplication.Worksheets[_ExternalCallArgs[2]] as ExcelInterop.Worksheet;
                        _ActiveCell = _ActiveSheet.Range[_ExternalCallArgs[1]];
                    }

                    _ExternalCallReturnVals = new object[] { 0 };
                    int importedRecordCount = LoadFile(fileName, false, false);
                    _ExternalCallReturnVals[0] = importedRecordCount;
                }
            }
            else
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Filter = Resources.ImportTableDialogFilter;
                    dialog.Title = Resources.ImportTableDialogTitle;

                    if (dialog.ShowDialog() == DialogResult.Cancel)
                        return;

                    // The start time is recorded only for imports the user starts from the dialog.
                    _executionTime = DateTime.Now;
                    LoadFile(dialog.FileName, false, LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.DoDirectImportOfCFDB);
                }
                return;
            }
        }

        /// <summary>
        /// Picks a reader from the file extension and returns the number of imported records.
        /// Returns 0 for an empty file, an unsupported extension or a reader that fails Init. For
        /// .xml, .cfw and .cfx files without direct import, the file is first exported to SDF, and
        /// filename is replaced by the exported path. The chosen reader is disposed in finally on
        /// every exit after it is created.
        /// </summary>
        internal int LoadFile(string filename, bool runAsSubProcess, bool doCFDirectImport)
        {
            int importedRecordCount = 0;
            IFileReader fileReader = null;
            try
            {
                FileInfo info = new FileInfo(filename);
                if (info.Length == 0)
                {
                    MessageBox.Show(Resources.Msg_NoRecordsInFile, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return 0;
                }

                string fileExt = Path.GetExtension(filename).ToLower();
                if (fileExt == ".xml" || fileExt == ".cfw" || fileExt == ".cfx")
                {
                    if (doCFDirectImport)
                    {
                        fileReader = new ChemFinderReader();
                    }
                    else
                    {
                        using (ChemFinderReader tempReader = new ChemFinderReader())
                        {
                            // The temporary reader exists only to export the file. The path it
                            // returns is the file that SDFReader opens next.
                            filename = tempReader.Export(filename, ".sdf");
                        }
                        fileReader = new SDFReader();
                    }
                }
                else if (fileExt.Equals(".sdf") || fileExt.Equals(".sd"))
                {
                    fileReader = new SDFReader();
                }
                else
                {
                    MessageBox.Show(string.Format(Resources.Msg_ExtentionNotSupported, fileExt), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return 0;
                }
                if (!fileReader.Init(filename))
                {
                    return 0;
                }
                importedRecordCount = DisplayRecords(fileReader, runAsSubProcess);
            }
            finally
            {
                if (fileReader != null)
                    fileReader.Dispose();
            }
            return importedRecordCount;
        }

        /// <summary>
        /// Writes a header row and one row per record, then formats the result. Append mode applies
        /// when ImportTableType is AppendToTable and the current table has more cells than there
        /// are records. It writes below the table and keeps its existing columns. Otherwise replace
        /// mode writes from _ActiveCell and clears leftover rows and columns of the old table.
        /// Returns the number of records processed, or 0 when the user cancels without keeping
        /// records.
        /// </summary>
        private int DisplayRecords(IFileReader fileReader, bool runAsSubProcess)
        {
            int processedCount = 0;

            // Excel is made visible so the rows are written to a displayed workbook.
            ClassFactory.ThisApplication.Visible = true;

            // offset is 1 in append mode, and rows are addressed as rowIndex - offset. In append
            // mode nRow is the row just below the table, and rowIndex is incremented before each
            // record. For a table starting at row 3 with 5 rows, nRow is 8 and the first record
            // goes to row 9 - 1 = 8. In replace mode the first record goes to nRow + 1, below the
            // header at the active cell.
            int offset = 0;
            ExcelInterop.Range rangeResult;
            int nRow = _ActiveCell.Row;
            int nColumn = _ActiveCell.Column;
            object[,] dataArr = null;
            _appendingToTable = false;
            ExcelInterop.Range rangeTable = GetTable();
            int numberOfRecords = fileReader.RecordCount;
            List<string> fieldLabelList = fileReader.FieldList;
            int nCols = fieldLabelList.Count;
            int formulaFieldIndex = fileReader.FormulaFieldIndex;

            if (-1 == nCols)
            {
                MessageBox.Show(Resources.Msg_ErrorReadingFile, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return 0;
            }

            bool isMasterReactant = _ActiveSheet.GetCdxlProperty().SheetType == EvneRexSheetType.MasterReactant;

            if (LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.ImportTableType == (int)optImportTables.AppendToTable &&
                rangeTable.Cells.Count > numberOfRecords)// the result table has extra space for appending.
            {
                offset = 1;

                //picture area(sturcture column) of Master+Reactant sheet do not contain trailing(for each reactant)
                if (isMasterReactant)
                {
                    // On master reactant sheets the structure column is the table's second column,
                    // not its first.
                    nColumn = rangeTable.Column + 1;
                }
                else
                    nColumn = rangeTable.Column;

                // The flag is set only when the existing table has rows beyond its header row.
                _appendingToTable = rangeTable.Rows.Count > 1;

                _importStartRow = nRow = rangeTable.Row + rangeTable.Rows.Count;

                if (rangeTable.Columns.Count > 0)
                {
                    // Each non-empty header from the table's first row is inserted at the front,
                    // in table order, unless it is the structure header or already a field
                    // (compared case-insensitively). For headers [structure, "Name", "MW"] and
                    // fields ["mw", "CAS"], the list becomes ["Name", "mw", "CAS"].
                    for (int i = 1, k = 0; i <= rangeTable.Columns.Count; i++)
                    {
                        string colName = (rangeTable.Cells[1, i] as ExcelInterop.Range).Value2 as string;
                        if (!string.IsNullOrEmpty(colName) &&
                            string.Compare(colName, Resources.StructurePrefix) != 0 &&
                            !fieldLabelList.Exists(delegate (string item)
                            {
                                return string.Compare(item, colName, true) == 0;
                            }))
                            fieldLabelList.Insert(k++, colName);
                    }
                    nCols = fieldLabelList.Count;
                }

                //Write all columns.
                for (int col = 0, i = 2; col < fieldLabelList.Count; col++, i++)
                    (rangeTable.Cells[1, i] as ExcelInterop.Range).Value2 = fieldLabelList[col];

                dataArr = new object[1, nCols + 1];
            }
            else
            {
                _importStartRow = rangeTable.Row;

                //delete the sturctures of not used rows
                dataArr = new object[1, nCols + 1];

                // extRows counts the old table rows below the last new record. With the active
                // cell at row 2, 3 records and a table spanning rows 2 to 9, extRows is 2 + 8 - 6
                // = 4, so pictures in rows 6 to 9 are deleted.
                int extRows = rangeTable.Row + rangeTable.Rows.Count - (_ActiveCell.Row + numberOfRecords + 1);
                if (extRows > 0)
                {
                    int startRow = _ActiveCell.Row + numberOfRecords + 1;
                    for (int i = 0; i < extRows; i++)
                    {
                        DeletePicture(_ActiveSheet, _ActiveSheet.Cells[startRow, nColumn] as ExcelInterop.Range);
                        startRow++;
                    }

                    ExcelInterop.Range range1 = null;
                    // On master reactant sheets the cleared area starts one column left of
                    // nColumn, so it also covers the table's first column.
                    if (isMasterReactant)
                        range1 = _ActiveSheet.Range[_ActiveSheet.Cells[_ActiveCell.Row + numberOfRecords + 1, nColumn - 1], _ActiveSheet.Cells[rangeTable.Row + rangeTable.Rows.Count, nColumn + nCols - 1]];
                    else
                        range1 = _ActiveSheet.Range[_ActiveSheet.Cells[_ActiveCell.Row + numberOfRecords + 1, nColumn], _ActiveSheet.Cells[rangeTable.Row + rangeTable.Rows.Count, nColumn + nCols - 1]];
                    range1.ClearContents();
                    range1.Rows.AutoFit();
                    range1.ClearFormats();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(range1);
                }

                // When the old table is wider than the new field count, the columns from nCols + 1
                // to its right edge are cleared and reset to standard width.
                if (rangeTable.Columns.Count - nCols > 0)
                {
                    ExcelInterop.Range rangeClear = rangeTable.Range[rangeTable.Cells[1, nCols + 1],
                                                    rangeTable.Cells[rangeTable.Rows.Count, rangeTable.Columns.Count]];
                    rangeClear.ClearContents();	// User may change cell type whlie the cell is not get displayed
                    rangeClear.Clear();

                    rangeClear.Columns.UseStandardWidth = true;
                }

            }

            // The header array holds the structure header followed by field labels with
            // surrounding underscores trimmed. These trimmed labels are also the keys used below
            // to look up each record's properties.
            dataArr[0, 0] = Resources.StructurePrefix;
            for (int col = 0, i = 1; col < fieldLabelList.Count; col++, i++)
                dataArr[0, i] = fieldLabelList[col].Trim('_');

            // Screen updating stays off during the import. Above 500 records it is toggled back on
            // briefly before records 501, 1001 and so on, so the sheet redraws periodically.
            ClassFactory.ThisApplication.ScreenUpdating = false;
            OperationEventArgs e = new OperationEventArgs(numberOfRecords, ProgressDisplayIcon.Import, string.Empty);
            if (runAsSubProcess)
            {
                // A sub-process gets no progress dialog. It only sets SubTotalCount and reports
                // SubProcessedCount on each record.
                e.ProcessedCount = -1;	//Do not display a progress form for sub process, just issue StatusBar message.
                e.DialogMessage = null;
                e.SubTotalCount = numberOfRecords;
            }
            else
                OperationInit(this, e);

            string message = null;
            int rowIndex = nRow;
            FileReaderRecord record = null;
            string amissingMolIntex = string.Empty;

            ExcelInterop.Range range = null;
            ExcelInterop.Range rangeResultFormula = null;

            bool disableInitScreenUpdate = numberOfRecords > 500;
            for (processedCount = 1; processedCount <= numberOfRecords; processedCount++)
            {
                if (disableInitScreenUpdate)
                {
                    if (processedCount > 1 && (processedCount - 1) % 500 == 0)	//do refresh for every 500 records
                    {
                        ClassFactory.ThisApplication.ScreenUpdating = true;
                        ClassFactory.ThisApplication.ScreenUpdating = false;
                    }
                }

                rowIndex++;

                // The structure cell of each record is at column nColumn. A row hidden at zero
                // height is auto-fitted first, so the picture and values are visible.
                range = _ActiveSheet.Cells[rowIndex - offset, nColumn] as ExcelInterop.Range;
                if ((double)range.RowHeight == 0)
                {
                    range.EntireRow.AutoFit();
                }

                record = fileReader.GetNextMolecule();
                if (record != null)
                {
                    // The cell text is the record's formula when it has one, otherwise its name.
                    string strCDName = string.IsNullOrEmpty(record.FormulaString) ? record.Name : record.FormulaString;
                    // With AutoGeneratePictures off, the structure is stored with the cell through
                    // SetCellData and no picture is drawn.
                    if (LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.AutoGeneratePictures)
                        AddPicture(_ActiveSheet, record.Data, range, strCDName);
                    else
                        Globals.SetCellData(range, strCDName, null, record.Data);

                    range.Value2 = strCDName;
                    if (record.FormulaFormatFlags != null)
                    {
                        FormatFormulaWithFlags(range, record.FormulaFormatFlags);
                    }
                    else if (LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.AlwaysFormatFormula)
                        FormatFormulaColumn(range);

                    var recordFields = record.Properties;
                    // The loop moves one cell right for every header, even when the record lacks
                    // that field, so values stay under their headers. String values get the text
                    // format "@" first, so Excel keeps them as typed instead of converting them.
                    for (int i = 0; i < nCols; i++)
                    {
                        var nameStr = dataArr[0, i + 1].ToString();
                        range = range.Next;
                        if (recordFields.ContainsKey(nameStr))
                        {
                            var d = recordFields[nameStr];
                            var s = d as string;
                            if (s != null)
                            {
                                range.NumberFormat = "@";
                            }
                            range.Value2 = s ?? d;
                        }
                    }
                }
                else
                {
                    // Rows whose record came back null are collected as a comma-separated list
                    // such as "5, 9" and reported after the loop.
                    amissingMolIntex += string.IsNullOrEmpty(amissingMolIntex) ?
                        (rowIndex - offset).ToString() : ", " + (rowIndex - offset).ToString();
                }

                System.Runtime.InteropServices.Marshal.ReleaseComObject(range);

                message = string.Format(Resources.Msg_Importing, processedCount, numberOfRecords);
                ClassFactory.ThisApplication.StatusBar = message;

                if (runAsSubProcess)
                {
                    e.SubProcessedCount = processedCount;
                }
                else
                {
                    e.DialogMessage = message;
                    e.ProcessedCount = processedCount;
                }
                OperationProgress(this, e);

                // A cancel stops the loop with the rows written so far still in place;
                // CheckAndClearArea then decides whether they stay.
                if (e.Cancel)
                    break;
            }

            if (!string.IsNullOrEmpty(amissingMolIntex))
                MessageBox.Show(string.Format(Resources.Msg_ImportHasEmptyMolecules, amissingMolIntex), Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

            // The result range runs from the first output row at the structure column to the last
            // written row, at the column of the final field.
            range = _ActiveSheet.Cells[nRow, nColumn] as ExcelInterop.Range;
            rangeResultFormula = _ActiveSheet.Cells[rowIndex - offset, nColumn + fieldLabelList.Count] as ExcelInterop.Range;
            rangeResult = _ActiveSheet.Range[range, rangeResultFormula];
            if (CheckAndClearArea(rangeResult))
                return 0;

            if (LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.ImportTableType != (int)optImportTables.AppendToTable)
            {
                // Remove all Chemdraw picture in current sheet starting from range(_nRow,_nColumn)
                DeletePicture(_ActiveSheet, rangeResult.Cells[1, 1] as ExcelInterop.Range);
                (rangeResult.Cells[1, 1] as ExcelInterop.Range).Rows.AutoFit();
            }

            // The header row is written from the array only in replace mode. Append mode already
            // wrote its headers into the table's first row.
            if (offset == 0)
            {
                _ActiveSheet.GetRange(_ActiveCell.Row, _ActiveCell.Column, _ActiveCell.Row, _ActiveCell.Column + dataArr.GetLength(1) - 1)
                    .set_Value(Type.Missing, dataArr);
            }

            if (formulaFieldIndex > -1 && LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.AutoFormatFormulaColumn)
            {
                // formulaFieldIndex counts from 0 among the fields, so adding 1 skips the
                // structure column. The range covers the data rows only.
                rangeResultFormula = _ActiveSheet.GetRange(nRow + 1 - offset, nColumn + formulaFieldIndex + 1, rowIndex - offset, nColumn + formulaFieldIndex + 1);
                FormatFormulaColumn(rangeResultFormula);
            }

            // In append mode the table is re-read, so the autoformat covers the old rows as well
            // as the new ones.
            if (LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.ImportTableType == (int)optImportTables.AppendToTable)
                rangeResult = GetTable();
            if (rangeResult.Cells.Count > 1)
            {
                // The positional flags apply font, border and pattern formatting, and leave number
                // formats, alignment and column widths untouched; widths are auto-fitted
                // separately below.
                rangeResult.AutoFormat((ExcelInterop.XlRangeAutoFormat)LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.TableHeaderFormatStyle,
                    false, true, false, true, true, false);

                // Auto-fitting starts after the structure column, which keeps its width when
                // pictures are generated. Without pictures the structure column holds only text
                // and is auto-fitted too.
                int colIndex = isMasterReactant ? 3 : 2;
                if (!LanveTec.EvneRex.ChemDrawExcelAddIn.Properties.Settings.Default.AutoGeneratePictures)
                    colIndex--;
                for (; colIndex <= rangeResult.Columns.Count; colIndex++)
                {
                    range = rangeResult.Cells[1, colIndex] as ExcelInterop.Range;
                    (rangeResult.Cells[1, colIndex] as ExcelInterop.Range).Columns.EntireColumn.AutoFit();
                }
            }

            _ActiveCell.Select();
            System.Runtime.InteropServices.Marshal.ReleaseComObject(rangeResult);
            // A complete run leaves processedCount at numberOfRecords + 1, so 10 records return 11
            // - 1 = 10.
            return processedCount - 1;
        }

        /// <summary>
        /// Returns true only when the progress form reports a user cancel and KeepRecords is not
        /// set. In that case every shape in _AddedShapes is deleted, the range is fully cleared and
        /// the list is emptied. Otherwise the sheet is left untouched and false is returned.
        /// </summary>
        private bool CheckAndClearArea(ExcelInterop.Range rangeTable)
        {
            if (ClassFactory.ProgressForm.UserCancelled)
            {
                if (!ClassFactory.ProgressForm.KeepRecords)
                {
                    for (int i = 0; i < _AddedShapes.Count; i++)
                    {
                        _AddedShapes[i].Delete();
                    }
                    rangeTable.Clear();
                    rangeTable.ClearComments();
                    rangeTable.ClearContents();
                    _AddedShapes.Clear();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        private void SelectTable()
        {
            // Nothing is selected when GetTable returns null.
            ExcelInterop.Range rangeTable = GetTable();
            if (rangeTable != null)
            {
                rangeTable.Select();
            }
        }

        private void FormatAsFormula()
        {
            // Formula formatting is applied only when the current selection is a cell range.
            if (!SelectionIsRange())
                return;

            FormatFormulaColumn(_Selection);
        }

        #endregion
    }
}
