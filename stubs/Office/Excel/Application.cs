// STAND-IN for Excel itself, not the real program: an in-memory application holding workbooks of
// worksheets. `new ApplicationClass()` starts with no workbook; Workbooks.Add makes one with
// SheetsInNewWorkbook sheets. What Excel would do through VBA or the user is left to the host:
// Run looks macros up in Macros, formulas get their values from FormulaEvaluator, get_Caller
// returns Caller, and a dialog's Show does what OK on it does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
	public class ApplicationClass : Application
	{
		private readonly WorkbooksClass _workbooks;
		private readonly WindowClass _window = new WindowClass();
		internal WorkbookClass ActiveBook;

		static ApplicationClass()
		{
			ComObjects.Register();
		}

		public ApplicationClass()
		{
			_workbooks = new WorkbooksClass(this);
		}

		/// <summary> The macros Run can call, by name (what the add-in's .xla would define). </summary>
		public readonly Dictionary<string, Func<object[], object>> Macros = new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);
		/// <summary> Works out a formula's value for a cell; without it formulas have no value. </summary>
		public Func<Range, string, object> FormulaEvaluator { get; set; }
		/// <summary> What get_Caller returns: the name of the shape whose OnAction macro is running. </summary>
		public object Caller { get; set; }
		public string UndoText, UndoProcedure, RepeatText, RepeatProcedure;
		/// <summary> The macros OnKey assigned, by key ("{DEL}"); a key without one does what Excel does. </summary>
		public readonly Dictionary<string, string> KeyMacros = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		private WorksheetClass ActiveWorksheet { get { return ActiveBook == null ? null : ActiveBook.Active; } }
		public Range ActiveCell { get { return ActiveWorksheet == null ? null : ActiveWorksheet.ActiveCell; } }
		public object ActiveSheet { get { return ActiveWorksheet; } }
		public Window ActiveWindow { get { return _window; } }
		public Workbook ActiveWorkbook { get { return ActiveBook; } }
		public object Selection { get { return ActiveWorksheet == null ? null : ActiveWorksheet.Selection; } }
		public Range Cells { get { return ActiveWorksheet.Cells; } }
		public Workbooks Workbooks { get { return _workbooks; } }
		public Sheets Worksheets { get { return ActiveBook == null ? null : ActiveBook.Worksheets; } }
		public CommandBars CommandBars { get; } = new CommandBarsClass();
		public AddIns AddIns { get; } = new AddInsClass();
		public Dialogs Dialogs { get { return new DialogsClass(this); } }
		public RangeIndexer Range { get { return new RangeIndexerClass(get_Range); } }

		public XlMousePointer Cursor { get; set; } = XlMousePointer.xlDefault;
		/// <summary> Set by Copy or Cut until the cells are pasted (after a cut) or CutCopyMode is reset. </summary>
		public XlCutCopyMode CutCopyMode
		{
			get { return Copied == null ? 0 : Copied.Cut ? XlCutCopyMode.xlCut : XlCutCopyMode.xlCopy; }
			set { Copied = value == 0 ? null : Copied; }
		}
		internal CopiedCells Copied;
		public bool DisplayAlerts { get; set; } = true;
		public XlCommentDisplayMode DisplayCommentIndicator { get; set; } = XlCommentDisplayMode.xlCommentIndicatorOnly;
		public bool EditDirectlyInCell { get; set; } = true;
		public bool EnableEvents { get; set; } = true;
		public bool Interactive { get; set; } = true;
		public bool ScreenUpdating { get; set; } = true;
		public bool Visible { get; set; } = true;
		public object StatusBar { get; set; } = false;
		public string OnDoubleClick { get; set; }
		public int SheetsInNewWorkbook { get; set; } = 1;
		public int Hwnd { get; set; }
		public string Version { get; set; } = "16.0";
		public double Left { get; set; }
		public double Top { get; set; }
		public double Width { get; set; } = 1024;
		public double Height { get; set; } = 768;
		public double UsableHeight { get { return Height; } }

		public Range get_Range(object Cell1, [Optional] object Cell2)
		{
			return ActiveWorksheet.RangeOf(Cell1, Cell2, null);
		}

		/// <summary> The cells all the ranges share, or null when they share none. </summary>
		public Range Intersect(Range Arg1, Range Arg2, [Optional] object Arg3)
		{
			RangeClass first = (RangeClass)Arg1;
			IEnumerable<Rect> common = first.Rects;
			foreach (RangeClass other in new[] { Arg2, Arg3 }.OfType<RangeClass>())
			{
				if (other.Sheet != first.Sheet)
					throw new COMException("The ranges are on different sheets.");
				common = common.SelectMany(a => other.Rects.Select(b => a.Intersect(b))).Where(r => r != null).Select(r => r.Value).ToList();
			}
			Rect[] rects = common.ToArray();
			return rects.Length == 0 ? null : new RangeClass(first.Sheet, rects);
		}

		public void OnUndo(string Text, string Procedure)
		{
			UndoText = Text;
			UndoProcedure = Procedure;
		}

		/// <summary> Assigns the macro Procedure to the key, or gives the key back to Excel when Procedure is missing. </summary>
		public void OnKey(string Key, [Optional] object Procedure)
		{
			if (RangeClass.IsMissing(Procedure))
				KeyMacros.Remove(Key);
			else
				KeyMacros[Key] = (string)Procedure;
		}

		public void OnRepeat(string Text, string Procedure)
		{
			RepeatText = Text;
			RepeatProcedure = Procedure;
		}

		/// <summary> Runs the macro named Macro ("book!name" or "name") from Macros with the arguments given. </summary>
		public object Run([Optional] object Macro, [Optional] object Arg1, [Optional] object Arg2)
		{
			string name = Convert.ToString(Macro);
			name = name.Substring(name.LastIndexOf('!') + 1).Trim('\'');
			Func<object[], object> macro;
			if (!Macros.TryGetValue(name, out macro))
				throw new COMException("Cannot run the macro '" + Macro + "'. The macro may not be available in this workbook.");
			List<object> args = new List<object> { Arg1, Arg2 };
			while (args.Count > 0 && args[args.Count - 1] is System.Reflection.Missing)
				args.RemoveAt(args.Count - 1);
			return macro(args.ToArray());
		}

		public object get_Caller([Optional] object Index)
		{
			return Caller;
		}

		/// <summary> Works out every formula in every open workbook again. </summary>
		public void Calculate()
		{
			foreach (WorkbookClass book in _workbooks)
				foreach (WorksheetClass sheet in book.Worksheets)
					sheet.Cells.Dirty();
		}
	}

	public class WorkbooksClass : Workbooks
	{
		private readonly ApplicationClass _app;
		private readonly List<WorkbookClass> _books = new List<WorkbookClass>();
		private int _made;

		internal WorkbooksClass(ApplicationClass app)
		{
			_app = app;
		}

		public int Count { get { return _books.Count; } }

		public Workbook this[object Index]
		{
			get { return WorksheetClass.Pick(_books, Index, b => b.Name); }
		}

		/// <summary> A new workbook named BookN with SheetsInNewWorkbook sheets, made the active one. </summary>
		public Workbook Add([Optional] object Template)
		{
			WorkbookClass book = new WorkbookClass(_app, "Book" + ++_made);
			_books.Add(book);
			for (int i = 0; i < _app.SheetsInNewWorkbook; i++)
				book.Worksheets.Add(After: book.Sheets.Count == 0 ? null : book.Sheets.Last());
			((WorksheetClass)book.Worksheets[1]).Activate();
			return book;
		}

		public IEnumerator GetEnumerator()
		{
			return _books.ToArray().GetEnumerator();
		}
	}

	public class WorkbookClass : Workbook
	{
		internal readonly ApplicationClass App;
		internal readonly List<WorksheetClass> Sheets = new List<WorksheetClass>();
		internal WorksheetClass Active;
		internal int SheetsMade;

		internal WorkbookClass(ApplicationClass app, string name)
		{
			App = app;
			Name = name;
		}

		public string Name { get; set; }
		public object ActiveSheet { get { return Active; } }
		public bool IsInplace { get { return false; } }
		public Sheets Worksheets { get { return new SheetsClass(this); } }

		/// <summary> The workbook's links to other files: it holds none. </summary>
		public object LinkSources([Optional] object Type)
		{
			return null;
		}
	}

	public class SheetsClass : Sheets
	{
		private readonly WorkbookClass _book;

		internal SheetsClass(WorkbookClass book)
		{
			_book = book;
		}

		public int Count { get { return _book.Sheets.Count; } }

		public object this[object Index]
		{
			get { return WorksheetClass.Pick(_book.Sheets, Index, s => s.Name); }
		}

		/// <summary> Adds Count new sheets SheetN before Before, after After, or before the active sheet, and activates the last one. </summary>
		public object Add([Optional] object Before, [Optional] object After, [Optional] object Count, [Optional] object Type)
		{
			WorksheetClass sheet = null;
			int count = RangeClass.IsMissing(Count) ? 1 : Convert.ToInt32(Count);
			for (int i = 0; i < count; i++)
			{
				int at = Before is WorksheetClass ? _book.Sheets.IndexOf((WorksheetClass)Before)
					: After is WorksheetClass ? _book.Sheets.IndexOf((WorksheetClass)After) + 1
					: _book.Active == null ? _book.Sheets.Count : _book.Sheets.IndexOf(_book.Active);
				string name;
				do
					name = "Sheet" + ++_book.SheetsMade;
				while (_book.Sheets.Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)));
				sheet = new WorksheetClass(_book, name);
				_book.Sheets.Insert(at, sheet);
				After = sheet;
			}
			sheet.Activate();
			return sheet;
		}

		public IEnumerator GetEnumerator()
		{
			return _book.Sheets.ToArray().GetEnumerator();
		}
	}

	public class WindowClass : Window
	{
		public bool FreezePanes { get; set; }
		public int SplitRow { get; set; }
		public dynamic Height { get; set; } = 700.0;
	}

	public class DialogsClass : Dialogs
	{
		private readonly ApplicationClass _app;

		internal DialogsClass(ApplicationClass app)
		{
			_app = app;
		}

		public Dialog this[XlBuiltInDialog Index] { get { return new DialogClass(_app, Index); } }
	}

	/// <summary> A built-in dialog: Show does what pressing OK with the given settings does, and returns true. </summary>
	public class DialogClass : Dialog
	{
		private readonly ApplicationClass _app;
		private readonly XlBuiltInDialog _dialog;

		internal DialogClass(ApplicationClass app, XlBuiltInDialog dialog)
		{
			_app = app;
			_dialog = dialog;
		}

		/// <summary>
		/// xlDialogSort (Arg1 orientation, Arg2 key, Arg3 order 1 or 2) sorts the selection; the Function Wizard keeps
		/// the active cell's formula as it is.
		/// </summary>
		public bool Show([Optional] object Arg1, [Optional] object Arg2, [Optional] object Arg3, [Optional] object Arg4, [Optional] object Arg5, [Optional] object Arg6, [Optional] object Arg7, [Optional] object Arg8, [Optional] object Arg9, [Optional] object Arg10,
			[Optional] object Arg11, [Optional] object Arg12, [Optional] object Arg13, [Optional] object Arg14, [Optional] object Arg15, [Optional] object Arg16, [Optional] object Arg17, [Optional] object Arg18, [Optional] object Arg19, [Optional] object Arg20,
			[Optional] object Arg21, [Optional] object Arg22, [Optional] object Arg23, [Optional] object Arg24, [Optional] object Arg25, [Optional] object Arg26, [Optional] object Arg27, [Optional] object Arg28, [Optional] object Arg29, [Optional] object Arg30)
		{
			RangeClass selection = _app.Selection as RangeClass;
			if (_dialog == XlBuiltInDialog.xlDialogSort && selection != null)
			{
				XlSortOrientation orientation = RangeClass.IsMissing(Arg1) ? XlSortOrientation.xlSortColumns : (XlSortOrientation)Convert.ToInt32(Arg1);
				XlSortOrder order = RangeClass.IsMissing(Arg3) ? XlSortOrder.xlAscending : (XlSortOrder)Convert.ToInt32(Arg3);
				selection.Sort(RangeClass.IsMissing(Arg2) ? selection : Arg2, order, null, null, XlSortOrder.xlAscending, null, XlSortOrder.xlAscending, XlYesNoGuess.xlGuess,
					null, null, orientation, XlSortMethod.xlPinYin, XlSortDataOption.xlSortNormal, XlSortDataOption.xlSortNormal, XlSortDataOption.xlSortNormal);
			}
			return true;
		}
	}
}
