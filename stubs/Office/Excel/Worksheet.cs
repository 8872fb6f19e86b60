// STAND-IN for an Excel worksheet, not the real one: the cells that hold something (keyed by row
// and column), row heights and column widths, merged areas, pictures, custom properties and names,
// plus the sheet's own selection. Inserting and deleting cells and sorting move cells, comments,
// formats and the pictures anchored on them as Excel does; rows an AutoFilter hides have height 0
// until AutoFilterMode is turned off; pasting takes the cells and pictures that Excel's own
// Copy or Cut took while the clipboard still holds their text, else text (tab-separated) or a
// picture from the clipboard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Excel
{
	public class WorksheetClass : Worksheet
	{
		public const int MaxRows = 1048576, MaxColumns = 16384;
		internal const double StandardHeight = 15, StandardWidth = 8.43, PointsPerCharacter = 48 / StandardWidth;

		internal readonly WorkbookClass Workbook;
		private Dictionary<long, CellStore> _cells = new Dictionary<long, CellStore>();
		internal readonly Dictionary<int, double> RowHeights = new Dictionary<int, double>();
		internal readonly Dictionary<int, double> ColumnWidths = new Dictionary<int, double>();
		internal readonly List<Rect> Merged = new List<Rect>();
		internal readonly HashSet<int> FilteredRows = new HashSet<int>();
		internal readonly List<ShapeClass> ShapeList = new List<ShapeClass>();
		private readonly CustomPropertiesClass _properties = new CustomPropertiesClass();
		private readonly NamesClass _names = new NamesClass();
		private string _name;
		private XlSheetVisibility _visible = XlSheetVisibility.xlSheetVisible;
		internal object Selection;
		internal RangeClass ActiveCell;

		internal WorksheetClass(WorkbookClass workbook, string name)
		{
			Workbook = workbook;
			_name = name;
			ActiveCell = new RangeClass(this, 1, 1, 1, 1);
			Selection = ActiveCell;
		}

		public Application Application { get { return Workbook.App; } }
		private bool _autoFilterMode;

		/// <summary> Whether an AutoFilter is on; turning it off shows the rows it hid. </summary>
		public bool AutoFilterMode
		{
			get { return _autoFilterMode; }
			set
			{
				_autoFilterMode = value;
				if (!value)
					FilteredRows.Clear();
			}
		}

		public Range Cells { get { return new RangeClass(this, 1, 1, MaxRows, MaxColumns); } }
		public Range Rows { get { return new RangeClass(this, new[] { new Rect(1, 1, MaxRows, MaxColumns) }, RangeClass.Kind.Rows); } }
		public Range Columns { get { return new RangeClass(this, new[] { new Rect(1, 1, MaxRows, MaxColumns) }, RangeClass.Kind.Columns); } }
		public CustomProperties CustomProperties { get { return _properties; } }
		public Names Names { get { return _names; } }
		public Shapes Shapes { get { return new ShapesClass(this); } }
		public RangeIndexer Range { get { return new RangeIndexerClass((a, b) => RangeOf(a, b, null)); } }

		/// <summary> The sheet's name; Excel refuses a name another sheet of the workbook has. </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				if (Workbook.Sheets.Any(s => s != this && string.Equals(s._name, value, StringComparison.OrdinalIgnoreCase)))
					throw new COMException("That name is already taken.");
				_name = value;
			}
		}

		/// <summary> Hiding the active sheet activates the next visible one. </summary>
		public XlSheetVisibility Visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				if (value != XlSheetVisibility.xlSheetVisible && Workbook.Active == this)
				{
					WorksheetClass next = Workbook.Sheets.FirstOrDefault(s => s._visible == XlSheetVisibility.xlSheetVisible);
					if (next != null)
						next.Activate();
				}
			}
		}

		/// <summary> The smallest block holding every cell that has something, or A1 on an empty sheet. </summary>
		public Range UsedRange
		{
			get
			{
				if (_cells.Count == 0)
					return new RangeClass(this, 1, 1, 1, 1);
				return new RangeClass(this, _cells.Values.Min(c => c.Row), _cells.Values.Min(c => c.Col), _cells.Values.Max(c => c.Row), _cells.Values.Max(c => c.Col));
			}
		}

		public void Activate()
		{
			Workbook.Active = this;
			Workbook.App.ActiveBook = Workbook;
		}

		public void Select([Optional] object Replace)
		{
			Activate();
		}

		/// <summary> Removes the sheet; the last sheet of a workbook cannot go. </summary>
		public void Delete()
		{
			if (Workbook.Sheets.Count == 1)
				throw new COMException("A workbook must contain at least one visible worksheet.");
			int index = Workbook.Sheets.IndexOf(this);
			Workbook.Sheets.Remove(this);
			if (Workbook.Active == this)
				Workbook.Sheets[Math.Max(0, index - 1)].Activate();
		}

		public Range get_Range(object Cell1, [Optional] object Cell2)
		{
			return RangeOf(Cell1, Cell2, null);
		}

		/// <summary> All pictures (Index missing) or one by 1-based number or name. </summary>
		public object Pictures([Optional] object Index)
		{
			PicturesClass pictures = new PicturesClass(this);
			return RangeClass.IsMissing(Index) ? pictures : pictures.Item(Index);
		}

		/// <summary>
		/// Pastes the clipboard at Destination (else the selection): a picture becomes a picture anchored there and is
		/// selected; text is split into rows and tab-separated cells, numbers read as numbers, and the block is selected.
		/// </summary>
		public void Paste([Optional] object Destination, [Optional] object Link)
		{
			RangeClass at = RangeClass.IsMissing(Destination) ? (Selection as RangeClass ?? ActiveCell) : (RangeClass)Destination;
			IDataObject data = Clipboard.GetDataObject();
			CopiedCells copied = Workbook.App.Copied;
			if (copied != null && data != null && copied.Text.Equals(data.GetData(DataFormats.UnicodeText) ?? data.GetData(DataFormats.Text)))
			{
				PasteCopied(copied, at);
				return;
			}
			Image image = data != null && data.GetDataPresent(DataFormats.Bitmap) ? (Image)data.GetData(DataFormats.Bitmap) : Clipboard.GetImage();
			if (image != null)
			{
				ShapeClass picture = new ShapeClass(this, at.Row, at.Column, image, -1, -1);
				picture.Select();
				return;
			}
			string text = data == null ? null : (data.GetData(DataFormats.UnicodeText) ?? data.GetData(DataFormats.Text)) as string;
			if (text == null)
				throw new COMException("The clipboard holds nothing that can be pasted.");
			string[] lines = text.TrimEnd('\r', '\n').Split('\n');
			int width = 1;
			for (int r = 0; r < lines.Length; r++)
			{
				string[] fields = lines[r].TrimEnd('\r').Split('\t');
				width = Math.Max(width, fields.Length);
				for (int c = 0; c < fields.Length; c++)
				{
					double number;
					bool isNumber = double.TryParse(fields[c], NumberStyles.Float, CultureInfo.CurrentCulture, out number);
					SetValue(Cell(at.Row + r, at.Column + c, true), isNumber ? (object)number : fields[c]);
				}
			}
			Compact();
			new RangeClass(this, at.Row, at.Column, at.Row + lines.Length - 1, at.Column + width - 1).Select();
		}

		/// <summary>
		/// Pastes the cells Copy or Cut took, and the pictures anchored on them, with their top-left at the cell, and
		/// selects them; after a cut the source cells and pictures go and the cut ends.
		/// </summary>
		internal void PasteCopied(CopiedCells copied, RangeClass at)
		{
			Rect from = copied.Rect;
			int dr = at.Row - from.R1, dc = at.Column - from.C1;
			List<CellStore> cells = copied.Sheet.CellsIn(from).Select(c => { CellStore copy = new CellStore { Row = c.Row, Col = c.Col }; copy.CopyFrom(c); return copy; }).ToList();
			List<ShapeClass> shapes = copied.Sheet.ShapeList.Where(s => from.Contains(s.Row, s.Column)).ToList();
			if (copied.Cut)
			{
				foreach (CellStore cell in copied.Sheet.CellsIn(from))
					cell.CopyFrom(new CellStore());
				copied.Sheet.ShapeList.RemoveAll(shapes.Contains);
				copied.Sheet.Compact();
				Workbook.App.Copied = null;
			}
			foreach (CellStore cell in Enumerable.Range(from.R1, from.Rows).SelectMany(r => Enumerable.Range(from.C1, from.Cols).Select(c => Cell(r + dr, c + dc, true))))
				cell.CopyFrom(new CellStore());
			foreach (CellStore cell in cells)
				Cell(cell.Row + dr, cell.Col + dc, true).CopyFrom(cell);
			foreach (ShapeClass shape in shapes)
				new ShapeClass(this, shape.Row + dr, shape.Column + dc, shape.Image, shape.Width, shape.Height) { OnAction = shape.OnAction, Placement = shape.Placement, Visible = shape.Visible };
			Compact();
			new RangeClass(this, from.R1 + dr, from.C1 + dc, from.R2 + dr, from.C2 + dc).Select();
		}

		/// <summary> The cell at a point (in points from the sheet's top-left). </summary>
		internal Tuple<int, int> CellAt(double left, double top)
		{
			int row = 1, column = 1;
			for (double y = Height(1); y <= top; y += Height(++row)) ;
			for (double x = Width(1) * PointsPerCharacter; x <= left; x += Width(++column) * PointsPerCharacter) ;
			return Tuple.Create(row, column);
		}

		internal double Height(int row)
		{
			double height;
			return FilteredRows.Contains(row) ? 0 : RowHeights.TryGetValue(row, out height) ? height : StandardHeight;
		}

		internal double Width(int column)
		{
			double width;
			return ColumnWidths.TryGetValue(column, out width) ? width : StandardWidth;
		}

		internal CellStore Cell(int row, int column, bool create)
		{
			CellStore cell;
			long key = ((long)row << 16) | (uint)column;
			if (!_cells.TryGetValue(key, out cell) && create)
				_cells[key] = cell = new CellStore { Row = row, Col = column };
			return cell;
		}

		/// <summary> The cells inside rect that are kept (a copy, so the caller may change the sheet). </summary>
		internal IEnumerable<CellStore> CellsIn(Rect rect)
		{
			return _cells.Values.Where(c => rect.Contains(c.Row, c.Col)).ToList();
		}

		/// <summary> Drops the cells that no longer hold anything. </summary>
		internal void Compact()
		{
			foreach (var empty in _cells.Where(c => !c.Value.HasContent && c.Value.Comment == null && c.Value.NumberFormat == null && c.Value.WrapText == null
				&& c.Value.HorizontalAlignment == null && c.Value.VerticalAlignment == null && c.Value.InteriorColor == null && c.Value.AutoFormat == null && c.Value.CharacterFormats.Count == 0).ToList())
				_cells.Remove(empty.Key);
		}

		/// <summary> Stores a value as Excel keeps it (numbers and dates as double, "" as empty); "=..." is a formula. </summary>
		internal void SetValue(CellStore cell, object value)
		{
			string text = value as string;
			if (text != null && text.Length > 1 && text[0] == '=')
			{
				cell.Formula = text;
				Func<Range, string, object> evaluator = Workbook.App.FormulaEvaluator;
				value = evaluator == null ? null : evaluator(new RangeClass(this, cell.Row, cell.Col, cell.Row, cell.Col), text);
			}
			else
				cell.Formula = null;
			if (value is DateTime)
				value = ((DateTime)value).ToOADate();
			else if (value is int || value is long || value is short || value is byte || value is float || value is decimal)
				value = Convert.ToDouble(value);
			else if (value is System.Reflection.Missing || "".Equals(value))
				value = null;
			cell.Value = value;
		}

		/// <summary> A 1-based index, or a column given by its letters. </summary>
		internal static int ToIndex(object value)
		{
			string text = value as string;
			if (text != null && text.Length > 0 && text.All(char.IsLetter))
				return text.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		internal static string ColumnName(int column)
		{
			string name = "";
			for (; column > 0; column = (column - 1) / 26)
				name = (char)('A' + (column - 1) % 26) + name;
			return name;
		}

		/// <summary> The item by 1-based number or by name (ignoring case); Excel fails on any other. </summary>
		internal static T Pick<T>(List<T> items, object index, Func<T, string> name)
		{
			string key = index as string;
			T item = key != null ? items.FirstOrDefault(i => string.Equals(name(i), key, StringComparison.OrdinalIgnoreCase))
				: Convert.ToInt32(index) >= 1 && Convert.ToInt32(index) <= items.Count ? items[Convert.ToInt32(index) - 1] : default(T);
			if (item == null)
				throw new COMException("Invalid index.", unchecked((int)0x8002000B));
			return item;
		}

		/// <summary>
		/// The range Cell1 names (a Range, or an address like "B2", "$A$1:C3", "A:B", "2:4", "A1,C3"; on this sheet, or
		/// inside relativeTo), or the block spanning Cell1 and Cell2.
		/// </summary>
		internal Range RangeOf(object Cell1, object Cell2, RangeClass relativeTo)
		{
			WorksheetClass sheet = Cell1 is RangeClass ? ((RangeClass)Cell1).Sheet : this;
			Rect[] first = Rects(Cell1, relativeTo);
			if (RangeClass.IsMissing(Cell2))
				return new RangeClass(sheet, first);
			return new RangeClass(sheet, new[] { first[0].Bound(Rects(Cell2, relativeTo)[0]) });
		}

		private static Rect[] Rects(object cell, RangeClass relativeTo)
		{
			RangeClass range = cell as RangeClass;
			if (range != null)
				return range.Rects;
			int dr = relativeTo == null ? 0 : relativeTo.Row - 1, dc = relativeTo == null ? 0 : relativeTo.Column - 1;
			string address = ((string)cell).Replace("$", "");
			address = address.Substring(address.LastIndexOf('!') + 1);
			return address.Split(',').Select(part =>
			{
				var ends = part.Trim().Split(':').Select(end =>
				{
					string letters = new string(end.TakeWhile(char.IsLetter).ToArray()), digits = end.Substring(letters.Length);
					return Tuple.Create(digits.Length == 0 ? 0 : int.Parse(digits), letters.Length == 0 ? 0 : ToIndex(letters));
				}).ToList();
				var from = ends[0];
				var to = ends[ends.Count - 1];
				if (from.Item1 == 0 || to.Item1 == 0)
					return new Rect(1, from.Item2 + dc, MaxRows, to.Item2 + dc);
				if (from.Item2 == 0 || to.Item2 == 0)
					return new Rect(from.Item1 + dr, 1, to.Item1 + dr, MaxColumns);
				return new Rect(from.Item1 + dr, from.Item2 + dc, to.Item1 + dr, to.Item2 + dc);
			}).ToArray();
		}

		/// <summary>
		/// Moves every cell, merged area and anchored picture (not free-floating ones) to where map sends it; map gives
		/// null for what is deleted.
		/// </summary>
		private void Move(Func<int, int, Tuple<int, int>> map)
		{
			Dictionary<long, CellStore> cells = new Dictionary<long, CellStore>();
			foreach (CellStore cell in _cells.Values)
			{
				Tuple<int, int> to = map(cell.Row, cell.Col);
				if (to == null)
					continue;
				cell.Row = to.Item1;
				cell.Col = to.Item2;
				cells[((long)cell.Row << 16) | (uint)cell.Col] = cell;
			}
			_cells = cells;
			for (int i = Merged.Count - 1; i >= 0; i--)
			{
				Tuple<int, int> from = map(Merged[i].R1, Merged[i].C1), to = map(Merged[i].R2, Merged[i].C2);
				if (from == null || to == null)
					Merged.RemoveAt(i);
				else
					Merged[i] = new Rect(from.Item1, from.Item2, to.Item1, to.Item2);
			}
			foreach (ShapeClass shape in ShapeList.Where(s => s.Placement != XlPlacement.xlFreeFloating).ToList())
			{
				Tuple<int, int> to = map(shape.Row, shape.Column);
				if (to == null)
					ShapeList.Remove(shape);
				else
				{
					shape.Row = to.Item1;
					shape.Column = to.Item2;
				}
			}
		}

		/// <summary> Deletes the cells of rect, moving the cells right of it left (left) or those below it up. </summary>
		internal void DeleteCells(Rect rect, bool left)
		{
			Move((r, c) =>
			{
				if (left ? (r < rect.R1 || r > rect.R2 || c < rect.C1) : (c < rect.C1 || c > rect.C2 || r < rect.R1))
					return Tuple.Create(r, c);
				if (rect.Contains(r, c))
					return null;
				return left ? Tuple.Create(r, c - rect.Cols) : Tuple.Create(r - rect.Rows, c);
			});
			Dictionary<int, double> sizes = left ? ColumnWidths : RowHeights;
			if (left ? rect.FullColumns : rect.FullRows)
			{
				int first = left ? rect.C1 : rect.R1, count = left ? rect.Cols : rect.Rows;
				foreach (var size in sizes.Where(s => s.Key >= first).OrderBy(s => s.Key).ToList())
				{
					sizes.Remove(size.Key);
					if (size.Key >= first + count)
						sizes[size.Key - count] = size.Value;
				}
			}
		}

		/// <summary> Inserts blank cells in place of rect's, moving the cells from there right (right) or down; whole columns or rows shift their sizes. </summary>
		internal void InsertCells(Rect rect, bool right)
		{
			Move((r, c) => (right ? r >= rect.R1 && r <= rect.R2 && c >= rect.C1 : c >= rect.C1 && c <= rect.C2 && r >= rect.R1)
				? (right ? Tuple.Create(r, c + rect.Cols) : Tuple.Create(r + rect.Rows, c)) : Tuple.Create(r, c));
			Dictionary<int, double> sizes = right ? ColumnWidths : RowHeights;
			if (right ? rect.FullColumns : rect.FullRows)
			{
				int first = right ? rect.C1 : rect.R1, count = right ? rect.Cols : rect.Rows;
				foreach (var size in sizes.Where(s => s.Key >= first).OrderByDescending(s => s.Key).ToList())
				{
					sizes.Remove(size.Key);
					sizes[size.Key + count] = size.Value;
				}
			}
		}

		/// <summary> Whether the first line of rect is all text and the second is not: what Excel takes for a header. </summary>
		internal bool LooksLikeHeader(Rect rect, bool rows)
		{
			Func<CellStore, int> line = c => rows ? c.Row : c.Col;
			List<CellStore> cells = CellsIn(rect).Where(c => c.HasContent).ToList();
			int first = rows ? rect.R1 : rect.C1;
			List<CellStore> header = cells.Where(c => line(c) == first).ToList();
			return header.Count > 0 && header.All(c => c.Value is string) && cells.Any(c => line(c) == first + 1 && !(c.Value is string));
		}

		/// <summary> Sorts the rows (rows) or columns of rect, past the header if there is one, by the keys (column or row, descending). </summary>
		internal void SortLines(Rect rect, bool rows, List<Tuple<int, bool>> keys, bool header)
		{
			int first = (rows ? rect.R1 : rect.C1) + (header ? 1 : 0), last = rows ? rect.R2 : rect.C2;
			if (keys.Count == 0 || first >= last)
				return;
			IEnumerable<int> lines = Enumerable.Range(first, last - first + 1);
			IOrderedEnumerable<int> sorted = null;
			foreach (Tuple<int, bool> key in keys)
			{
				Func<int, object> value = l => { CellStore c = rows ? Cell(l, key.Item1, false) : Cell(key.Item1, l, false); return c == null ? null : c.Value; };
				IComparer<int> comparer = Comparer<int>.Create((x, y) => Compare(value(x), value(y), key.Item2));
				sorted = sorted == null ? lines.OrderBy(l => l, comparer) : sorted.ThenBy(l => l, comparer);
			}
			Dictionary<int, int> moved = new Dictionary<int, int>();
			int to = first;
			foreach (int line in sorted)
				moved[line] = to++;
			Move((r, c) => !rect.Contains(r, c) || !moved.ContainsKey(rows ? r : c) ? Tuple.Create(r, c)
				: rows ? Tuple.Create(moved[r], c) : Tuple.Create(r, moved[c]));
		}

		/// <summary> Numbers before text before TRUE/FALSE; blanks always last. </summary>
		private static int Compare(object x, object y, bool descending)
		{
			if (x == null || y == null)
				return x == null ? (y == null ? 0 : 1) : -1;
			Func<object, int> rank = v => v is double ? 0 : v is bool ? 2 : 1;
			int result = rank(x) != rank(y) ? rank(x).CompareTo(rank(y))
				: x is double ? ((double)x).CompareTo((double)y)
				: x is bool ? ((bool)x).CompareTo((bool)y)
				: string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.CurrentCultureIgnoreCase);
			return descending ? -result : result;
		}
	}
}
