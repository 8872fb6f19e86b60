// STAND-IN for the Excel primary interop assembly (Microsoft.Office.Interop.Excel), not the real
// one: only the types and members the add-in calls, under their real names, with the real enum
// values. COM indexed properties that C# cannot declare (X.Range[a, b], X.Resize[r, c]) are reached
// through RangeIndexer; members the add-in reads as VARIANTs stay `dynamic`. The in-memory
// workbook behind them is in Application.cs, Worksheet.cs, Range.cs and Shapes.cs. Shapes.AddPicture,
// Range.Left/Top and Application.AddIns serve the add-in's AddPicture and GetAddIns, which its
// sources call but do not hold.
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// Each enum here holds only some of Excel's members, with Excel's values; Excel's own enums
	/// have more, such as xlNo in XlYesNoGuess and xlByRows in XlSearchOrder.
	/// </summary>
	public enum XlBuiltInDialog { xlDialogSort = 39, xlDialogFunctionWizard = 450 }
	public enum XlColorIndex { xlColorIndexNone = -4142 }
	public enum XlCommentDisplayMode { xlCommentIndicatorOnly = -1 }
	public enum XlCutCopyMode { xlCopy = 1, xlCut = 2 }
	public enum XlDeleteShiftDirection { xlShiftToLeft = -4159 }
	public enum XlInsertShiftDirection { xlShiftDown = -4121, xlShiftToRight = -4161 }
	public enum XlHAlign { xlHAlignLeft = -4131 }
	public enum XlLinkType { xlLinkTypeExcelLinks = 1 }
	public enum XlLookAt { xlWhole = 1 }
	public enum XlMousePointer { xlDefault = -4143, xlWait = 2 }
	public enum XlPlacement { xlMoveAndSize = 1, xlMove = 2, xlFreeFloating = 3 }
	public enum XlRangeAutoFormat { xlRangeAutoFormatNone = -4142 }
	public enum XlReferenceStyle { xlA1 = 1 }
	public enum XlSearchDirection { xlNext = 1, xlPrevious = 2 }
	public enum XlSearchOrder { xlByColumns = 2 }
	public enum XlSheetType { xlWorksheet = -4167 }
	public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }
	public enum XlSortDataOption { xlSortNormal = 0 }
	public enum XlSortMethod { xlPinYin = 1 }
	public enum XlSortOrder { xlAscending = 1, xlDescending = 2 }
	public enum XlSortOrientation { xlSortColumns = 1, xlSortRows = 2 }
	public enum XlVAlign { xlVAlignCenter = -4108 }
	public enum XlYesNoGuess { xlGuess = 0, xlYes = 1 }

	public interface AddIn
	{
		bool Installed { get; set; }
		string Title { get; }
	}

	public interface AddIns : IEnumerable
	{
		int Count { get; }
	}

	/// <summary>
	/// Excel's Application also carries the application events, but this interface has none, so no
	/// handler can be attached to it.
	/// </summary>
	public interface Application
	{
		Range ActiveCell { get; }
		AddIns AddIns { get; }
		object ActiveSheet { get; }
		Window ActiveWindow { get; }
		Workbook ActiveWorkbook { get; }
		Range Cells { get; }
		CommandBars CommandBars { get; }
		XlMousePointer Cursor { get; set; }
		XlCutCopyMode CutCopyMode { get; set; }
		Dialogs Dialogs { get; }
		bool DisplayAlerts { get; set; }
		XlCommentDisplayMode DisplayCommentIndicator { get; set; }
		bool EditDirectlyInCell { get; set; }
		bool EnableEvents { get; set; }
		double Height { get; set; }
		int Hwnd { get; }
		bool Interactive { get; set; }
		double Left { get; set; }
		string OnDoubleClick { get; set; }
		RangeIndexer Range { get; }
		bool ScreenUpdating { get; set; }
		object Selection { get; }
		int SheetsInNewWorkbook { get; set; }
		object StatusBar { get; set; }
		double Top { get; set; }
		double UsableHeight { get; }
		string Version { get; }
		bool Visible { get; set; }
		double Width { get; set; }
		Workbooks Workbooks { get; }
		Sheets Worksheets { get; }
		/// <summary>
		/// Only one further range can be passed here, while Excel's Intersect takes up to thirty
		/// ranges.
		/// </summary>
		Range Intersect(Range Arg1, Range Arg2, [Optional] object Arg3);
		void OnKey(string Key, [Optional] object Procedure);
		void OnRepeat(string Text, string Procedure);
		void OnUndo(string Text, string Procedure);
		/// <summary>
		/// Only two arguments can follow the macro here, while Excel's Run takes up to thirty.
		/// </summary>
		object Run([Optional] object Macro, [Optional] object Arg1, [Optional] object Arg2);
		object get_Caller([Optional] object Index);
		Range get_Range(object Cell1, [Optional] object Cell2);
	}

	public interface Workbooks : IEnumerable
	{
		int Count { get; }
		Workbook this[object Index] { get; }
		Workbook Add([Optional] object Template);
	}

	public interface _Workbook
	{
		object ActiveSheet { get; }
		bool IsInplace { get; }
		string Name { get; }
		Sheets Worksheets { get; }
		object LinkSources([Optional] object Type);
	}

	/// <summary>
	/// Excel's Workbook also brings the workbook events, but this one has none.
	/// </summary>
	public interface Workbook : _Workbook
	{
	}

	public interface Sheets : IEnumerable
	{
		int Count { get; }
		object this[object Index] { get; }
		object Add([Optional] object Before, [Optional] object After, [Optional] object Count, [Optional] object Type);
	}

	public interface _Worksheet
	{
		Application Application { get; }
		bool AutoFilterMode { get; set; }
		Range Cells { get; }
		Range Columns { get; }
		CustomProperties CustomProperties { get; }
		string Name { get; set; }
		Names Names { get; }
		RangeIndexer Range { get; }
		Range Rows { get; }
		Shapes Shapes { get; }
		Range UsedRange { get; }
		XlSheetVisibility Visible { get; set; }
		void Activate();
		void Delete();
		void Paste([Optional] object Destination, [Optional] object Link);
		object Pictures([Optional] object Index);
		void Select([Optional] object Replace);
		Range get_Range(object Cell1, [Optional] object Cell2);
	}

	/// <summary>
	/// Excel's Worksheet also brings the sheet events, such as Change, but this one has none.
	/// </summary>
	public interface Worksheet : _Worksheet
	{
	}

	/// <summary> The COM indexed properties Range[Cell1, Cell2] and Resize[RowSize, ColumnSize]. </summary>
	public interface RangeIndexer
	{
		Range this[object Cell1, [Optional] object Cell2] { get; }
	}

	public interface Range : IEnumerable
	{
		dynamic this[object RowIndex, [Optional] object ColumnIndex] { get; set; }
		Areas Areas { get; }
		Range Cells { get; }
		int Column { get; }
		dynamic ColumnWidth { get; set; }
		Range Columns { get; }
		Comment Comment { get; }
		int Count { get; }
		dynamic CountLarge { get; }
		Range CurrentRegion { get; }
		Range EntireColumn { get; }
		Range EntireRow { get; }
		object Formula { get; set; }
		object HasFormula { get; }
		object Height { get; }
		object HorizontalAlignment { get; set; }
		Interior Interior { get; }
		object Left { get; }
		object Top { get; }
		Range MergeArea { get; }
		Range Next { get; }
		object NumberFormat { get; set; }
		Range Previous { get; }
		RangeIndexer Range { get; }
		RangeIndexer Resize { get; }
		int Row { get; }
		dynamic RowHeight { get; set; }
		Range Rows { get; }
		object Text { get; }
		object UseStandardWidth { get; set; }
		object Value2 { get; set; }
		object VerticalAlignment { get; set; }
		Worksheet Worksheet { get; }
		object WrapText { get; set; }
		object AddComment([Optional] object Text);
		object AutoFormat(XlRangeAutoFormat Format, [Optional] object Number, [Optional] object Font, [Optional] object Alignment, [Optional] object Border, [Optional] object Pattern, [Optional] object Width);
		object AutoFilter([Optional] object Field, [Optional] object Criteria1);
		object AutoFit();
		object Clear();
		void ClearComments();
		object ClearContents();
		object ClearFormats();
		object Copy([Optional] object Destination);
		object Cut([Optional] object Destination);
		object Delete([Optional] object Shift);
		void Dirty();
		object Insert([Optional] object Shift, [Optional] object CopyOrigin);
		Range Find(object What, [Optional] object After, [Optional] object LookIn, [Optional] object LookAt, [Optional] object SearchOrder, XlSearchDirection SearchDirection = XlSearchDirection.xlNext, object MatchCase = null, object MatchByte = null, object SearchFormat = null);
		void Merge([Optional] object Across);
		object Select();
		object Sort(object Key1, XlSortOrder Order1, object Key2, object Type, XlSortOrder Order2, object Key3, XlSortOrder Order3, XlYesNoGuess Header, object OrderCustom, object MatchCase, XlSortOrientation Orientation, XlSortMethod SortMethod, XlSortDataOption DataOption1, XlSortDataOption DataOption2, XlSortDataOption DataOption3);
		object UnMerge();
		string get_Address([Optional] object RowAbsolute, [Optional] object ColumnAbsolute, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null);
		Characters get_Characters([Optional] object Start, [Optional] object Length);
		Range get_Resize([Optional] object RowSize, [Optional] object ColumnSize);
		void set_Value([Optional] object RangeValueDataType, object value);
	}

	public interface Areas : IEnumerable
	{
		int Count { get; }
		Range this[int Index] { get; }
	}

	public interface Comment
	{
		string Text([Optional] object Text, [Optional] object Start, [Optional] object Overwrite);
	}

	public interface Characters
	{
		Font Font { get; }
	}

	public interface Interior
	{
		object ColorIndex { get; set; }
	}

	public interface Font
	{
		object Bold { get; set; }
		object ColorIndex { get; set; }
		object Name { get; set; }
		object Size { get; set; }
		object Subscript { get; set; }
		object Superscript { get; set; }
	}

	public interface CustomProperties : IEnumerable
	{
		int Count { get; }
		CustomProperty this[object Index] { get; }
		CustomProperty Add(string Name, object Value);
	}

	public interface CustomProperty
	{
		string Name { get; }
		object Value { get; set; }
	}

	public interface Names : IEnumerable
	{
		int Count { get; }
	}

	public interface Name
	{
		string Name { get; }
	}

	public interface Shapes : IEnumerable
	{
		Shape Item(object Index);
		Shape AddPicture(string Filename, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height);
	}

	public interface Shape
	{
		/// <summary>
		/// Height and Width can only be read here, while Excel's Shape lets both be set.
		/// </summary>
		float Height { get; }
		string Name { get; set; }
		string OnAction { get; set; }
		XlPlacement Placement { get; set; }
		Range TopLeftCell { get; }
		MsoShapeType Type { get; }
		MsoTriState Visible { get; set; }
		float Width { get; }
		void Delete();
		void ScaleHeight(float Factor, MsoTriState RelativeToOriginalSize, [Optional] object Scale);
		void ScaleWidth(float Factor, MsoTriState RelativeToOriginalSize, [Optional] object Scale);
		void Select([Optional] object Replace);
	}

	public interface Pictures : IEnumerable
	{
		int Count { get; }
		object Item(object Index);
	}

	public interface Picture
	{
		string Name { get; }
		Range TopLeftCell { get; }
	}

	public interface Window
	{
		bool FreezePanes { get; set; }
		int SplitRow { get; set; }
		/// <summary>
		/// Height is read-only and typed dynamic here, while in Excel's Window it is a double that
		/// can also be set.
		/// </summary>
		dynamic Height { get; }
	}

	public interface Dialogs
	{
		Dialog this[XlBuiltInDialog Index] { get; }
	}

	public interface Dialog
	{
		bool Show([Optional] object Arg1, [Optional] object Arg2, [Optional] object Arg3, [Optional] object Arg4, [Optional] object Arg5, [Optional] object Arg6, [Optional] object Arg7, [Optional] object Arg8, [Optional] object Arg9, [Optional] object Arg10,
			[Optional] object Arg11, [Optional] object Arg12, [Optional] object Arg13, [Optional] object Arg14, [Optional] object Arg15, [Optional] object Arg16, [Optional] object Arg17, [Optional] object Arg18, [Optional] object Arg19, [Optional] object Arg20,
			[Optional] object Arg21, [Optional] object Arg22, [Optional] object Arg23, [Optional] object Arg24, [Optional] object Arg25, [Optional] object Arg26, [Optional] object Arg27, [Optional] object Arg28, [Optional] object Arg29, [Optional] object Arg30);
	}
}
