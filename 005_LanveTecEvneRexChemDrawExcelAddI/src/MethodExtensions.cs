/*
 * Extension methods for walking and reshaping Excel ranges and for reading and writing the
 * add-in's per-sheet metadata. The range helpers iterate selections area by area, clip them to the
 * used range, grow a region around cells with CDXL comments, and classify a cell's stored data,
 * relying on Globals.GetCellData to parse comments. Sheet metadata is stored in a custom property
 * named cdxldocument. GetProperty finds it by name, GetCdxlProperty decodes it or falls back to
 * older markers, and the index setters read it, change it and write it back. Several helpers call
 * through ClassFactory.ThisApplication.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;
using stdole;
using ChemDraw = LanveTec.EvneRex.Interop.ChemDraw;


namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    internal static class MethodExtensions
    {
        /// <summary>
        /// Execute the action for every cell in the selection
        /// </summary>
        /// <param name="action">Action to execute
        /// </param>
        /// <param name="ignoreHidden">True if the hidden cells should be ignored.</param>
        /// <param name="limitAreaToUsedRange">True if the cell should still be processed otherwise false if it should only be processed if it intersects the used range.</param>
        /// 
        /// <param name="breakCondition">Optional.  If provided the looping will end the first time the condition is met
        /// for the current cell being iterated.</param>
        public static void ForEach(this Excel.Range selection, Func<Excel.Range, int, bool> action, bool ignoreHidden, bool limitAreaToUsedRange = true, Func<Excel.Range, bool> breakCondition = null)
        {
            // The counter passed to action is 1-based and continues across areas. It advances only
            // for cells actually given to action, so skipped hidden rows do not count.
            int actionCounter = 0;
            // A multi-area selection such as A1:A3 plus C5 is visited one area at a time, in Areas
            // order.
            foreach (Excel.Range item in selection.Areas)
            {
                Excel.Range areaCell;
                // With clipping, a whole-column selection such as A:A is cut to its part inside
                // the used range, so only those cells are visited.
                if (limitAreaToUsedRange)
                    areaCell = item.LimitToUsedRange();
                else
                    areaCell = item;

                foreach (Excel.Range cell in areaCell)
                {
                    // The break condition is tested before the hidden check. It leaves only the
                    // current area's loop, so later areas are still visited.
                    if (breakCondition != null && breakCondition(cell)) break;
                    // Only rows with zero height are treated as hidden here. Cells in hidden
                    // columns are still passed to action.
                    if (ignoreHidden && (double)cell.RowHeight == 0) continue;
                    action(cell, ++actionCounter);
                }
            }
        }

        /// <summary>
        /// Execute the action for every chemdraw cdxl cell in the selection
        /// </summary>
        /// <param name="selection">Selection of cells (with or without CDXL</param>
        /// <param name="action">Action to execute</param>
        public static void ForEachCSCell(this Excel.Range selection, Action<Excel.Range, CellData> action)
        {
            // Every cell is visited. A cell is passed on only if it has a comment and GetCellData
            // marks that comment as CDXL, so plain user comments are skipped.
            foreach (Excel.Range item in selection)
            {
                if (item.Comment != null)
                {
                    CellData cd =  Globals.GetCellData(item);
                    if (cd.IsCDXLComment)
                        action(item, cd);
                }        
            }
        }


        /// <summary>
        /// returns true if condition is meet for all cell (or any depending of breakOnFirstMatch) in the selection
        /// </summary>
        /// <param name="selection">Selection of cells (with or without CDXL</param>
        ///<param name="action">The action to be performed.</param>
        /// <returns></returns>
        public static bool TrueForAll(this Excel.Range selection, Func<Excel.Range, bool> action, bool breakOnFirstMatch)
        {
            // The result is for the last cell visited. With breakOnFirstMatch it is true once any
            // cell matches; otherwise it is true only when every cell matches. An empty selection gives false.
            bool result = false;
            foreach (Excel.Range item in selection)
            {
                result = action(item);
                if (result && breakOnFirstMatch) break;
                if (!result && !breakOnFirstMatch) break;
            }
            return result;
        }
               
        internal static bool IsFullyOutOfUsedRange(this Microsoft.Office.Interop.Excel.Range range)
        {
            // Intersect returns null when the ranges share no cell, so true means no cell of the
            // range is inside the used range.
            return ClassFactory.ThisApplication.Intersect(range.Worksheet.UsedRange, range) == null;
        }

        /// <summary>
        /// Limit a selection 
        /// </summary>
        /// <param name="selection"></param>
        /// <returns></returns>
        public static Excel.Range LimitToUsedRange(this Excel.Range selection)
        {
            Excel.Worksheet worksheet = selection.Worksheet;
            // Each axis ends at the smaller of the selection's last index and the used range's
            // last index, and the start stays at the selection's first cell. Example: used A1:D10
            // and selection B5:F20 give toRow min(10,20)=10 and toColumn min(4,6)=4, which is
            // B5:D10.
            int toRow = (worksheet.UsedRange.Row + worksheet.UsedRange.Rows.Count) - 1;
            int from_Row = selection.Row + selection.Rows.Count - 1;
            toRow = (toRow > from_Row) ? from_Row : toRow;

            int toColumn = (worksheet.UsedRange.Column + worksheet.UsedRange.Columns.Count) - 1;
            int from_Column = selection.Column + selection.Columns.Count - 1;
            toColumn = (toColumn > from_Column) ? from_Column : toColumn;

            // This shortcut compares only the row and column counts of the selection and the used
            // range, not their positions.
            if ((selection.Rows.Count == worksheet.UsedRange.Rows.Count) && (selection.Columns.Count == worksheet.UsedRange.Columns.Count))
                return selection;
            return selection.Worksheet.Range[selection.Worksheet.Cells[selection.Row, selection.Column], selection.Worksheet.Cells[toRow, toColumn]];
        }

        /// <summary>
        /// Returns if the cell is a cold header in ChemDrawExcel merged area.
        /// </summary>
        /// <param name="selection">Cell to evaluate.</param>
        /// <returns>Tre or false.</returns>
        public static bool IsCSMergedCell(this Excel.Range selection, EvneRexSheetType sheetType)
        {
            // Only these four sheet types can give true. The range must start at row 2 and be one
            // row high, and its column count is not checked.
            if (sheetType == EvneRexSheetType.Reaction
                || sheetType == EvneRexSheetType.MasterReactant
                || sheetType == EvneRexSheetType.ExptReactant
                || sheetType == EvneRexSheetType.ExptProd)
            {
                if (selection.Row == 2)
                    return (selection.Rows.Count == 1);
            }
            return false;
        }

        /// <summary>
        /// Gets if the cell contains CDXL data or CDX base64 data or not.
        /// </summary>
        /// <param name="cell">Cell to evaluate.</param>
        /// <returns>Type of data.</returns>
        internal static CSDataType GetCSDataType(this Microsoft.Office.Interop.Excel.Range cell)
        {
            // A null or multi-cell range is never classified.
            if (cell == null || cell.Cells.GetCountLarge() > 1)
                return CSDataType.None;

            // Value2 is read as a string, so a numeric or empty cell gives null and skips the
            // value test.
            string value = cell.Value2 as string;
            string comment = (cell.Comment != null) ? cell.Comment.Text() : null;
            // A value with this prefix decides the type, even if the cell also has a comment.
            if (!string.IsNullOrEmpty(value) && value.StartsWith("VmpDRD"))
                return CSDataType.Base64Data;
            if (!string.IsNullOrEmpty(comment))
            {
                // A comment with this prefix is classified without parsing. Other comments go to
                // GetCellData, where the extended flag is tested before the CDXL flag.
                if (comment.StartsWith("JENGVw"))
                    return CSDataType.PreVersion12Comment;
                else
                {
                    CellData cellData = Globals.GetCellData(cell);
                    if (cellData.IsExtendedComment)
                        return CSDataType.Version13Comment;
                    else if (cellData.IsCDXLComment)
                        return CSDataType.Version12Comment;
                    else
                        return CSDataType.NonCS;
                }
            }
            // A cell with neither a matching value nor comment text gives None.
            return CSDataType.None;
        }

        /// <summary>
        /// Expands the selection for the specified rows and columns.
        /// </summary>
        /// <param name="cell">Cell to expand.</param>
        /// <param name="rows">Number of rows to expand.</param>
        /// <param name="columns">Number of columns to expand.</param>
        /// <returns>The new cell instance.</returns>
        internal static Microsoft.Office.Interop.Excel.Range Expand(this Microsoft.Office.Interop.Excel.Range cell, int rows, int columns)
        {
            // The counts are offsets added to the start cell. Expand(1,2) on B2 gives B2:D3, and
            // Expand(0,0) gives the cell itself.
            return GetRange(cell.Worksheet, cell.Row, cell.Column, cell.Row + rows, cell.Column + columns);
        }

        public static Microsoft.Office.Interop.Excel.Range CurrentRegion(this Microsoft.Office.Interop.Excel.Range cell)
        {
            // Only the top-left cell of a multi-cell range is used as the start.
            if (cell.Columns.Count > 1 || cell.Rows.Count > 1)
                cell = cell.Cells[1, 1] as Microsoft.Office.Interop.Excel.Range;
            // A start cell with no value and no comment is returned alone, without building a
            // region.
            if (!HasTextOrComment(cell.Worksheet, cell.Row, cell.Column))
                return cell;

            // The block Excel returns here is then widened by the loops below.
            cell = cell.CurrentRegion;

            int firstRow = cell.Row;
            int firstColumn = cell.Column;
            int lastRow = cell.Row + cell.Rows.Count - 1;
            int lastColumn = cell.Column + cell.Columns.Count - 1;

            // Rows above and below are added while they hold a CDXL comment within the current
            // column span. Columns are added afterwards using the already widened row span, and
            // growth on each side stops at the first row or column without one.
            while (RowHasComments(cell.Worksheet, firstRow - 1, firstColumn, lastColumn))
                firstRow--;

            while (RowHasComments(cell.Worksheet, lastRow + 1, firstColumn, lastColumn))
                lastRow++;

            while (ColumnHasComments(cell.Worksheet, firstColumn - 1, firstRow, lastRow))
                firstColumn--;

            while (ColumnHasComments(cell.Worksheet, lastColumn + 1, firstRow, lastRow))
                lastColumn++;

            return GetRange(cell.Worksheet, firstRow, firstColumn, lastRow, lastColumn);
        }

        /// <summary>
        /// Returns the count of the cells in the range.
        /// </summary>
        /// <param name="cells"></param>
        /// <returns></returns>
        public static long GetCountLarge(this Excel.Range cells)
        {
            // CountLarge is a 64-bit count, so ranges with more cells than an int can hold are
            // still counted.
            return cells.CountLarge;
        }

        public static int CellCount(this Excel.Areas areas)
        {
            int count = 0;
            foreach (Excel.Range range in areas)
            {
                // Counts are summed per area in an int, so a cell shared by two areas is counted
                // twice.
                count += range.Cells.Count;
            }
            return count;
        }

        public static Excel.Range Merge(this Excel.Areas areas)
        {
            Excel.Range range;
            if (areas.Count == 1)
            {
                // Areas is 1-based, so index 1 is the first area.
                range = areas[1];
            }
            else
            {
                range = areas[1];
                for (int i = 2; i <= areas.Count; i++)
                {
                    // Application.Range with two ranges gives the rectangle spanning both. Areas
                    // A1 and C3 therefore merge to A1:C3, which includes cells that are in no
                    // area.
                    range = LanveTec.EvneRex.ChemDrawExcelAddIn.ClassFactory.ThisApplication.Range[range, areas[i]];
                }
            }
            return range;
        }

        /// <summary>
        /// Reset the size of the diagram to the original size.
        /// </summary>
        /// <param name="selection">Diagram to resize.</param>
        internal static void ResetSize(this Excel.Shape shape)
        {
            // msoTrue makes the factor relative to the picture's original size, and scaling from
            // the top-left keeps that corner fixed. Height and width use the same factor.
            shape.ScaleHeight(LanveTec.EvneRex.ChemDrawExcelAddIn.ClassFactory.CommandHandler.PictureScaleFactor, Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
            shape.ScaleWidth(LanveTec.EvneRex.ChemDrawExcelAddIn.ClassFactory.CommandHandler.PictureScaleFactor, Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
        }

          public static Excel.Range GetRange(this Excel.Worksheet worksheet, int fromRow, int fromColumn, int? toRow, int? toColumn)
        {
            // A missing end is set to the used range's row or column count, and that count is then
            // used as an absolute row or column number.
            if (!toRow.HasValue)
                toRow = worksheet.UsedRange.Rows.Count;
            if (!toColumn.HasValue)
                toColumn = worksheet.UsedRange.Columns.Count;

            return worksheet.Range[worksheet.Cells[fromRow, fromColumn], worksheet.Cells[toRow.Value, toColumn.Value]];
        }

        /// <summary>
        /// Returns the 1-based index of the first custom property whose name matches, ignoring
        /// case, and its value when that value is a string. When nothing matches it returns -1 and
        /// sets value to null.
        /// </summary>
        internal static int GetProperty(this Excel.Worksheet worksheet, string property, out string value)
        {
            value = null;
            if (worksheet.CustomProperties.Count == 0)
                return -1;
            for (int i = 1; i <= worksheet.CustomProperties.Count; i++)
            {
                if (worksheet.CustomProperties[i].Name.Equals(property, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    value = worksheet.CustomProperties[i].Value as string;
                    return i;
                }
            }
            return -1;
        }

        internal static bool IsCdxlSheet(this Excel.Worksheet worksheet)
        {
            if (worksheet == null)
                return false;
            string value;
            // Any sheet with a cdxldocument property counts, whatever the property's value.
            return worksheet.GetProperty("cdxldocument", out value) != -1;
        }
        
        internal static void SetCdxlProperty(this Excel.Worksheet worksheet, CdxlSheetProperty property)
        {
            string propertyValue;
            // An existing property is updated in place, so this never adds a second cdxldocument
            // entry. The stored text is the object's ToString, which GetCdxlProperty reads back
            // with Parse.
            int index = worksheet.GetProperty("cdxldocument", out propertyValue);
            if (index == -1)
                worksheet.CustomProperties.Add("cdxldocument", property.ToString());
            else
                worksheet.CustomProperties[index].Value = property.ToString();
        }

        internal static CdxlSheetProperty GetCdxlProperty(this Excel.Worksheet worksheet)
        {
            string propertyValue;
            CdxlSheetProperty property = new CdxlSheetProperty();
            // Markers are tried in order: cdxldocument, then chemdrawexceldocument, then a name
            // containing CFxlNextC, then the settings sheet names, and the first that applies
            // decides. Indexes are 1-based, so > 0 means the property was found.
            if (worksheet.GetProperty("cdxldocument", out propertyValue) > 0)
                property.Parse(propertyValue);
            else if (worksheet.GetProperty("chemdrawexceldocument", out propertyValue) > 0)
            {//  PreV12.0 document
                property.Version = new Version(12, 0);
                property.SheetType = EvneRexSheetType.Version12;
                // Only the presence of cdxlautoconvert is checked; its value is not read.
                if (worksheet.GetProperty("cdxlautoconvert", out propertyValue) > 0)
                    property.AutoConvert = true;
            }
            else if (worksheet.Names.Count > 0)
            {//  PreV12.0 document? Look for CFxlNextC in names collection
                // If the sheet has names but none contains the marker, Version stays null and
                // SheetType keeps the new object's default. The settings-name check is not reached
                // in that case.
                property.Version = null;
                foreach (object aMember in worksheet.Names)
                {
                    if (((Excel.Name)aMember).Name.Contains("CFxlNextC"))
                    {
                        property.Version = new Version(11, 0);   //  Version 11.0
                        property.SheetType = EvneRexSheetType.PreVersion12;
                        break;
                    }
                }
            }
            else if (string.Compare(worksheet.Name, "CSXL_Settings", true) == 0
                || string.Compare(worksheet.Name, "Config", true) == 0)
            {
                // A sheet with one of these names is Obsolete only when it is very hidden. If it
                // is visible or normally hidden, it is treated as NonCS.
                if (worksheet.Visible == Excel.XlSheetVisibility.xlSheetVeryHidden)
                {
                    property.Version = new Version(11, 0);   //  Version 11.0
                    property.SheetType = EvneRexSheetType.Obsolete;
                }
                else
                {
                    property.Version = null;
                    property.SheetType = EvneRexSheetType.NonCS;
                }
            }
            else
            {
                property.Version = null;
                property.SheetType = EvneRexSheetType.NonCS;
            }
            return property;
        }

        internal static void SetReactantIndex(this Excel.Worksheet worksheet, int reactantIndex)
        {
            // The whole property is decoded, one index is changed, and the result is written under
            // cdxldocument. A sheet known only by an older marker therefore gains the current
            // property.
            CdxlSheetProperty cdxlSheetProperty = worksheet.GetCdxlProperty();
            cdxlSheetProperty.ReactantIndex = reactantIndex;
            worksheet.SetCdxlProperty(cdxlSheetProperty);
        }

        internal static void SetExperimentIndex(this Excel.Worksheet worksheet, int experimentIndex)
        {
            CdxlSheetProperty cdxlSheetProperty = worksheet.GetCdxlProperty();
            cdxlSheetProperty.ExperimentIndex = experimentIndex;
            worksheet.SetCdxlProperty(cdxlSheetProperty);
        }

        internal static EvneRexSheetType InferTypeFromName(this Excel.Worksheet worksheet)
        {
            // Prefix tests on the lower-cased name run in this order. For example,
            // "Experiment1_Reactants" gives ExptReactant and "Experiment1_Products" gives
            // ExptProd.
            string name = worksheet.Name.ToLower();
            if (name.StartsWith("evnerex"))
                return EvneRexSheetType.Normal;
            if (name.StartsWith("reaction"))
                return EvneRexSheetType.Reaction;
            if (name.StartsWith("reactant"))
                return EvneRexSheetType.MasterReactant;
            if (name.StartsWith("experiment"))
            {
                // Reactant is tested before products, so a name containing both gives
                // ExptReactant.
                if (name.Contains("reactant"))
                    return EvneRexSheetType.ExptReactant;
                else
                    if (name.Contains("products"))
                        return EvneRexSheetType.ExptProd;
                    else
                        return EvneRexSheetType.NonCS;
            }

            return EvneRexSheetType.NonCS;
        }

         public static object RunExecute(this Excel.Application excelApp, int commandId, object args)
        {
            // Runs the macro named Execute through ClassFactory.ThisApplication with the command
            // id and args, and returns whatever the macro returns.
            return LanveTec.EvneRex.ChemDrawExcelAddIn.ClassFactory.ThisApplication.Run("Execute", commandId, args);
        }
        private static bool HasTextOrComment(Excel.Worksheet worksheet, int row, int column)
        {
            Excel.Range cell = worksheet.Cells[row, column] as Excel.Range;
            // A cell is occupied when it has any value or any comment, CDXL or not.
            return cell.Value2 != null || cell.Comment != null;
        }

        private static bool RowHasComments(Excel.Worksheet worksheet, int row, int startCol, int endCol)
        {
            // Growth stops at the sheet edge, past the used range's row count, or when the column
            // span reaches past the used range's column count.
            if (row < 1 || row > worksheet.Rows.Count)
                return false;
            if (endCol > worksheet.UsedRange.Columns.Count || row > worksheet.UsedRange.Rows.Count)
                return false;
            Excel.Range cell = null;
            for (int col = startCol; col <= endCol; col++)
            {
                cell = worksheet.Cells[row, col] as Excel.Range;
                if (cell.Comment != null && Globals.GetCellData(cell).IsCDXLComment)
                    return true;
            }
            return false;
        }

        private static bool ColumnHasComments(Excel.Worksheet worksheet, int column, int startRow, int endRow)
        {
            // These are the same limits as for rows, applied to the candidate column and the row
            // span.
            if (column < 1 || column > worksheet.Columns.Count)
                return false;
            if (column > worksheet.UsedRange.Columns.Count || endRow > worksheet.UsedRange.Rows.Count)
                return false;
            Excel.Range cell = null;
            for (int row = startRow; row <= endRow; row++)
            {
                cell = worksheet.Cells[row, column] as Excel.Range;
                if (cell.Comment != null && Globals.GetCellData(cell).IsCDXLComment)
                    return true;
            }
            return false;
        }

        public static void WriteToFile(this byte[] array, string filename, bool append, System.Text.Encoding encoding)
        {
            // With append the bytes are added to an existing file; otherwise it is truncated. The encoding affects only string writes,
            // and the byte array is written as is.
            using (System.IO.FileStream fileStream = new System.IO.FileStream(filename, append ? System.IO.FileMode.Append : System.IO.FileMode.Create))
            {
                using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fileStream, encoding))
                {
                    writer.Write(array);
                    writer.Close();
                }
            }
        }        
    }
}
