using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LanveTec.ChemScript22;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Properties;
using Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using ChemFinder = LanveTec.EvneRex.Interop.ChemFinder;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers
{
	/// <summary>
	/// The command handler's state, its pictures, formula formatting, table and ChemFinder helpers
	/// and the conversions of older sheets.
	/// </summary>
	internal partial class CommandHandler
	{
		#region Constants
		/// <summary>
		/// The error ChemFinder raises for a search without hits.
		/// </summary>
		private const int ChemFinderNoHitsErrorCode = unchecked((int)0x80040200);
		private const string ChemFinderProgId = "ChemFinder22.Application";
		private const string ChemFinderProcessName = "ChemFinder";
		/// <summary>
		/// A click on a structure picture runs the callback macro with command 1003.
		/// </summary>
		private const string PictureClickMacro = "ChemDrawExcel22.xla!'Execute \"1003\", 0'";
		/// <summary>
		/// The standard column (8.43 characters) is 48 points wide.
		/// </summary>
		private const double PointsPerCharacter = 48 / 8.43;
		#endregion

		#region Fields
		private readonly UndoRedoManager _undoRedoManager;
		private Excel.Range _ActiveCell;
		private Excel.Worksheet _ActiveSheet;
		private Excel.Range _Selection;
		private readonly List<Excel.Shape> _AddedShapes = new List<Excel.Shape>();
		private readonly Dictionary<Excel.Range, ShapeData> _resizeMap = new Dictionary<Excel.Range, ShapeData>();
		private List<int> _chemFinderProcessesBefore = new List<int>();

		internal Commands _CommandName = Commands.None;
		internal bool _ExternalCall;
		internal object[] _ExternalCallArgs;
		internal object[] _ExternalCallReturnVals;
		internal bool _SearchPerformed;
		internal bool? _CFReactantSearch;
		private bool _CombiSearchPerformed;
		private bool? _GDIQuotaExceeded;
		private bool _problemStructureExists;
		private DateTime _executionTime;

		private Excel.Range Table;
		private string _SelectedCFPrimaryKey;
		private string _SelectedExcelPrimaryKey;
		private int _UpdateFieldCount;
		private bool[] _UpdateThisExcelColumn;
		private int _importStartRow;
		private bool _appendingToTable;

		/// <summary>
		/// Screen pixels per point.
		/// </summary>
		internal readonly float _PixelsPerPoint;
		/// <summary>
		/// The size of a structure picture relative to the picture the ChemDraw control draws.
		/// </summary>
		internal float PictureScaleFactor = 1.0f;
		/// <summary>
		/// The open Resize Structures dialog, or null.
		/// </summary>
		internal frmResize ResizeDialog;

		internal readonly string HelpFileName = Path.Combine(ExcelAddIn.ExecutingAssemblyLocation, "ChemDrawExcel22.pdf");
		internal readonly string CombiHelpFileName = Path.Combine(ExcelAddIn.ExecutingAssemblyLocation, "ChemDrawExcelCombiChem22.pdf");
		/// <summary>
		/// The named destinations in the PDF help for topic ids; topics without one open the
		/// combinatorial chemistry chapter.
		/// </summary>
		private readonly Dictionary<string, string> _PDFHelpMap = new Dictionary<string, string>();

		internal event EventHandler<OperationEventArgs> OperationInit;
		internal event EventHandler<OperationEventArgs> OperationProgress;
		internal event EventHandler<OperationEventArgs> OperationComplete;
		#endregion

		public CommandHandler()
		{
			_undoRedoManager = new UndoRedoManager();
			using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
			{
				_PixelsPerPoint = screen.DpiX / 72f;
			}
			OperationInit += CommandHandler_OperationInit;
			OperationProgress += CommandHandler_OperationProgress;
			OperationComplete += CommandHandler_OperationComplete;
		}

		#region Properties
		internal UndoRedoManager UndoRedoManager
		{
			get { return _undoRedoManager; }
		}

		internal Excel.Worksheet ActiveSheet
		{
			get { return _ActiveSheet; }
			set { _ActiveSheet = value; }
		}

		/// <summary>
		/// When set, the range commands work on instead of the host's selection.
		/// </summary>
		internal Excel.Range UseThisSelection { get; set; }

		/// <summary>
		/// Set while commands run without dialogs (the progress dialog is not shown).
		/// </summary>
		internal bool NoCommandUI { get; set; }
		#endregion

		/// <summary>
		/// Shows the progress dialog for an operation that reports progress.
		/// </summary>
		private void CommandHandler_OperationInit(object sender, OperationEventArgs e)
		{
			if (false == NoCommandUI)
			{
				ClassFactory.ProgressForm.ShowProgressDialog(ClassFactory.Win32hWnd, e.Icon);
				ClassFactory.ProgressForm.ProgressMax = e.TotalCount;
				ClassFactory.ProgressForm.Message = e.DialogMessage;
			}
		}

		/// <summary>
		/// Takes the range the command works on (UseThisSelection, else the host's selection) into
		/// _Selection; false when the selection is not a range (a picture, say).
		/// </summary>
		private bool SelectionIsRange()
		{
			_Selection = UseThisSelection ?? ClassFactory.ThisApplication.Selection as Excel.Range;
			return _Selection != null;
		}

		private void MessagePopupOnTop(string message)
		{
			using (Form topmost = new Form { TopMost = true })
			{
				MessageBox.Show(topmost, message, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		#region Pictures
		/// <summary>
		/// Draws the structure through the ChemDraw control as a picture anchored on the cell
		/// (replacing the cell's picture), grows the cell to fit it and stores the structure, the
		/// text and the picture's name in the cell. A structure the control cannot draw is stored
		/// without a picture: null is returned and the command reports a problem structure.
		/// </summary>
		internal Excel.Shape AddPicture(Excel.Worksheet worksheet, byte[] data, Excel.Range cell, string text)
		{
			DeletePicture(worksheet, cell);
			string pictureFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
			Excel.Shape shape;
			try
			{
				ClassFactory.ChemDrawControl.set_Data("chemical/x-cdx", data);
				File.WriteAllBytes(pictureFile, (byte[])ClassFactory.ChemDrawControl.get_Data("image/png"));
				shape = worksheet.Shapes.AddPicture(pictureFile, MsoTriState.msoFalse, MsoTriState.msoTrue, Convert.ToSingle(cell.Left), Convert.ToSingle(cell.Top), -1, -1);
			}
			catch (Exception e)
			{
				Logger.TraceException("CommandHandler::AddPicture", e);
				_problemStructureExists = true;
				Globals.SetCellData(cell, text, null, data);
				return null;
			}
			finally
			{
				File.Delete(pictureFile);
			}
			shape.ResetSize();
			shape.OnAction = PictureClickMacro;
			// Moves with its cell during the command; Execute sets move-and-size afterwards.
			shape.Placement = Excel.XlPlacement.xlMove;
			_AddedShapes.Add(shape);
			FitCellToPicture(cell, shape);
			Globals.SetCellData(cell, text, shape.Name, data);
			if (((Excel.Pictures)worksheet.Pictures(Type.Missing)).Count > ClassFactory.GDIQuota)
			{
				_GDIQuotaExceeded = true;
			}
			return shape;
		}

		/// <summary>
		/// Grows the cell to the picture's size, or also shrinks it to the picture where allowed.
		/// </summary>
		private static void FitCellToPicture(Excel.Range cell, Excel.Shape shape, bool reduceWidth, bool reduceHeight)
		{
			double width = shape.Width / PointsPerCharacter;
			if (cell.ColumnWidth < width || reduceWidth)
				cell.ColumnWidth = width;
			if (cell.RowHeight < shape.Height || reduceHeight)
				cell.RowHeight = shape.Height;
		}

		/// <summary>
		/// Fits the cell to the picture, shrinking it where the AlignPicture setting allows.
		/// </summary>
		private static void FitCellToPicture(Excel.Range cell, Excel.Shape shape)
		{
			optAlignPictures align = (optAlignPictures)Settings.Default.AlignPicture;
			FitCellToPicture(cell, shape, align == optAlignPictures.CanReduceColumnWidth || align == optAlignPictures.Both,
				align == optAlignPictures.CanReduceColumnHeight || align == optAlignPictures.Both);
		}

		/// <summary>
		/// The picture of the structure cell, or null (traced) when the cell names none or it is gone.
		/// </summary>
		private static Excel.Shape PictureOf(Excel.Worksheet worksheet, CellData cellData, string caller)
		{
			try
			{
				return cellData.ObjectName == null ? null : worksheet.Shapes.Item(cellData.ObjectName);
			}
			catch (Exception)
			{
				Trace.WriteLine(caller + "::Error while trying to access Shape: " + cellData.ObjectName);
				return null;
			}
		}

		/// <summary>
		/// Deletes the picture of the cell's structure and drops its name from the cell data.
		/// </summary>
		internal void DeletePicture(Excel.Worksheet worksheet, Excel.Range cell)
		{
			CellData cellData = Globals.GetCellData(cell);
			if (cellData.ObjectName == null)
				return;
			try
			{
				worksheet.Shapes.Item(cellData.ObjectName).Delete();
			}
			catch (Exception)
			{
				Trace.WriteLine("DeletePicture::Error while trying to access Shape: " + cellData.ObjectName);
			}
			Globals.SetCellData(cell, cellData.Text, null, cellData.Data);
		}

		/// <summary>
		/// Shows the pictures of the structures in the selection, drawing the ones that have none.
		/// </summary>
		internal void ShowPicture()
		{
			if (!SelectionIsRange())
				return;
			Excel.Worksheet worksheet = _Selection.Worksheet;
			_Selection.LimitToUsedRange().ForEachCSCell((cell, cellData) =>
			{
				Excel.Shape shape = PictureOf(worksheet, cellData, "ShowPicture");
				if (shape == null)
					AddPicture(worksheet, cellData.Data, cell, cellData.Text);
				else
					shape.Visible = MsoTriState.msoTrue;
			});
		}

		/// <summary>
		/// Hides the pictures of the structures in the selection; the cells keep the pictures' names.
		/// </summary>
		internal void HidePicture()
		{
			if (!SelectionIsRange())
				return;
			Excel.Worksheet worksheet = _Selection.Worksheet;
			_Selection.LimitToUsedRange().ForEachCSCell((cell, cellData) =>
			{
				Excel.Shape shape = PictureOf(worksheet, cellData, "HidePicture");
				if (shape != null)
					shape.Visible = MsoTriState.msoFalse;
			});
		}

		/// <summary>
		/// Puts the shown pictures of the structures in the selection back to their original size
		/// and fits their cells to them.
		/// </summary>
		private void ResetPicture()
		{
			if (SelectionIsRange())
				FitCellsToPictures(_Selection, true);
		}

		/// <summary>
		/// Run after every sort: the structure cells of the sorted region (the selection, or its
		/// region when one cell is selected) are fitted to the pictures that moved into them.
		/// </summary>
		private void ResizeOnSort()
		{
			if (SelectionIsRange())
				FitCellsToPictures(_Selection.Cells.Count == 1 ? _Selection.CurrentRegion : _Selection, false);
		}

		/// <summary>
		/// Fits the structure cells of the range to their shown pictures, each put back to its
		/// original size first when resetSize.
		/// </summary>
		private void FitCellsToPictures(Excel.Range range, bool resetSize)
		{
			Excel.Worksheet worksheet = range.Worksheet;
			range.LimitToUsedRange().ForEachCSCell((cell, cellData) =>
			{
				Excel.Shape shape = PictureOf(worksheet, cellData, "FitCellsToPictures");
				if (shape == null || shape.Visible != MsoTriState.msoTrue)
					return;
				if (resetSize)
					shape.ResetSize();
				FitCellToPicture(cell, shape);
			});
		}

		/// <summary>
		/// Starts resizing the shown pictures of the selection: their sizes are recorded and the
		/// Resize Structures dialog opens beside Excel's window without waiting, while the user
		/// resizes them. Its OK fits the cells; its Cancel, or another selection, ends the resize.
		/// </summary>
		private void ResizePicture()
		{
			if (!SelectionIsRange())
				return;
			CloseResizeDialog();
			_Selection.ForEach(SavePictureSize, true);
			if (_resizeMap.Count == 0)
				return;
			Excel.Application application = ClassFactory.ThisApplication;
			ResizeDialog = new frmResize();
			ResizeDialog.Location = new Point((int)((application.Left + application.Width) * _PixelsPerPoint) - ResizeDialog.Width - 12,
				(int)(application.Top * _PixelsPerPoint) + 12);
			ResizeDialog.Show(ClassFactory.Win32hWnd);
		}

		/// <summary>
		/// Ends resizing: each resized picture's cell is fitted to it (shrunk where the dialog
		/// allows), and the dialog closes.
		/// </summary>
		internal void ResizePictureEnd()
		{
			foreach (KeyValuePair<Excel.Range, ShapeData> item in _resizeMap)
				FitCellToPicture(item.Key, item.Value.Shape, ResizeDialog.DecreaseColumnWidth, ResizeDialog.DecreaseRowHeight);
			CloseResizeDialog();
		}

		/// <summary>
		/// Cancels resizing; with restoreSizes the pictures get back the sizes they had.
		/// </summary>
		internal void ResizePictureCancel(bool restoreSizes)
		{
			if (restoreSizes)
			{
				foreach (ShapeData shapeData in _resizeMap.Values)
				{
					shapeData.Shape.ScaleWidth(shapeData.ShapeSize.Width / shapeData.Shape.Width, MsoTriState.msoFalse);
					shapeData.Shape.ScaleHeight(shapeData.ShapeSize.Height / shapeData.Shape.Height, MsoTriState.msoFalse);
				}
			}
			CloseResizeDialog();
		}

		private void CloseResizeDialog()
		{
			if (ResizeDialog != null)
			{
				ResizeDialog.Close();
				ResizeDialog = null;
			}
			_resizeMap.Clear();
		}
		#endregion

		#region Formulas
		/// <summary>
		/// Formats the formulas in the range's cells: counts after an element or bracket as
		/// subscript, a trailing charge sign as superscript.
		/// </summary>
		private void FormatFormulaColumn(Excel.Range range)
		{
			foreach (Excel.Range cell in range.LimitToUsedRange().Cells)
			{
				string formula = cell.Value2 as string;
				if (string.IsNullOrEmpty(formula))
					continue;
				byte[] formatFlags = new byte[formula.Length];
				for (int i = 0; i < formula.Length; i++)
				{
					if (char.IsDigit(formula[i]) && i > 0 && (char.IsLetter(formula[i - 1]) || formula[i - 1] == ')' || formatFlags[i - 1] == (byte)FormatFlags.Subscript))
						formatFlags[i] = (byte)FormatFlags.Subscript;
					else if ((formula[i] == '+' || formula[i] == '-') && i == formula.Length - 1)
						formatFlags[i] = (byte)FormatFlags.Superscript;
				}
				FormatFormulaWithFlags(cell, formatFlags);
			}
		}

		/// <summary>
		/// Formats the cell's text with one FormatFlags value per character (null: no formatting).
		/// </summary>
		private void FormatFormulaWithFlags(Excel.Range cell, byte[] formatFlags)
		{
			if (formatFlags == null)
				return;
			for (int start = 0, end; start < formatFlags.Length; start = end)
			{
				FormatFlags flag = (FormatFlags)formatFlags[start];
				for (end = start + 1; end < formatFlags.Length && formatFlags[end] == formatFlags[start]; end++) ;
				if (flag == FormatFlags.Normal)
					continue;
				Excel.Font font = cell.get_Characters(start + 1, end - start).Font;
				if (flag == FormatFlags.Subscript)
					font.Subscript = true;
				else if (flag == FormatFlags.Superscript)
					font.Superscript = true;
				else
					font.ColorIndex = 16;
			}
		}

		/// <summary>
		/// The plain text of an HTML formula (as ChemFinder gives it) and a FormatFlags value per
		/// character from its sub and sup tags.
		/// </summary>
		internal byte[] FormulaHtmlToFormatFlags(string formulaHtml, out string plainText)
		{
			StringBuilder text = new StringBuilder();
			List<byte> formatFlags = new List<byte>();
			FormatFlags flag = FormatFlags.Normal;
			foreach (Match part in Regex.Matches(formulaHtml ?? string.Empty, @"<(/?)(\w+)[^>]*>|[^<]+"))
			{
				string tag = part.Groups[2].Value.ToLowerInvariant();
				if (tag == "sub" || tag == "sup")
					flag = part.Groups[1].Value == "/" ? FormatFlags.Normal : tag == "sub" ? FormatFlags.Subscript : FormatFlags.Superscript;
				else if (!part.Groups[2].Success)
				{
					string characters = WebUtility.HtmlDecode(part.Value);
					text.Append(characters);
					formatFlags.AddRange(Enumerable.Repeat((byte)flag, characters.Length));
				}
			}
			plainText = text.ToString();
			return formatFlags.ToArray();
		}
		#endregion

		#region Tables
		/// <summary>
		/// Marks the imported records of a reactant sheet as used: the use column (A) of each
		/// imported row gets the use text.
		/// </summary>
		private void AddUseColumn(int recordCount)
		{
			int firstRow = _appendingToTable ? _importStartRow : _importStartRow + 1;
			_ActiveSheet.GetRange(firstRow, 1, firstRow + recordCount - 1, 1).Value2 = Resources.CombiUseReactant;
		}

		/// <summary>
		/// Whether a visible picture is anchored in the row.
		/// </summary>
		private bool AnyVisibleInRow(Excel.Range row)
		{
			foreach (Excel.Shape shape in _ActiveSheet.Shapes)
			{
				if (shape.Visible == MsoTriState.msoTrue && shape.TopLeftCell.Row == row.Row)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The column of Table whose header is columnName (ignoring case), or -1.
		/// </summary>
		private int IndexOfLinkColumn(string columnName)
		{
			for (int column = 1; column <= Table.Columns.Count; column++)
			{
				if (string.Equals(Convert.ToString(((Excel.Range)Table.Cells[1, column]).Value2), columnName, StringComparison.CurrentCultureIgnoreCase))
					return column;
			}
			return -1;
		}
		#endregion

		#region ChemFinder
		/// <summary>
		/// The running ChemFinder, or a new one; returns true when it was started here (and
		/// KillChemFinderApp is to end it). app is null when ChemFinder cannot be started.
		/// </summary>
		internal bool GetChemFinderApp(out ChemFinder.Application app)
		{
			try
			{
				app = (ChemFinder.Application)Marshal.GetActiveObject(ChemFinderProgId);
				return false;
			}
			catch (Exception)
			{
				Trace.WriteLine("GetChemFinderApp> No running ChemFinder, starting one");
			}
			try
			{
				_chemFinderProcessesBefore = Process.GetProcessesByName(ChemFinderProcessName).Select(p => p.Id).ToList();
				app = new ChemFinder.Application();
				return true;
			}
			catch (Exception e)
			{
				Logger.WriteLog("CommandHandler::GetChemFinderApp", e, EventLogEntryType.Error);
				app = null;
				return false;
			}
		}

		/// <summary>
		/// Ends the ChemFinder processes started since GetChemFinderApp started one.
		/// </summary>
		internal void KillChemFinderApp()
		{
			foreach (Process process in Process.GetProcessesByName(ChemFinderProcessName))
			{
				if (!_chemFinderProcessesBefore.Contains(process.Id))
					process.Kill();
			}
		}
		#endregion

		#region Conversions
		/// <summary>
		/// Makes a cell holding base64 CDX a structure cell: picture, cell data and formula.
		/// </summary>
		internal void ConvertBase64Data(Excel.Worksheet worksheet, Excel.Range cell)
		{
			AddStructure(worksheet, Convert.FromBase64String((string)cell.Value2), cell);
		}

		/// <summary>
		/// Makes the cell a structure cell of the CDX data: picture, cell data and formatted formula.
		/// </summary>
		internal void AddStructure(Excel.Worksheet worksheet, byte[] data, Excel.Range cell)
		{
			byte[] formatFlags;
			string formula = GetFormulaFromClipboardMol(data, out formatFlags);
			AddPicture(worksheet, data, cell, formula);
			cell.Value2 = formula;
			FormatFormulaWithFlags(cell, formatFlags);
		}

		/// <summary>
		/// Brings a sheet to this version: structure comments of the older form get their picture
		/// and cell data again, base64 CDX cells become structure cells (when converting), and the
		/// sheet is marked with the current version and its type (taken from its name when it had
		/// none, Normal by default).
		/// </summary>
		internal void ConvertUpgradeInternal(bool convert, Excel.Worksheet worksheet)
		{
			EvneRexSheetType sheetType = worksheet.GetCdxlProperty().SheetType;
			if (sheetType >= EvneRexSheetType.NonCS)
			{
				sheetType = worksheet.InferTypeFromName();
				if (sheetType == EvneRexSheetType.NonCS)
					sheetType = EvneRexSheetType.Normal;
			}
			worksheet.UsedRange.ForEach((cell, index) =>
			{
				CSDataType dataType = cell.GetCSDataType();
				if (convert && dataType == CSDataType.Base64Data)
					ConvertBase64Data(worksheet, cell);
				else if (dataType == CSDataType.Version12Comment)
					AddPicture(worksheet, cell.GetCellData().Data, cell, cell.Value2 as string);
				return true;
			}, false);
			worksheet.SetCdxlProperty(new CdxlSheetProperty { Version = Globals.CdxlVersion, SheetType = sheetType });
		}

		private void ConvertWorksheet()
		{
			ConvertOrUpgrade(true);
		}

		private void UpgradeWorkbook()
		{
			ConvertOrUpgrade(false);
		}

		/// <summary>
		/// Makes plain sheets structure sheets (convert), or brings structure sheets of older
		/// versions to this one: the SDK call converts the sheet it names without dialogs; else the
		/// sheets the user picks are processed with progress, which Cancel stops.
		/// </summary>
		private void ConvertOrUpgrade(bool convert)
		{
			if (_ExternalCall)
			{
				NoCommandUI = true;
				try
				{
					ConvertUpgradeInternal(true, (Excel.Worksheet)ClassFactory.ThisApplication.Worksheets[_ExternalCallArgs[0]]);
				}
				finally
				{
					NoCommandUI = false;
				}
			}
			else
			{
				// frmConvert lists these sheets.
				if (!ClassFactory.ThisApplication.Worksheets.Cast<Excel.Worksheet>().Select(sheet => sheet.GetCdxlProperty())
					.Any(property => property.Version != Globals.CdxlVersion && (property.SheetType == EvneRexSheetType.NonCS) == convert))
				{
					MessageBox.Show(Resources.Msg_NoSheetsToConvert, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				List<Excel.Worksheet> sheets;
				using (frmConvert dialog = new frmConvert(convert))
				{
					if (dialog.ShowDialog(ClassFactory.Win32hWnd) != DialogResult.OK)
						return;
					sheets = dialog.SelectedSheets;
				}
				OperationEventArgs e = new OperationEventArgs(sheets.Count, convert ? ProgressDisplayIcon.ConvertWorksheet : ProgressDisplayIcon.UpgradeWorkbook,
					Resources.Msg_ProcessingCells) { SubTotalCount = sheets.Count };
				OperationInit(this, e);
				int processed = 0;
				while (processed < sheets.Count && !e.Cancel)
				{
					ConvertUpgradeInternal(convert, sheets[processed]);
					e.ProcessedCount = e.SubProcessedCount = ++processed;
					OperationProgress(this, e);
				}
				if (processed < sheets.Count)
					MessageBox.Show(Resources.Msg_ConvertUpgradeSheetsNotProcessed, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
				if (!convert)
					FillCombiData(ClassFactory.ThisApplication.ActiveWorkbook);
			}
			if (_ActiveSheet.IsCdxlSheet())
				Globals.LastWorksheetWasCdxl = Globals.SetKeyHandlers(_ActiveSheet);
		}

		/// <summary>
		/// Rebuilds the combinatorial data of an opened workbook from its sheets: the reaction
		/// sheet and its reaction, the master reactant sheets in reactant order, and the sheets of
		/// each experiment.
		/// </summary>
		internal void FillCombiData(Excel.Workbook workbook)
		{
			WorkbookData workbookData = new WorkbookData();
			foreach (Excel.Worksheet worksheet in workbook.Worksheets)
			{
				CdxlSheetProperty property = worksheet.GetCdxlProperty();
				WorkbookData.ExperimentData experiment;
				switch (property.SheetType)
				{
					case EvneRexSheetType.Reaction:
						workbookData._ReactionSheet = worksheet;
						break;
					case EvneRexSheetType.MasterReactant:
						workbookData._MasterReactantSheets.Add(worksheet);
						break;
					case EvneRexSheetType.ExptReactant:
					case EvneRexSheetType.ExptProd:
						if (!workbookData._Experiments.TryGetValue(property.ExperimentIndex, out experiment))
							workbookData._Experiments[property.ExperimentIndex] = experiment = new WorkbookData.ExperimentData();
						if (property.SheetType == EvneRexSheetType.ExptProd)
							experiment._ProductSheet = worksheet;
						else
							experiment._ExperimentSheets.Add(worksheet);
						break;
				}
			}
			workbookData._MasterReactantSheets.Sort((a, b) => a.GetCdxlProperty().ReactantIndex.CompareTo(b.GetCdxlProperty().ReactantIndex));
			if (workbookData._ReactionSheet != null)
			{
				CellData reaction = Globals.GetCellData(workbookData._ReactionSheet.Cells[2, 1] as Excel.Range);
				if (reaction.Data != null)
					workbookData._CSEnumerator = new CombiChem(ReactionData.LoadData(Convert.ToBase64String(reaction.Data)));
			}
			ClassFactory.WorkbookData[workbook.Name] = workbookData;
		}
		#endregion
	}
}
