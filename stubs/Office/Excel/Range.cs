// STAND-IN for Excel's ranges, not the real ones: a range is one or more rectangles (areas) on an
// in-memory sheet, whose cells hold values, formulas, comments and formats (WorksheetClass keeps
// only the cells that have something). Geometry follows Excel: indexes are 1-based and relative to
// the first area's top-left, Rows/Columns view the same cells by row or column, EntireRow/Column
// span the sheet. Formulas are stored as written; their value is what ApplicationClass's
// FormulaEvaluator returns (null without one), worked out when set, on Dirty and on Calculate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	internal struct Rect
	{
		public int R1, C1, R2, C2;

		public Rect(int r1, int c1, int r2, int c2)
		{
			R1 = Math.Min(r1, r2); R2 = Math.Max(r1, r2); C1 = Math.Min(c1, c2); C2 = Math.Max(c1, c2);
		}

		public int Rows { get { return R2 - R1 + 1; } }
		public int Cols { get { return C2 - C1 + 1; } }
		public long Size { get { return (long)Rows * Cols; } }
		public bool Contains(int r, int c) { return r >= R1 && r <= R2 && c >= C1 && c <= C2; }
		public bool FullRows { get { return C1 == 1 && C2 == WorksheetClass.MaxColumns; } }
		public bool FullColumns { get { return R1 == 1 && R2 == WorksheetClass.MaxRows; } }

		public Rect? Intersect(Rect o)
		{
			int r1 = Math.Max(R1, o.R1), c1 = Math.Max(C1, o.C1), r2 = Math.Min(R2, o.R2), c2 = Math.Min(C2, o.C2);
			return r1 <= r2 && c1 <= c2 ? new Rect(r1, c1, r2, c2) : (Rect?)null;
		}

		public Rect Bound(Rect o) { return new Rect(Math.Min(R1, o.R1), Math.Min(C1, o.C1), Math.Max(R2, o.R2), Math.Max(C2, o.C2)); }
	}

	/// <summary> The cells Copy or Cut took, and the text they put on the clipboard. </summary>
	internal class CopiedCells
	{
		public WorksheetClass Sheet;
		public Rect Rect;
		public string Text;
		public bool Cut;
	}

	/// <summary> What one cell holds. </summary>
	internal class CellStore
	{
		public int Row, Col;
		public object Value;
		public string Formula;
		public string Comment;
		public object NumberFormat, WrapText, HorizontalAlignment, VerticalAlignment, InteriorColor;
		public XlRangeAutoFormat? AutoFormat;
		public readonly List<KeyValuePair<string, object>> CharacterFormats = new List<KeyValuePair<string, object>>();

		public bool HasContent { get { return Value != null || Formula != null; } }

		public void ClearFormats()
		{
			NumberFormat = WrapText = HorizontalAlignment = VerticalAlignment = InteriorColor = null;
			AutoFormat = null;
			CharacterFormats.Clear();
		}

		/// <summary> Takes what the other cell holds, but its place. </summary>
		public void CopyFrom(CellStore other)
		{
			Value = other.Value;
			Formula = other.Formula;
			Comment = other.Comment;
			NumberFormat = other.NumberFormat;
			WrapText = other.WrapText;
			HorizontalAlignment = other.HorizontalAlignment;
			VerticalAlignment = other.VerticalAlignment;
			InteriorColor = other.InteriorColor;
			AutoFormat = other.AutoFormat;
			CharacterFormats.Clear();
			CharacterFormats.AddRange(other.CharacterFormats);
		}
	}

	public class RangeClass : Range
	{
		internal enum Kind { Cells, Rows, Columns }

		internal readonly WorksheetClass Sheet;
		internal readonly Rect[] Rects;
		private readonly Kind _kind;

		internal RangeClass(WorksheetClass sheet, Rect[] rects, Kind kind = Kind.Cells)
		{
			Sheet = sheet;
			Rects = rects;
			_kind = kind;
		}

		internal RangeClass(WorksheetClass sheet, int r1, int c1, int r2, int c2) : this(sheet, new[] { new Rect(r1, c1, r2, c2) })
		{
		}

		internal Rect First { get { return Rects[0]; } }
		internal bool IsCell { get { return Rects.Length == 1 && First.Size == 1; } }
		private CellStore Store(bool create) { return Sheet.Cell(First.R1, First.C1, create); }

		internal static bool IsMissing(object value)
		{
			return value == null || value is Missing;
		}

		/// <summary> The cells of every area, made where missing (create); past 65536 cells an area gives only the cells kept. </summary>
		internal IEnumerable<CellStore> Stores(bool create)
		{
			foreach (Rect rect in Rects)
			{
				if (create && rect.Size <= 65536)
				{
					for (int r = rect.R1; r <= rect.R2; r++)
						for (int c = rect.C1; c <= rect.C2; c++)
							yield return Sheet.Cell(r, c, true);
				}
				else
				{
					foreach (var cell in Sheet.CellsIn(rect))
						yield return cell;
				}
			}
		}

		public dynamic this[object RowIndex, [Optional] object ColumnIndex]
		{
			get
			{
				Rect a = First;
				if (!IsMissing(ColumnIndex))
				{
					int r = a.R1 + WorksheetClass.ToIndex(RowIndex) - 1, c = a.C1 + WorksheetClass.ToIndex(ColumnIndex) - 1;
					return new RangeClass(Sheet, r, c, r, c);
				}
				if (RowIndex is string)
					return Sheet.RangeOf(RowIndex, null, this);
				int i = WorksheetClass.ToIndex(RowIndex) - 1;
				switch (_kind)
				{
					case Kind.Rows: return new RangeClass(Sheet, new[] { new Rect(a.R1 + i, a.C1, a.R1 + i, a.C2) }, Kind.Rows);
					case Kind.Columns: return new RangeClass(Sheet, new[] { new Rect(a.R1, a.C1 + i, a.R2, a.C1 + i) }, Kind.Columns);
					default: return new RangeClass(Sheet, a.R1 + i / a.Cols, a.C1 + i % a.Cols, a.R1 + i / a.Cols, a.C1 + i % a.Cols);
				}
			}
			set
			{
				((RangeClass)this[RowIndex, ColumnIndex]).Value2 = value;
			}
		}

		/// <summary> Cells row by row, or whole rows or columns for Rows and Columns. </summary>
		public IEnumerator GetEnumerator()
		{
			foreach (Rect a in Rects)
			{
				if (_kind == Kind.Rows)
					for (int r = a.R1; r <= a.R2; r++)
						yield return new RangeClass(Sheet, new[] { new Rect(r, a.C1, r, a.C2) }, Kind.Rows);
				else if (_kind == Kind.Columns)
					for (int c = a.C1; c <= a.C2; c++)
						yield return new RangeClass(Sheet, new[] { new Rect(a.R1, c, a.R2, c) }, Kind.Columns);
				else
					for (int r = a.R1; r <= a.R2; r++)
						for (int c = a.C1; c <= a.C2; c++)
							yield return new RangeClass(Sheet, r, c, r, c);
			}
		}

		public Areas Areas { get { return new AreasClass(Rects.Select(r => new RangeClass(Sheet, new[] { r })).ToList()); } }
		public Range Cells { get { return new RangeClass(Sheet, Rects); } }
		public Range Rows { get { return new RangeClass(Sheet, Rects, Kind.Rows); } }
		public Range Columns { get { return new RangeClass(Sheet, Rects, Kind.Columns); } }
		public int Row { get { return First.R1; } }
		public int Column { get { return First.C1; } }
		public Worksheet Worksheet { get { return Sheet; } }
		public Range EntireRow { get { return new RangeClass(Sheet, Rects.Select(r => new Rect(r.R1, 1, r.R2, WorksheetClass.MaxColumns)).ToArray()); } }
		public Range EntireColumn { get { return new RangeClass(Sheet, Rects.Select(r => new Rect(1, r.C1, WorksheetClass.MaxRows, r.C2)).ToArray()); } }
		public Range Next { get { return new RangeClass(Sheet, Row, Column + 1, Row, Column + 1); } }
		public Range Previous { get { return new RangeClass(Sheet, Row, Column - 1, Row, Column - 1); } }
		public RangeIndexer Range { get { return new RangeIndexerClass((a, b) => Sheet.RangeOf(a, b, this)); } }
		public RangeIndexer Resize { get { return new RangeIndexerClass(get_Resize); } }

		public Range get_Resize([Optional] object RowSize, [Optional] object ColumnSize)
		{
			int rows = IsMissing(RowSize) ? First.Rows : WorksheetClass.ToIndex(RowSize);
			int cols = IsMissing(ColumnSize) ? First.Cols : WorksheetClass.ToIndex(ColumnSize);
			return new RangeClass(Sheet, Row, Column, Row + rows - 1, Column + cols - 1);
		}

		public int Count
		{
			get { return (int)Math.Min(int.MaxValue, CountLarge); }
		}

		public dynamic CountLarge
		{
			get { return _kind == Kind.Rows ? First.Rows : _kind == Kind.Columns ? First.Cols : Rects.Sum(r => r.Size); }
		}

		/// <summary> The value of a single cell, or a 1-based [row, column] array over the first area. </summary>
		public object Value2
		{
			get
			{
				if (IsCell)
				{
					CellStore store = Store(false);
					return store == null ? null : store.Value;
				}
				return Table(s => s.Value);
			}
			set
			{
				Array array = value as Array;
				if (array == null || array.Rank != 2)
				{
					foreach (CellStore store in Stores(value != null))
						Sheet.SetValue(store, value);
					if (value == null)
						Sheet.Compact();
					return;
				}
				int rows = Math.Min(First.Rows, array.GetLength(0)), cols = Math.Min(First.Cols, array.GetLength(1));
				for (int r = 0; r < rows; r++)
					for (int c = 0; c < cols; c++)
						Sheet.SetValue(Sheet.Cell(Row + r, Column + c, true), array.GetValue(array.GetLowerBound(0) + r, array.GetLowerBound(1) + c));
			}
		}

		public void set_Value([Optional] object RangeValueDataType, object value)
		{
			Value2 = value;
		}

		private object[,] Table(Func<CellStore, object> read)
		{
			Rect a = First;
			object[,] table = (object[,])Array.CreateInstance(typeof(object), new[] { a.Rows, a.Cols }, new[] { 1, 1 });
			foreach (var cell in Sheet.CellsIn(a))
				table[cell.Row - a.R1 + 1, cell.Col - a.C1 + 1] = read(cell);
			return table;
		}

		/// <summary> The formula ("=...") or, for a constant, its value as text. </summary>
		public object Formula
		{
			get
			{
				Func<CellStore, object> read = s => s == null ? "" : s.Formula ?? Convert.ToString(s.Value, CultureInfo.InvariantCulture);
				return IsCell ? read(Store(false)) : Table(read);
			}
			set { Value2 = value; }
		}

		public object HasFormula
		{
			get
			{
				int withFormula = Stores(false).Count(s => s.Formula != null);
				return withFormula == 0 ? false : withFormula == Rects.Sum(r => r.Size) ? (object)true : null;
			}
		}

		public void Dirty()
		{
			foreach (CellStore store in Stores(false).Where(s => s.Formula != null).ToList())
				Sheet.SetValue(store, store.Formula);
		}

		/// <summary> The first cell's value as displayed: TRUE/FALSE, numbers in the number format. </summary>
		public object Text
		{
			get { return TextOf(Store(false)); }
		}

		internal static string TextOf(CellStore store)
		{
			if (store == null || store.Value == null)
				return "";
			if (store.Value is bool)
				return (bool)store.Value ? "TRUE" : "FALSE";
			string format = store.NumberFormat as string;
			if (store.Value is double && format != null && format != "General" && format != "@")
				return ((double)store.Value).ToString(format, CultureInfo.CurrentCulture);
			return Convert.ToString(store.Value, CultureInfo.CurrentCulture);
		}

		internal object Format(Func<CellStore, object> read)
		{
			CellStore store = Store(false);
			return store == null ? null : read(store);
		}

		internal void SetFormat(Action<CellStore> write)
		{
			foreach (CellStore store in Stores(true))
				write(store);
		}

		public object NumberFormat
		{
			get { return Format(s => s.NumberFormat) ?? "General"; }
			set { SetFormat(s => s.NumberFormat = value); }
		}

		public object WrapText
		{
			get { return Format(s => s.WrapText) ?? false; }
			set { SetFormat(s => s.WrapText = value); }
		}

		/// <summary> The cells' fill: its ColorIndex is the first cell's, and setting it sets every cell's. </summary>
		public Interior Interior { get { return new InteriorClass(this); } }

		public object HorizontalAlignment
		{
			get { return Format(s => s.HorizontalAlignment); }
			set { SetFormat(s => s.HorizontalAlignment = value); }
		}

		public object VerticalAlignment
		{
			get { return Format(s => s.VerticalAlignment); }
			set { SetFormat(s => s.VerticalAlignment = value); }
		}

		public Comment Comment
		{
			get
			{
				CellStore store = Store(false);
				return store == null || store.Comment == null ? null : new CommentClass(store);
			}
		}

		public object AddComment([Optional] object Text)
		{
			CellStore store = Store(true);
			if (store.Comment != null)
				throw new COMException("The cell already has a comment.");
			store.Comment = IsMissing(Text) ? "" : (string)Text;
			return new CommentClass(store);
		}

		public void ClearComments()
		{
			foreach (CellStore store in Stores(false))
				store.Comment = null;
			Sheet.Compact();
		}

		public object ClearContents()
		{
			foreach (CellStore store in Stores(false))
				store.Value = store.Formula = null;
			Sheet.Compact();
			return true;
		}

		public object ClearFormats()
		{
			foreach (CellStore store in Stores(false))
				store.ClearFormats();
			Sheet.Compact();
			return true;
		}

		/// <summary>
		/// Excel's own copy: the cells (values, formulas, comments, formats) and the pictures anchored on them are kept
		/// for Paste, and their text goes on the clipboard, a row a line and tab-separated; with a Destination they
		/// are pasted there at once.
		/// </summary>
		public object Copy([Optional] object Destination)
		{
			return CopyOrCut(Destination, false);
		}

		/// <summary> As Copy, but pasting moves the cells and pictures. </summary>
		public object Cut([Optional] object Destination)
		{
			return CopyOrCut(Destination, true);
		}

		private object CopyOrCut(object Destination, bool cut)
		{
			Rect rect = First;
			string text = string.Concat(Enumerable.Range(rect.R1, rect.Rows).Select(r => string.Join("\t", Enumerable.Range(rect.C1, rect.Cols).Select(c =>
			{
				CellStore cell = Sheet.Cell(r, c, false);
				return cell == null ? "" : Convert.ToString(cell.Value, CultureInfo.CurrentCulture);
			})) + "\r\n"));
			ApplicationClass app = Sheet.Workbook.App;
			app.Copied = new CopiedCells { Sheet = Sheet, Rect = rect, Text = text, Cut = cut };
			if (IsMissing(Destination))
				System.Windows.Forms.Clipboard.SetText(text);
			else
				((RangeClass)Destination).Sheet.PasteCopied(app.Copied, (RangeClass)Destination);
			return true;
		}

		public object Clear()
		{
			foreach (CellStore store in Stores(false))
			{
				store.Value = store.Formula = store.Comment = null;
				store.ClearFormats();
			}
			Sheet.Compact();
			return true;
		}

		public Characters get_Characters([Optional] object Start, [Optional] object Length)
		{
			CellStore store = Store(true);
			int start = IsMissing(Start) ? 1 : Convert.ToInt32(Start);
			int length = IsMissing(Length) ? Convert.ToString(store.Value).Length - start + 1 : Convert.ToInt32(Length);
			return new CharactersClass(store, start + ":" + length + ":");
		}

		/// <summary> The common width (in characters) of the columns, or null when they differ. </summary>
		public dynamic ColumnWidth
		{
			get { return Common(Enumerable.Range(First.C1, First.Cols).Select(c => Sheet.Width(c))); }
			set
			{
				for (int c = First.C1; c <= First.C2; c++)
					Sheet.ColumnWidths[c] = Convert.ToDouble(value);
			}
		}

		/// <summary> The common height (in points) of the rows, or null when they differ. </summary>
		public dynamic RowHeight
		{
			get { return Common(Enumerable.Range(First.R1, First.Rows).Select(r => Sheet.Height(r))); }
			set
			{
				for (int r = First.R1; r <= First.R2; r++)
					Sheet.RowHeights[r] = Convert.ToDouble(value);
			}
		}

		private static object Common(IEnumerable<double> values)
		{
			List<double> distinct = values.Distinct().Take(2).ToList();
			return distinct.Count == 1 ? (object)distinct[0] : null;
		}

		public object Height
		{
			get { return Enumerable.Range(First.R1, First.Rows).Sum(r => Sheet.Height(r)); }
		}

		/// <summary> The distance in points from the sheet's left edge (column widths are in characters). </summary>
		public object Left
		{
			get { return Enumerable.Range(1, Column - 1).Sum(c => Sheet.Width(c)) * WorksheetClass.PointsPerCharacter; }
		}

		public object Top
		{
			get { return Enumerable.Range(1, Row - 1).Sum(r => Sheet.Height(r)); }
		}

		public object UseStandardWidth
		{
			get { return Enumerable.Range(First.C1, First.Cols).All(c => !Sheet.ColumnWidths.ContainsKey(c)); }
			set
			{
				if (Convert.ToBoolean(value))
					for (int c = First.C1; c <= First.C2; c++)
						Sheet.ColumnWidths.Remove(c);
			}
		}

		/// <summary> Rows get the height of their most lines, columns the width of their longest text; columns unless this range is rows. </summary>
		public object AutoFit()
		{
			Rect a = First;
			if (_kind == Kind.Rows || (a.FullRows && _kind != Kind.Columns))
			{
				for (int r = a.R1; r <= a.R2; r++)
				{
					int lines = Sheet.CellsIn(new Rect(r, a.C1, r, a.C2)).Select(c => TextOf(c).Split('\n').Length).DefaultIfEmpty(1).Max();
					Sheet.RowHeights[r] = WorksheetClass.StandardHeight * lines;
				}
				return true;
			}
			for (int c = a.C1; c <= a.C2; c++)
			{
				var texts = Sheet.CellsIn(new Rect(a.R1, c, a.R2, c)).Where(s => s.Value != null).Select(s => TextOf(s)).ToList();
				if (texts.Count > 0)
					Sheet.ColumnWidths[c] = texts.Max(t => t.Split('\n').Max(l => l.Length)) + 1;
			}
			return true;
		}

		/// <summary> Gives the cells the table format and, unless Width is false, fits the columns. </summary>
		public object AutoFormat(XlRangeAutoFormat Format, [Optional] object Number, [Optional] object Font, [Optional] object Alignment, [Optional] object Border, [Optional] object Pattern, [Optional] object Width)
		{
			SetFormat(s => s.AutoFormat = Format == XlRangeAutoFormat.xlRangeAutoFormatNone ? (XlRangeAutoFormat?)null : Format);
			if (IsMissing(Width) || Convert.ToBoolean(Width))
				((RangeClass)Columns).AutoFit();
			return true;
		}

		public Range CurrentRegion
		{
			get
			{
				Rect region = new Rect(Row, Column, Row, Column);
				for (bool grown = true; grown; )
				{
					grown = false;
					Rect around = new Rect(Math.Max(1, region.R1 - 1), Math.Max(1, region.C1 - 1), region.R2 + 1, region.C2 + 1);
					foreach (var cell in Sheet.CellsIn(around))
						if (cell.HasContent && !region.Contains(cell.Row, cell.Col))
						{
							region = region.Bound(new Rect(cell.Row, cell.Col, cell.Row, cell.Col));
							grown = true;
						}
				}
				return new RangeClass(Sheet, new[] { region });
			}
		}

		public Range MergeArea
		{
			get
			{
				foreach (Rect merged in Sheet.Merged)
					if (merged.Contains(Row, Column))
						return new RangeClass(Sheet, new[] { merged });
				return this;
			}
		}

		/// <summary> Merges the first area (each of its rows when Across is true); merged cells keep only the top-left value. </summary>
		public void Merge([Optional] object Across)
		{
			Rect a = First;
			bool across = !IsMissing(Across) && Convert.ToBoolean(Across);
			UnMerge();
			for (int r = a.R1; r <= (across ? a.R2 : a.R1); r++)
			{
				Rect merged = across ? new Rect(r, a.C1, r, a.C2) : a;
				if (merged.Size < 2)
					continue;
				Sheet.Merged.Add(merged);
				foreach (var cell in Sheet.CellsIn(merged))
					if (cell.Row != merged.R1 || cell.Col != merged.C1)
						cell.Value = cell.Formula = null;
			}
			Sheet.Compact();
		}

		public object UnMerge()
		{
			Sheet.Merged.RemoveAll(m => m.Intersect(First) != null);
			return true;
		}

		/// <summary> Inserts blank cells in place of the first area's, moving its cells and those right of it right, or those below down. </summary>
		public object Insert([Optional] object Shift, [Optional] object CopyOrigin)
		{
			bool right = First.FullColumns || (!IsMissing(Shift) && Convert.ToInt32(Shift) == (int)XlInsertShiftDirection.xlShiftToRight);
			Sheet.InsertCells(First, right);
			return true;
		}

		/// <summary>
		/// Filters the rows of the first area below its header row by the criterion on its Field-th column ("=x", "<>x",
		/// "<", "<=", ">", ">=", or x alone for "=x"; "=" alone keeps blanks, "<>" alone keeps non-blanks): the other rows
		/// are hidden (height 0) until the filter is turned off with AutoFilterMode; one field's criterion at a time.
		/// </summary>
		public object AutoFilter([Optional] object Field, [Optional] object Criteria1)
		{
			Rect a = First;
			Sheet.FilteredRows.Clear();
			Sheet.AutoFilterMode = true;
			string criterion = IsMissing(Criteria1) ? "<>" : Convert.ToString(Criteria1, CultureInfo.CurrentCulture);
			string op = new[] { "<>", ">=", "<=", "=", ">", "<" }.FirstOrDefault(criterion.StartsWith) ?? "";
			string value = criterion.Substring(op.Length);
			for (int r = a.R1 + 1; r <= a.R2; r++)
			{
				CellStore cell = Sheet.Cell(r, a.C1 + (IsMissing(Field) ? 1 : WorksheetClass.ToIndex(Field)) - 1, false);
				string text = TextOf(cell);
				double x, y;
				int order = double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out x) && double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out y)
					? x.CompareTo(y) : string.Compare(text, value, StringComparison.CurrentCultureIgnoreCase);
				bool keep = op == "<>" ? order != 0 : op == ">=" ? order >= 0 : op == "<=" ? order <= 0 : op == ">" ? order > 0 : op == "<" ? order < 0 : order == 0;
				if (!keep)
					Sheet.FilteredRows.Add(r);
			}
			return true;
		}

		/// <summary> Removes the first area's cells and moves the cells right of it left, or those below it up. </summary>
		public object Delete([Optional] object Shift)
		{
			bool left = First.FullColumns || (!IsMissing(Shift) && Convert.ToInt32(Shift) == (int)XlDeleteShiftDirection.xlShiftToLeft);
			Sheet.DeleteCells(First, left);
			return true;
		}

		/// <summary> The next (or previous) cell after After, in row or column order and wrapping round, whose text equals What (xlWhole) or contains it. </summary>
		public Range Find(object What, [Optional] object After, [Optional] object LookIn, [Optional] object LookAt, [Optional] object SearchOrder, XlSearchDirection SearchDirection = XlSearchDirection.xlNext, object MatchCase = null, object MatchByte = null, object SearchFormat = null)
		{
			string what = Convert.ToString(What, CultureInfo.CurrentCulture);
			bool whole = !IsMissing(LookAt) && Convert.ToInt32(LookAt) == (int)XlLookAt.xlWhole;
			bool byColumns = !IsMissing(SearchOrder) && Convert.ToInt32(SearchOrder) == (int)XlSearchOrder.xlByColumns;
			StringComparison comparison = !IsMissing(MatchCase) && Convert.ToBoolean(MatchCase) ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
			Func<int, int, long> order = (r, c) => byColumns ? ((long)c << 32) + r : ((long)r << 32) + c;
			var found = Rects.SelectMany(Sheet.CellsIn).Where(cell =>
			{
				string text = cell.Formula ?? Convert.ToString(cell.Value, CultureInfo.CurrentCulture);
				return text != null && (whole ? string.Equals(text, what, comparison) : text.IndexOf(what, comparison) >= 0);
			}).OrderBy(cell => order(cell.Row, cell.Col)).ToList();
			if (found.Count == 0)
				return null;
			RangeClass after = IsMissing(After) ? new RangeClass(Sheet, Row, Column, Row, Column) : (RangeClass)After;
			long start = order(after.Row, after.Column);
			var hit = SearchDirection == XlSearchDirection.xlPrevious
				? found.Where(cell => order(cell.Row, cell.Col) < start).DefaultIfEmpty(found.Last()).Last()
				: found.Where(cell => order(cell.Row, cell.Col) > start).DefaultIfEmpty(found.First()).First();
			return new RangeClass(Sheet, hit.Row, hit.Col, hit.Row, hit.Col);
		}

		/// <summary>
		/// Sorts the first area's rows (xlSortColumns) or columns (xlSortRows) by up to three keys: numbers before text
		/// before TRUE/FALSE, blanks last. Cells, comments, formats and the pictures anchored on them move with their line.
		/// </summary>
		public object Sort(object Key1, XlSortOrder Order1, object Key2, object Type, XlSortOrder Order2, object Key3, XlSortOrder Order3, XlYesNoGuess Header, object OrderCustom, object MatchCase, XlSortOrientation Orientation, XlSortMethod SortMethod, XlSortDataOption DataOption1, XlSortDataOption DataOption2, XlSortDataOption DataOption3)
		{
			bool rows = Orientation != XlSortOrientation.xlSortRows;
			var keys = new[] { Tuple.Create(Key1, Order1), Tuple.Create(Key2, Order2), Tuple.Create(Key3, Order3) }
				.Where(k => !IsMissing(k.Item1))
				.Select(k => { RangeClass key = k.Item1 as RangeClass ?? (RangeClass)Sheet.RangeOf(k.Item1, null, null); return Tuple.Create(rows ? key.Column : key.Row, k.Item2 == XlSortOrder.xlDescending); })
				.ToList();
			Sheet.SortLines(First, rows, keys, Header == XlYesNoGuess.xlYes || (Header == XlYesNoGuess.xlGuess && Sheet.LooksLikeHeader(First, rows)));
			return true;
		}

		/// <summary> Makes this range the selection of its sheet, and the sheet active. </summary>
		public object Select()
		{
			Sheet.Activate();
			Sheet.Selection = this;
			Sheet.ActiveCell = new RangeClass(Sheet, Row, Column, Row, Column);
			return true;
		}

		public string get_Address([Optional] object RowAbsolute, [Optional] object ColumnAbsolute, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null)
		{
			bool rowAbs = IsMissing(RowAbsolute) || Convert.ToBoolean(RowAbsolute), colAbs = IsMissing(ColumnAbsolute) || Convert.ToBoolean(ColumnAbsolute);
			Func<int, string> row = r => (rowAbs ? "$" : "") + r;
			Func<int, string> col = c => (colAbs ? "$" : "") + WorksheetClass.ColumnName(c);
			string address = string.Join(",", Rects.Select(a =>
				a.FullColumns ? col(a.C1) + ":" + col(a.C2)
				: a.FullRows ? row(a.R1) + ":" + row(a.R2)
				: col(a.C1) + row(a.R1) + (a.Size > 1 ? ":" + col(a.C2) + row(a.R2) : "")));
			if (!IsMissing(External) && Convert.ToBoolean(External))
				address = "[" + Sheet.Workbook.Name + "]" + Sheet.Name + "!" + address;
			return address;
		}
	}

	public class AreasClass : Areas
	{
		private readonly List<RangeClass> _areas;

		internal AreasClass(List<RangeClass> areas)
		{
			_areas = areas;
		}

		public int Count { get { return _areas.Count; } }
		public Range this[int Index] { get { return _areas[Index - 1]; } }
		public IEnumerator GetEnumerator() { return _areas.GetEnumerator(); }
	}

	public class RangeIndexerClass : RangeIndexer
	{
		private readonly Func<object, object, Range> _get;

		internal RangeIndexerClass(Func<object, object, Range> get)
		{
			_get = get;
		}

		public Range this[object Cell1, [Optional] object Cell2] { get { return _get(Cell1, Cell2); } }
	}

	public class CommentClass : Comment
	{
		private readonly CellStore _cell;

		internal CommentClass(CellStore cell)
		{
			_cell = cell;
		}

		/// <summary> Returns the text; with Text given, first replaces it, or inserts (Overwrite false) or writes over it from Start. </summary>
		public string Text([Optional] object Text, [Optional] object Start, [Optional] object Overwrite)
		{
			if (!RangeClass.IsMissing(Text))
			{
				if (RangeClass.IsMissing(Start))
					_cell.Comment = (string)Text;
				else
				{
					int at = Math.Min(Convert.ToInt32(Start) - 1, _cell.Comment.Length);
					bool overwrite = RangeClass.IsMissing(Overwrite) || Convert.ToBoolean(Overwrite);
					string rest = _cell.Comment.Substring(at);
					_cell.Comment = _cell.Comment.Substring(0, at) + Text + (overwrite ? rest.Substring(Math.Min(rest.Length, ((string)Text).Length)) : rest);
				}
			}
			return _cell.Comment;
		}
	}

	public class CharactersClass : Characters
	{
		private readonly CellStore _cell;
		private readonly string _span;

		internal CharactersClass(CellStore cell, string span)
		{
			_cell = cell;
			_span = span;
		}

		public Font Font { get { return new FontClass(_cell, _span); } }
	}

	/// <summary> The fill of a range's cells: its ColorIndex is the first cell's, and setting it sets every cell's. </summary>
	public class InteriorClass : Interior
	{
		private readonly RangeClass _range;

		internal InteriorClass(RangeClass range)
		{
			_range = range;
		}

		public object ColorIndex
		{
			get { return _range.Format(s => s.InteriorColor) ?? (int)XlColorIndex.xlColorIndexNone; }
			set
			{
				_range.SetFormat(s => s.InteriorColor = Convert.ToInt32(value) == (int)XlColorIndex.xlColorIndexNone ? null : value);
				_range.Sheet.Compact();
			}
		}
	}

	/// <summary> The font of a run of characters in a cell; each property set is kept as "start:length:property". </summary>
	public class FontClass : Font
	{
		private readonly CellStore _cell;
		private readonly string _span;

		internal FontClass(CellStore cell, string span)
		{
			_cell = cell;
			_span = span;
		}

		private object Get(string property)
		{
			return _cell.CharacterFormats.LastOrDefault(f => f.Key == _span + property).Value;
		}

		private void Set(string property, object value)
		{
			_cell.CharacterFormats.Add(new KeyValuePair<string, object>(_span + property, value));
		}

		public object Bold { get { return Get("Bold"); } set { Set("Bold", value); } }
		public object ColorIndex { get { return Get("ColorIndex"); } set { Set("ColorIndex", value); } }
		public object Name { get { return Get("Name"); } set { Set("Name", value); } }
		public object Size { get { return Get("Size"); } set { Set("Size", value); } }
		public object Subscript { get { return Get("Subscript"); } set { Set("Subscript", value); } }
		public object Superscript { get { return Get("Superscript"); } set { Set("Superscript", value); } }
	}
}
