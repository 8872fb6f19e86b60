/*
 * Moves worksheet ranges through the clipboard together with per-cell sizes and chemical structure
 * data. CopyToClipboard walks the range and records each cell's height and width in a grid. It
 * takes the structure bytes of the first cell that carries add-in comment data, loads them into
 * the ChemDraw control and reads other structure formats back from it. It then wraps the current
 * clipboard object in a CDXLDataObject that holds the grid and those formats. PasteFromClipboard
 * reads the grid back through GetCDXLTable, enlarges target cells and clears their comments.
 * Formats registers the custom format names with Windows once, in its static constructor.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Excel=Microsoft.Office.Interop.Excel;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.ClipboardHelper
{
	#region ClipboardManager
	internal static class ClipboardManager
	{
		#region Formats
        public static class Formats
		{
			public const string MDLSKFormatString = "MDLSK";
			public const string MDLCTFormatString = "MDLCT";
			public const string CSExcelFormatString = "CS_Excel";
			public const string CDXLTableFormatString = "CDXLTable";

			public const string CDSDFormatString = "ChemDraw Structure Data";
			public const string CDIFFormatString = "ChemDraw Interchange Format";
			public const string CDTextStylesFormatString = "ChemDraw Text Styles";

			public static readonly int MDLSKFormatIdentifier;
			public static readonly int MDLCTFormatIdentifier;
			public static readonly int CSExcelFormatIdentifier;
			public static readonly int CDXLTableFormatIdentifier;
			public static readonly int CDSDFormatIdentifier;
			public static readonly int CDIFFormatIdentifier;
			public static readonly int CDTextStylesFormatIdentifier;

			/// <summary>
			/// Runs once, on first use of any Formats member. Windows returns the same identifier
			/// each time the same name is registered, so these ids match those of any other program
			/// using these names.
			/// </summary>
			static Formats()
			{
				MDLSKFormatIdentifier       = RegisterClipboardFormatA(MDLSKFormatString);
				MDLCTFormatIdentifier       = RegisterClipboardFormatA(MDLCTFormatString);
				CSExcelFormatIdentifier     = RegisterClipboardFormatA(CSExcelFormatString);
				CDXLTableFormatIdentifier   = RegisterClipboardFormatA(CDXLTableFormatString);
				CDSDFormatIdentifier        = RegisterClipboardFormatA(CDSDFormatString);
				CDIFFormatIdentifier        = RegisterClipboardFormatA(CDIFFormatString);
				CDTextStylesFormatIdentifier= RegisterClipboardFormatA(CDTextStylesFormatString);
			}
			
		}
		#endregion

		#region Public Methods
		[DllImport("user32", EntryPoint = "RegisterClipboardFormat")]
		public static extern int RegisterClipboardFormatA(string lpString);

		[DllImport ("user32.dll", EntryPoint = "IsClipboardFormatAvailable", ExactSpelling = true, CharSet = CharSet.Auto)]
		public static extern bool IsClipboardFormatAvailable(uint format);

		public static void CopyToClipboard(Excel.Range range)
		{
            CDXLTableContent[,] cdxlContent = null;
			// The grid is limited to the used area of the sheet: rowSize is the used range's first
			// row plus its row count, capped at the range's row count. For example, a used range
			// starting at row 3 with 5 rows gives 8, so a 10-row range yields 8 rows and a 4-row
			// range yields 4. Columns are worked out the same way.
			int rowSize = range.Worksheet.UsedRange.Row + range.Worksheet.UsedRange.Rows.Count;
			rowSize = rowSize > range.Rows.Count ? range.Rows.Count : rowSize;

			int colSize = range.Worksheet.UsedRange.Column + range.Worksheet.UsedRange.Columns.Count;
			colSize = colSize > range.Columns.Count ? range.Columns.Count : colSize;
			
			cdxlContent = new CDXLTableContent[rowSize, colSize];

			Excel.Range cell = null;
            byte[] cdif = null;
			CDXLTableContent ctc = null;
			for (int i = 0; i < rowSize; i ++)
			{
				for (int j = 0; j < colSize; j++)
				{
					cell = range.Cells[i + 1, j + 1] as Excel.Range;
					ctc = new CDXLTableContent();
					ctc.CellHeight = cell.RowHeight;
					ctc.CellWidth = cell.ColumnWidth;
                    
					CellData cellData = Globals.GetCellData(cell);
					// Only the first cell with add-in comment data supplies the structure; later
					// ones are ignored.
					if (cellData.IsCDXLComment && cdif == null)
					{
						cdif = cellData.Data;
					}

					cdxlContent[i, j] = ctc;
				}
			}

            // The structure must be loaded into the ChemDraw control before the formats below are
            // read back from its data object.
            if (cdif != null)
            {
                //ChemDrawControl will clear clipboard 
                //and set it with CDIF format if structure will be modified.
                ClassFactory.ChemDrawControl.DataObject.SetData(cdif, Formats.CDIFFormatIdentifier);
            }
            
            //post process clipboard data:
            //Rebuild data into CDXLDataObject
            // - store cell sizes information;
            // - store tables as "scientific data" formats(ChemDraw data types) for ease of pasting;
            CDXLDataObject dataObject
                = new CDXLDataObject(
                    Clipboard.GetDataObject(),
                    Formats.CDXLTableFormatString,
                    cdxlContent);

            // Each format is read from the ChemDraw control's data object when a structure was
            // copied. Otherwise, or when the control lacks the format, it is stored as null.
            dataObject.AddFormat(
                Formats.CDIFFormatString,
                cdif == null ? null : GetCDAXMemoryStreamFor(Formats.CDIFFormatIdentifier));

            dataObject.AddFormat(
                Formats.CDSDFormatString,
                cdif == null ? null : GetCDAXMemoryStreamFor(Formats.CDSDFormatIdentifier));

            dataObject.AddFormat(
                Formats.MDLCTFormatString,
                cdif == null ? null : GetCDAXMemoryStreamFor(Formats.MDLCTFormatIdentifier));

            dataObject.AddFormat(
                Formats.MDLSKFormatString,
                cdif == null ? null : GetCDAXMemoryStreamFor(Formats.MDLSKFormatIdentifier));

            // Replaces the clipboard contents with the wrapper, whose inner object is the
            // clipboard content captured above, so the formats already on the clipboard stay
            // readable.
            Clipboard.SetDataObject(dataObject);
		}

		public static void PasteFromClipboard(Excel.Range range)
		{
			CDXLTableContent[,] cdxlContent = GetCDXLTable();

			if (null != cdxlContent)
			{
                Excel.Worksheet worksheet = range.Worksheet;
				Excel.Range cell = null;
				for (int i = 0; i < cdxlContent.GetLength(0); i ++)
				{
                    for (int j = 0; j < cdxlContent.GetLength(1); j++)
                    {
                        // Target cells are offset from the active cell, not from the range passed
                        // in; only the range's worksheet is used.
                        cell = worksheet.Cells[((Excel.Range)ClassFactory.ThisApplication.ActiveCell).Row + i, ((Excel.Range)ClassFactory.ThisApplication.ActiveCell).Column + j] as Excel.Range;

                        // Hidden source cells (zero recorded height) leave the target cell
                        // untouched.
                        if (!cdxlContent[i, j].IsHidden)
                        {
                            //if a cell is smaller we should defend content copyed to the cell
                            if (cell.RowHeight < cdxlContent[i, j].CellHeight)
                            {
                                cell.RowHeight = cdxlContent[i, j].CellHeight;
                            }

                            if (cell.ColumnWidth < cdxlContent[i, j].CellWidth)
                            {
                                cell.ColumnWidth = cdxlContent[i, j].CellWidth;
                            }

                            // When an existing comment holds add-in data, its picture is deleted
                            // first; then every comment on the cell is cleared.
                            if (cell.Comment != null)
                            {
                                if (Globals.GetCellData(cell).IsCDXLComment)
                                {
                                    ClassFactory.CommandHandler.DeletePicture(worksheet, cell);
                                }
                                cell.ClearComments();
                            }
                        }
                    }
				}
			}
		}

		/// <summary>
		/// Returns null when the clipboard has no CDXLTable format or the stored object is not a
		/// grid of CDXLTableContent.
		/// </summary>
		public static CDXLTableContent[,] GetCDXLTable()
		{
			IDataObject data = Clipboard.GetDataObject();
			if (data.GetDataPresent(Formats.CDXLTableFormatString))
			{
				return data.GetData(Formats.CDXLTableFormatString) as CDXLTableContent[,];
			}
			else
			{
				return null;
			}
		}
		#endregion

		#region Private Helpers
        /// <summary>
        /// Any failure yields null instead of an exception, including the control returning
        /// something other than a byte array, which hands null to the MemoryStream constructor.
        /// </summary>
        private static MemoryStream GetCDAXMemoryStreamFor(int format)
		{
			try
			{
                return new MemoryStream(ClassFactory.ChemDrawControl.DataObject.GetData(format) as byte[]);
			}
			catch
			{
				return null;
			}
		}
		#endregion

		#region CDXLTableContent (internal class)
		/// <summary>
		/// Marked Serializable so the grid can be stored on the clipboard under a custom format.
		/// </summary>
		[Serializable]
		internal class CDXLTableContent
		{
			public double CellHeight
			{
				get; set;
			}
			public double CellWidth
			{
				get; set;
			}
			
			/// <summary>
			/// Height zero is the only test for hidden; width is not checked.
			/// </summary>
			public bool IsHidden
			{
				get { return CellHeight == 0; }
			}
		}
		#endregion
	}
	#endregion
}
