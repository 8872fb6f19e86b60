/*
 * Snapshots a block of Excel cells, keeping each cell's value, comment text, row height, column
 * width and whether its structure picture was visible, and writes the snapshot back later. A full
 * save builds a fresh CellState grid, while a reference-only save reuses the existing grid and
 * refreshes only the cell references, so a full save must come first. RestoreRangeState walks the
 * saved range's size over that grid and reapplies each state. Screen updating stays off during the
 * restore and is switched back on in a finally block.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;
using System.Diagnostics;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UndoRedoClasses
{
    class OperationState
    {
        public string CommandText { get; set; }
        public string CallingMethod { get; set; }
        public Excel.Range SavedRange { get; set; }

        /// <summary>
        /// Indexed [row, column] from zero, relative to the top-left cell of the saved range; null
        /// until the first full save.
        /// </summary>
        private CellState[,] SavedCellStates;

        private class CellState
        {
            public Excel.Range Cell { get; set; }
            public object CellValue { get; set; }
            public string CellComment { get; set; }
            public double CellHeight { get; set; }
            public double CellWidth { get; set; }
            public bool IsStructureVisible { get; set; }
        }

        public OperationState(string method, string commandText)
        {
            CallingMethod = method;
            CommandText = commandText;
            SavedCellStates = null;
        }

        public void SaveRangeState(Excel.Range range)
        {
            SaveRangeState(range, false);
        }

        public void SaveRangeState(Excel.Range range, bool updateRefOnly)
        {
            // The used range's first row plus its row count, capped at the range height: a used
            // range starting at row 2 with 5 rows gives 7, which stays 7 for a 10-row range and
            // drops to 3 for a 3-row range; columns follow the same rule.
            int lastRow = range.Worksheet.UsedRange.Row + range.Worksheet.UsedRange.Rows.Count;
            lastRow = (lastRow > range.Rows.Count) ? range.Rows.Count : lastRow;
            int lastCol = range.Worksheet.UsedRange.Column + range.Worksheet.UsedRange.Columns.Count;
            lastCol = (lastCol > range.Columns.Count) ? range.Columns.Count : lastCol;
            SavedRange = range.Worksheet.Range[range.Cells[1, 1], range.Cells[lastRow, lastCol]];
            if (!updateRefOnly)
            {
                // A reference-only update keeps the old grid, so it needs an earlier full save
                // whose grid is at least as large.
                SavedCellStates = new CellState[lastRow, lastCol];
            }
            CellState currentState = null;
            for (int row = 0; row < lastRow; row++)
            {
                for(int col = 0; col < lastCol; col++)
                {
                    if (updateRefOnly)
                    {
                        currentState = SavedCellStates[row, col];
                    }
                    else
                    {
                        currentState = new CellState();
                    }
                    // Excel cell indices start at 1 and the grid starts at 0, hence the offset.
                    SaveCellState(range.Cells[row + 1, col + 1] as Excel.Range, currentState, updateRefOnly);
                    SavedCellStates[row,col] = currentState;
                }
            }
        }

        public void RestoreRangeState()
        {
            try
            {
                ClassFactory.ThisApplication.ScreenUpdating = false;
                // When another sheet is active, the saved worksheet is activated before any cell
                // is restored.
                if ((ClassFactory.ThisApplication.ActiveSheet as Excel.Worksheet) != SavedRange.Worksheet)
                {
                    ClassFactory.CommandHandler.ActiveSheet = SavedRange.Worksheet;
                    ClassFactory.CommandHandler.ActiveSheet.Activate();
                }
                for( int row =0; row < SavedRange.Rows.Count; row++)
                {
                    for(int col =0; col < SavedRange.Columns.Count; col++)
                    {
                        RestoreCellState(SavedCellStates[row, col]);
                    }
                }
            }
            finally
            {
                ClassFactory.ThisApplication.ScreenUpdating = true;
            }
        }

        private void SaveCellState(Excel.Range cell, CellState state, bool updateRefOnly)
        {
            if (cell == null)
            {
                return;
            }
            state.Cell = cell.Worksheet.Cells[cell.Row, cell.Column] as Excel.Range;
            if (!updateRefOnly)
            {
                state.CellValue = cell.Value2;
                // The comment is stored without the picture's object name, and whether the picture
                // was visible is recorded in the state instead.
                state.CellComment = (cell.Comment == null) ? null : RemovePictureFromComment(cell.Comment.Text(), state);
                state.CellWidth = (double)cell.ColumnWidth;
                state.CellHeight = (double)cell.RowHeight;
            }
        }

        private string RemovePictureFromComment(string comment, CellState state)
        {
            CellData cellData = new CellData(comment);
            if (cellData.Data != null)
            {
                if (!String.IsNullOrEmpty(cellData.ObjectName))
                {
                    // A shape that cannot be found is only traced, leaving IsStructureVisible
                    // false so no picture is shown again on restore.
                    try
                    {
                        state.IsStructureVisible = (state.Cell.Worksheet.Shapes.Item(cellData.ObjectName).Visible == Microsoft.Office.Core.MsoTriState.msoTrue);
                    }
                    catch
                    {
                        Trace.WriteLine("OperationState::RemovePictureFromComment::Error while trying to access Shape: " + cellData.ObjectName);
                    }
                }
                // Clearing the object name keeps the saved text from referring to the shape.
                cellData.ObjectName = null;
                return cellData.ToString();
            }
            else
            {
                return comment;
            }
        }

        private void RestoreCellState(CellState state)
        {
            // The current picture is removed before the comment is replaced. A picture is shown
            // again only when one was visible at save time, with UseThisSelection pointing at this
            // cell for that call and reset afterwards.
            if (Globals.GetCellData(state.Cell).IsCDXLComment)
            {
                ClassFactory.CommandHandler.DeletePicture(state.Cell.Worksheet, state.Cell);
            }
            state.Cell.ClearComments();
            if (state.CellComment != null)
            {
                state.Cell.AddComment(new CellData(state.CellComment).ToString());
            }
            if (state.IsStructureVisible)
            {
                ClassFactory.CommandHandler.UseThisSelection = state.Cell;
                ClassFactory.CommandHandler.ShowPicture();
                ClassFactory.CommandHandler.UseThisSelection = null;
            }
            if (state.Cell.Value2 != state.CellValue)
            {
                state.Cell.Value2 = state.CellValue;
            }
            state.Cell.RowHeight = state.CellHeight;
            state.Cell.ColumnWidth = state.CellWidth;
        }
    }
}
