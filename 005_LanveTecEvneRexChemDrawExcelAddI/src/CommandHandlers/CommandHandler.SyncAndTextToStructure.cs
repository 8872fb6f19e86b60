/*
 * Syncs an Excel table with a ChemFinder document, and turns name, SMILES or InChI text cells into
 * structures. SyncTable drives the sync. It takes the table from the selection and opens the
 * chosen file in ChemFinder. It lists the fields that are neither structure nor OLE columns and
 * asks for the primary keys and the fields to update. Columns are added for new fields and the
 * matching columns are flagged; then ChemFinder is searched once per row and the values are
 * written back. The helpers pass Table, _SelectedCFPrimaryKey, _SelectedExcelPrimaryKey,
 * _UpdateFieldCount and _UpdateThisExcelColumn to one another through fields, so they must run in
 * the order SyncTable calls them. ConvertToMolecule saves the range's state before and after
 * converting, so the conversion can be undone as one step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;

using LanveTec.EvneRex.Interop.ChemFinder;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs;
using LanveTec.EvneRex.ChemDrawExcelAddIn.FileReader;
using LanveTec.EvneRex.ChemDrawExcelAddIn.ClipboardHelper;


using DataObject = LanveTec.EvneRex.Interop.ChemDraw.DataObject;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers
{
    internal partial class CommandHandler
    {
        /// <summary>
        /// Counts fields that are neither structure nor OLE columns, walking the 1-based ChemFinder
        /// field collection. The result sizes the array that FindNamesOfCFFields fills, so both
        /// methods must use the same filter.
        /// </summary>
        private int FindNumberOfCFFields(Document cfDoc)
        {
            int count = 0;
            for (int i = 1; i <= cfDoc.Fields.Count; i++)
            {
                Field field = cfDoc.Fields.Item(i);
                if (field.Type != CFFieldType.kCFStructureColumn && field.Type != CFFieldType.kCFOleColumn)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Fills names in collection order, using the same filter as FindNumberOfCFFields.
        /// cfFieldCount must equal that count: a smaller value overruns the array, and a larger one
        /// leaves null entries at its end.
        /// </summary>
        private string[] FindNamesOfCFFields(Document cfDoc, int cfFieldCount)
        {
            int n = 0;
            string[] fieldNames = new string[cfFieldCount];

            for (int i = 1; i <= cfDoc.Fields.Count; i++)
            {
                Field field = cfDoc.Fields.Item(i);
                if (field.Type != CFFieldType.kCFStructureColumn && field.Type != CFFieldType.kCFOleColumn)
                {
                    fieldNames[n++] = field.Name;
                }
            }
            return fieldNames;
        }

        /// <summary>
        /// Returns true only when the user confirms the dialog, and stores both chosen keys for
        /// GetFieldsToUpdate and UpdateExcelData. Cancelling shows a message and returns false,
        /// which ends SyncTable.
        /// </summary>
        private bool GetFieldsForSync(int excelColumnCount, string[] excelColumnNames, int cfFieldCount, string[] cfFieldNames)
        {
            using (var formPrimaryKeys = new LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs.frmChoosePrimaryKeys(cfFieldCount, excelColumnCount, cfFieldNames, excelColumnNames))
            {
                if (formPrimaryKeys.ShowDialog(ClassFactory.Win32hWnd) == DialogResult.OK)
                {
                    _SelectedCFPrimaryKey = formPrimaryKeys.CFPrimaryKey;
                    _SelectedExcelPrimaryKey = formPrimaryKeys.ExcelPrimaryKey;
                    return true;
                }
                MessageBox.Show(Resources.Msg_SyncNoPrimaryKey, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
        }

        /// <summary>
        /// Returns null after a cancel, and SyncTable stops on that. After OK, _UpdateFieldCount
        /// holds the dialog's count and the array holds exactly that many names. Later loops are
        /// bounded by _UpdateFieldCount, not by the array length.
        /// </summary>
        private string[] GetFieldsToUpdate(int cfFieldCount, string[] cfFieldNames)
        {
            string[] updateFields = null;
            using (var formUpdateFields = new LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs.frmChooseUpdateFields(cfFieldCount, cfFieldNames, _SelectedCFPrimaryKey, Table))
            {
                if (formUpdateFields.ShowDialog(ClassFactory.Win32hWnd) == DialogResult.OK)
                {
                    _UpdateFieldCount = formUpdateFields.UpdateField;
                    updateFields = new string[_UpdateFieldCount];
                    formUpdateFields.UpdateFields.CopyTo(updateFields, 0);
                }
                else
                {
                    MessageBox.Show(Resources.Msg_SyncNoFieldsSelected, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    _UpdateFieldCount = 0;
                }
            }
            return updateFields;
        }

        /// <summary>
        /// A name ending in " (New)" is a field the table lacks. The suffix is stripped in place
        /// inside updateFields, so DetermineWhichColumnsToUpdate later matches the bare name. One
        /// column is appended per such name, with that name as its header in row 1.
        /// </summary>
        private void AddExcelColumnsForNewFields(string[] updateFields)
        {
            int n;
            int NewMarkLength = " (New)".Length;
            int LengthOfHeader;
            int LastRow = Table.Rows.Count;
            int LastCol = Table.Columns.Count;
            for (n = 0; n < _UpdateFieldCount; n++)
            {
                if (updateFields[n].EndsWith(" (New)"))
                {
                    // For "Mass (New)", 10 - 6 = 4 leaves "Mass"; in a 6-column table that header
                    // goes into column 7.
                    LengthOfHeader = updateFields[n].Length - NewMarkLength;
                    updateFields[n] = updateFields[n].Substring(0, LengthOfHeader);
                    LastCol = LastCol + 1;
                    // Table is reassigned to the widened range, so Table.Columns.Count in the
                    // later steps includes the new column.
                    Table = Table.Resize[LastRow, LastCol];
                    Table.Cells[1, LastCol] = updateFields[n];
                }
            }
        }

        /// <summary>
        /// Builds _UpdateThisExcelColumn with one 0-based entry per table column. An entry is true
        /// when that column's row-1 header equals any update field, ignoring case. This must run
        /// after AddExcelColumnsForNewFields so that the added columns and the stripped names are
        /// matched.
        /// </summary>
        private void DetermineWhichColumnsToUpdate(string[] updateFields)
        {
            int NumberOfExcelColumns = Table.Columns.Count;
            Microsoft.Office.Interop.Excel.Range FirstRow = (Microsoft.Office.Interop.Excel.Range)Table.Cells[1, 1];
            // FirstRow is the header row across every table column, including any columns that
            // were just appended.
            FirstRow = Table.Resize[1, NumberOfExcelColumns];
            int m;
            int n;
            _UpdateThisExcelColumn = new bool[NumberOfExcelColumns];
            for (m = 1; m <= NumberOfExcelColumns; m++)
            {
                _UpdateThisExcelColumn[m - 1] = false;
                string thisColHeader = ((Microsoft.Office.Interop.Excel.Range)FirstRow.Cells[1, m]).Value2.ToString().ToLower();
                for (n = 0; n < _UpdateFieldCount; n++)
                {
                    if (thisColHeader.CompareTo(updateFields[n].ToLower()) == 0)
                    {
                        _UpdateThisExcelColumn[m - 1] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the data rows from row 2. For each row it builds a query on the ChemFinder key
        /// from the row's Excel key cell and runs the search, so that the recordset points at the
        /// hit. It then writes the value of the same-named field into every flagged column of that
        /// row.
        /// </summary>
        private void UpdateExcelData(Document cfDoc)
        {

            int i;
            int NumberOfRecords;
            int NumberOfCols;
            LanveTec.EvneRex.Interop.ChemFinder.Molecule struc = null;
            int fieldIndex;

            // A negative column index ends the update before any cell is written.
            int PrimaryKey_XLColNum = IndexOfLinkColumn(_SelectedExcelPrimaryKey);
            if (PrimaryKey_XLColNum < 0)
            {
                return;
            }

            NumberOfCols = Table.Columns.Count;

            NumberOfRecords = Table.Rows.Count;


            // determine search type - String or Number
            bool quoteMark = cfDoc.Fields.Item(_SelectedCFPrimaryKey).Type != 0;

            object searchCriteria = null;
            for (i = 2; i <= NumberOfRecords; i++)
            {
                searchCriteria = ((Microsoft.Office.Interop.Excel.Range)Table.Cells[i, PrimaryKey_XLColNum]).Value2;
                if (searchCriteria != null && !string.IsNullOrEmpty(searchCriteria.ToString()))
                {
                    // When the key field's type is non-zero, the value is quoted and any single
                    // quote in it is doubled: key Code with cell a'b gives Code='a''b'. Otherwise
                    // the raw value is used, as in ID=42.
                    string CFSearchCriteria = String.Format("{0}={1}{2}{3}", _SelectedCFPrimaryKey, quoteMark ? "'" : string.Empty, quoteMark ? searchCriteria.ToString().Replace("'", "''") : searchCriteria, quoteMark ? "'" : string.Empty);
                    try
                    {
                        // If the search throws, this row is skipped and its cells stay unchanged.
                        cfDoc.Search(struc, Type.Missing, Type.Missing, CFSearchCriteria, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    }
                    catch
                    {
                        continue;
                    }
                    // j runs from 0, matching _UpdateThisExcelColumn, while the Excel column is j
                    // + 1.
                    for (int j = 0; j < NumberOfCols; j++)
                    {
                        if (_UpdateThisExcelColumn[j])
                        {
                            // If no field name matches the header, fieldIndex ends at Fields.Count
                            // + 1 and get_Value is called with that index.
                            for (fieldIndex = 1; fieldIndex <= cfDoc.Fields.Count; fieldIndex++)
                                if (((Microsoft.Office.Interop.Excel.Range)Table.Cells[1, j + 1]).Value2.ToString().Equals(cfDoc.Fields.Item(fieldIndex).Name, StringComparison.CurrentCultureIgnoreCase))
                                    break;
                            ((Microsoft.Office.Interop.Excel.Range)Table.Cells[i, j + 1]).Value2 = cfDoc.Recordset.get_Value(fieldIndex);
                        }
                    }
                }
                // The status bar gets the current row and the total row count; the total includes
                // the header row, so the last message reads N of N.
                ClassFactory.ThisApplication.StatusBar = String.Format(Resources.Msg_Processing, i, NumberOfRecords);
            }
        }

        /// <summary>
        /// Brings the fields of a ChemFinder document into the selected table: rows are matched on
        /// the chosen keys, the chosen fields overwrite their columns, and chosen fields the table
        /// lacks become new columns. ChemFinder is closed afterwards when this started it.
        /// </summary>
        private void SyncTable()
        {
            Table = TableOfActiveSelection();
            if (Table == null)
            {
                MessageBox.Show(Resources.Msg_SyncSelectTable, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Convert.ToString turns an empty header into "", and those headers are dropped. The
            // name list can therefore be shorter than the table's column count.
            string[] excelColumnNames = Enumerable.Range(1, Table.Columns.Count)
                .Select(column => Convert.ToString(((Microsoft.Office.Interop.Excel.Range)Table.Cells[1, column]).Value2)).Where(name => name.Length > 0).ToArray();
            if (excelColumnNames.Length == 0)
            {
                MessageBox.Show(Resources.Msg_NoExcelColumnsToSync, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            string fileName;
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = Resources.SyncOpenDlgFilter, Title = Resources.SyncOpenDlgTitle })
            {
                if (dialog.ShowDialog(ClassFactory.Win32hWnd) != DialogResult.OK)
                    return;
                fileName = dialog.FileName;
            }
            LanveTec.EvneRex.Interop.ChemFinder.Application cfApp;
            // Returns whether this call started ChemFinder. The finally block quits and kills
            // ChemFinder only in that case, so an instance that was already running is left open.
            bool startedHere = GetChemFinderApp(out cfApp);
            if (cfApp == null)
            {
                MessageBox.Show(Resources.Msg_CannotStartCF, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            Document cfDoc = null;
            try
            {
                cfDoc = cfApp.Documents.Open(fileName, Type.Missing);
                int cfFieldCount = FindNumberOfCFFields(cfDoc);
                // The early returns inside try still reach the finally block, so the opened
                // document is always closed.
                if (cfFieldCount == 0)
                {
                    MessageBox.Show(Resources.Msg_NoCFColumnsToSync, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                string[] cfFieldNames = FindNamesOfCFFields(cfDoc, cfFieldCount);
                if (!GetFieldsForSync(excelColumnNames.Length, excelColumnNames, cfFieldCount, cfFieldNames))
                    return;
                string[] updateFields = GetFieldsToUpdate(cfFieldCount, cfFieldNames);
                if (updateFields == null)
                    return;
                AddExcelColumnsForNewFields(updateFields);
                DetermineWhichColumnsToUpdate(updateFields);
                // Execute turns screen updating and the status bar back on.
                ClassFactory.ThisApplication.ScreenUpdating = false;
                UpdateExcelData(cfDoc);
            }
            finally
            {
                // The document is closed without saving; the sync only reads from ChemFinder.
                if (cfDoc != null)
                    cfDoc.Close(false);
                if (startedHere)
                {
                    cfApp.Documents.Close();
                    cfApp.Quit();
                    KillChemFinderApp();
                }
            }
        }

        /// <summary>
        /// Returns null when the selection is not a range. A single cell defers to GetTable. A
        /// larger selection is clipped to the sheet's used range with Intersect, which yields null
        /// when the two do not overlap.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Range TableOfActiveSelection()
        {
            if (!SelectionIsRange())
                return null;

            Microsoft.Office.Interop.Excel.Range argSelection = ClassFactory.ThisApplication.Selection as Microsoft.Office.Interop.Excel.Range;

            if (MethodExtensions.GetCountLarge(argSelection.Cells) == 1)
            {
                return GetTable();
            }
            else
            {
                return ClassFactory.ThisApplication.Intersect(argSelection, _ActiveSheet.UsedRange);
            }

        }

        /// <summary>
        /// Holds a picture shape together with the width and height it had when SavePictureSize put
        /// it into _resizeMap.
        /// </summary>
        private class ShapeData
        {
            public Microsoft.Office.Interop.Excel.Shape Shape { get; set; }
            public SizeF ShapeSize { get; set; }
        }


        /// <summary>
        /// Each value is a distinct power of two, so several options can be combined with a bitwise
        /// OR.
        /// </summary>
        private enum ChemFinderSearchFlags
        {
            kCFFullStructure = 1,
            kCFSimilar = 2,
            kCFTetrahedralStereo = 4,
            kCFDoubleBondStereo = 8,
            kCFHitAnyChargeHetero = 16,
            kCFHitAnyChargeCarbon = 32,
            kCFFragmentsOverlap = 64,
            kCFUseReactionCenter = 128,
            kCFPermitExtraneousFragments = 256,
            kCFSearchOverCurrentList = 512,
            kCFStopAfterFirstHit = 1024,
            kCFRegistryLookup = 2048,
            kCFTautomericMode = 4096,
            kCFThreeDMode = 8192,
            kCFGenericsNotGeneric = 16384,
            kCFHitRadicals = 32768,
            kCFHitIsotopes = 65536,
            kCFAbsHitsRelative = 131072,
            kCFRelativeTetStereo = 262144,
            kCFImplHMatchesSimple = 524288,
            kCFIgnoreImplicitH = 1048576,
            kIgnoreCounterionsInQuery = 2097152
        }

        private void DoUndo()
        {
            _undoRedoManager.DoUndo();
        }
        private void DoRedo()
        {
            _undoRedoManager.DoRedo();
        }


        /// <summary>
        /// Records the cell's linked picture in _resizeMap, keyed by the cell, only while the
        /// picture is visible. An empty object name is normalized to null. If looking up or
        /// recording the shape throws, the cell data loses its object name. The method always
        /// returns true.
        /// </summary>
        bool SavePictureSize(Microsoft.Office.Interop.Excel.Range cell, int loopIndex)
        {
            Microsoft.Office.Interop.Excel.Shape s = null;
            CellData cd = Globals.GetCellData(cell);
            try
            {
                if (string.IsNullOrEmpty(cd.ObjectName))
                {
                    cd.ObjectName = null;
                }
                else
                {
                    s = _ActiveSheet.Shapes.Item(cd.ObjectName);
                    if (s.Visible == Microsoft.Office.Core.MsoTriState.msoTrue)
                    {
                        //Dump pic object name, size to be restored later
                        _resizeMap.Add(cell, new ShapeData { Shape = s, ShapeSize = new SizeF(s.Width, s.Height) });
                    }
                }
            }
            catch
            {
                Trace.WriteLine("ResizePicture::Error while trying to access Shape: " + cd.ObjectName);
                cd.ObjectName = null;
            }
            return true;
        }

        private enum CopyAsOption { InChi, InChiKey, SMILES }

        /// <summary>
        /// Chooses the input MIME type and the undo label in ConvertToMolecule.
        /// </summary>
        private enum ConvertFrom { Name, SMILES, InChi }

        private void SMILESToMolecule()
        {
            ConvertToMolecule(ConvertFrom.SMILES);
        }

        private void NameToMolecule()
        {
            ConvertToMolecule(ConvertFrom.Name);
        }

        private void InChiToMolecule()
        {
            ConvertToMolecule(ConvertFrom.InChi);
        }

        /// <summary>
        /// Each cell of the selection (for the SDK call, the cell and sheet it names) that holds text
        /// and no structure becomes a structure cell, its text converted through the ChemDraw control.
        /// A text that does not convert is left as it is and reported as a problem structure.
        /// </summary>
        private void ConvertToMolecule(ConvertFrom from)
        {
            Microsoft.Office.Interop.Excel.Range range;
            // An external call also replaces _ActiveSheet with the named sheet, and that change
            // outlasts this method.
            if (_ExternalCall)
            {
                // External calls pass [0] the cell address and [1] the sheet name.
                _ActiveSheet = ClassFactory.ThisApplication.Worksheets[_ExternalCallArgs[1]] as Microsoft.Office.Interop.Excel.Worksheet;
                range = _ActiveSheet.get_Range(_ExternalCallArgs[0], Type.Missing);
            }
            else if (SelectionIsRange())
            {
                range = _Selection.LimitToUsedRange();
            }
            else
            {
                return;
            }
            Microsoft.Office.Interop.Excel.Worksheet worksheet = range.Worksheet;
            // Name maps to chemical/x-name, SMILES to chemical/x-daylight-smiles, and InChi to
            // chemical/x-inchi; every conversion targets chemical/x-cdx.
            string mimeType = from == ConvertFrom.Name ? "chemical/x-name" : from == ConvertFrom.SMILES ? "chemical/x-daylight-smiles" : "chemical/x-inchi";
            UndoRedoClasses.UndoRedoState undoState = new UndoRedoClasses.UndoRedoState(_CommandName.ToString(),
                from == ConvertFrom.Name ? Resources.UndoStr_NameConvert : from == ConvertFrom.SMILES ? Resources.UndoStr_SMILESConvert : Resources.UndoStr_InChiConvert);
            // The range's state is saved before any cell changes and again after the loop, so undo
            // and redo swap the whole range between text and structures.
            undoState.UndoState.SaveRangeState(range);
            range.ForEach((cell, index) =>
            {
                string text = cell.Value2 as string;
                // Returning true moves on to the next cell. Cells without string text, and cells
                // whose data is a CDXL comment, are left alone.
                if (string.IsNullOrEmpty(text) || Globals.GetCellData(cell).IsCDXLComment)
                    return true;
                // The text is trimmed and encoded as ASCII, so any non-ASCII character reaches
                // ChemDraw as '?'.
                byte[] cdx = Globals.ConvertUsingCDAX(mimeType, System.Text.Encoding.ASCII.GetBytes(text.Trim()), "chemical/x-cdx").Data as byte[];
                if (null == cdx)
                {
                    // The cell keeps its text, and the flag marks that at least one structure
                    // failed to convert.
                    Trace.WriteLine("ConvertToMolecule> Not converted: " + text);
                    _problemStructureExists = true;
                    return true;
                }
                AddStructure(worksheet, cdx, cell);
                return true;
            }, true);
            undoState.RedoState.SaveRangeState(range);
            _undoRedoManager.CurrentState = undoState;
        }

        /// <summary>
        /// Greyed equals Subscript | Superscript numerically, so these values are separate states,
        /// not combinable bits.
        /// </summary>
        enum FormatFlags : byte
        {
            Normal = 0,
            Subscript = 1,
            Superscript = 2,
            Greyed = 3
        }
    }
}
