// STAND-IN for the Word primary interop assembly (Microsoft.Office.Interop.Word), not the real
// one: only what the add-in calls. A text range whose characters carry sub/superscript and colour
// (RangeClass holds such text in memory), and an in-memory Word (new Application()) whose
// documents hold tables of such cells, each with its pictures: a picture file, or an embedded
// object drawn by its server (ChemDraw documents by the ChemDraw control stand-in). Copy on a
// table's range puts the table on the clipboard as Rich Text (cells, sub/superscript, colour,
// pictures as PNG, embedded objects with their data) and as text (a line a row, cells by tabs).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using LanveTec.EvneRex.Interop.AxChemDrawControl;

namespace Microsoft.Office.Interop.Word
{
	public enum WdColor { wdColorAutomatic = -16777216 }

	public interface Range
	{
		Characters Characters { get; }
		Font Font { get; }
		string Text { get; set; }
		InlineShapes InlineShapes { get; }
		void Copy();
	}

	public interface Characters
	{
		Range this[int Index] { get; }
	}

	public interface Font
	{
		int Subscript { get; set; }
		int Superscript { get; set; }
		WdColor Color { get; set; }
	}

	public interface InlineShape
	{
	}

	public interface InlineShapes
	{
		InlineShape AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Range = null);
		InlineShape AddOLEObject(object ClassType = null, object FileName = null, object LinkToFile = null, object DisplayAsIcon = null,
			object IconFileName = null, object IconIndex = null, object IconLabel = null, object Range = null);
	}

	public interface Cell
	{
		Range Range { get; }
	}

	public interface Table
	{
		Cell Cell(int Row, int Column);
		Range Range { get; }
	}

	public interface Tables
	{
		Table Add(Range Range, int NumRows, int NumColumns, object DefaultTableBehavior = null, object AutoFitBehavior = null);
	}

	public interface Document
	{
		Tables Tables { get; }
		Range Range(object Start = null, object End = null);
		void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null);
	}

	public interface Documents
	{
		Document Add(object Template = null, object NewTemplate = null, object DocumentType = null, object Visible = null);
	}

	[ComImport, Guid("5C1D7E2A-9B3F-4E61-A8D2-3F0B6C9E4D01"), CoClass(typeof(ApplicationClass))]
	public interface Application
	{
		Documents Documents { get; }
		bool Visible { get; set; }
		void Quit(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null);
	}

	public class ApplicationClass : Application, Documents
	{
		internal readonly List<DocumentClass> Open = new List<DocumentClass>();

		public Documents Documents { get { return this; } }
		public bool Visible { get; set; }

		public Document Add(object Template = null, object NewTemplate = null, object DocumentType = null, object Visible = null)
		{
			var document = new DocumentClass(this);
			Open.Add(document);
			return document;
		}

		public void Quit(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
		{
			Open.Clear();
		}
	}

	public class DocumentClass : Document, Tables
	{
		private readonly ApplicationClass _app;
		internal readonly List<TableClass> Content = new List<TableClass>();

		internal DocumentClass(ApplicationClass app)
		{
			_app = app;
		}

		public Tables Tables { get { return this; } }

		/// <summary> The document's text; tables go at its end whatever range they are given. </summary>
		public Range Range(object Start = null, object End = null)
		{
			return new RangeClass("");
		}

		public Table Add(Range Range, int NumRows, int NumColumns, object DefaultTableBehavior = null, object AutoFitBehavior = null)
		{
			var table = new TableClass(NumRows, NumColumns);
			Content.Add(table);
			return table;
		}

		public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
		{
			_app.Open.Remove(this);
		}
	}

	public class TableClass : Table
	{
		private readonly RangeClass[,] _cells;

		internal TableClass(int rows, int columns)
		{
			_cells = new RangeClass[rows, columns];
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < columns; c++)
					_cells[r, c] = new RangeClass("");
		}

		/// <summary> 1-based, as in Word. </summary>
		public Cell Cell(int Row, int Column)
		{
			return new CellClass { Range = _cells[Row - 1, Column - 1] };
		}

		/// <summary> The whole table: copying it copies the table. </summary>
		public Range Range { get { return new RangeClass("") { Table = this }; } }

		internal string ToText()
		{
			return string.Join("", Enumerable.Range(0, _cells.GetLength(0)).Select(r =>
				string.Join("\t", Enumerable.Range(0, _cells.GetLength(1)).Select(c => _cells[r, c].Text)) + "\r\n"));
		}

		internal string ToRtf()
		{
			var colours = new List<WdColor>();
			var body = new StringBuilder();
			for (int r = 0; r < _cells.GetLength(0); r++)
			{
				body.Append(@"\trowd\trgaph108");
				for (int c = 1; c <= _cells.GetLength(1); c++)
					body.Append(@"\cellx").Append(c * 2400);
				for (int c = 0; c < _cells.GetLength(1); c++)
					body.Append(@"\pard\intbl ").Append(_cells[r, c].ToRtf(colours)).Append(@"\cell");
				body.Append(@"\row").Append("\r\n");
			}
			return @"{\rtf1\ansi\deff0{\fonttbl{\f0\fswiss Arial;}}{\colortbl;" + string.Join("", colours.Select(c =>
				string.Format(@"\red{0}\green{1}\blue{2};", (int)c & 255, (int)c >> 8 & 255, (int)c >> 16 & 255))) + "}\r\n" + body + @"\pard}";
		}
	}

	public class CellClass : Cell
	{
		public Range Range { get; internal set; }
	}

	internal class Glyph
	{
		public char Char;
		public int Subscript, Superscript;
		public WdColor Color = WdColor.wdColorAutomatic;
	}

	/// <summary> A picture in a cell: its PNG; an embedded object also keeps its class and data. </summary>
	public class InlineShapeClass : InlineShape
	{
		internal byte[] Png;
		internal Size Size;
		internal string ClassType;
		internal byte[] Data;

		internal InlineShapeClass(Image image)
		{
			using (var stream = new MemoryStream())
			{
				image.Save(stream, ImageFormat.Png);
				Png = stream.ToArray();
			}
			Size = image.Size;
		}

		internal string ToRtf()
		{
			// Pixels at 96 per inch, in twips.
			string picture = string.Format(@"{{\pict\pngblip\picw{0}\pich{1}\picwgoal{2}\pichgoal{3} {4}}}", Size.Width, Size.Height, Size.Width * 15, Size.Height * 15, Hex(Png));
			if (ClassType == null)
				return picture;
			// OLE 1 form of the object: version, embedded, class name, no topic or item, native data.
			var ole = new MemoryStream();
			var writer = new BinaryWriter(ole);
			writer.Write(0x0501);
			writer.Write(2);
			writer.Write(ClassType.Length + 1);
			writer.Write(Encoding.ASCII.GetBytes(ClassType + "\0"));
			writer.Write(0);
			writer.Write(0);
			writer.Write(Data.Length);
			writer.Write(Data);
			return string.Format(@"{{\object\objemb{{\*\objclass {0}}}\objw{1}\objh{2}{{\*\objdata {3}}}{{\result {4}}}}}", ClassType, Size.Width * 15, Size.Height * 15, Hex(ole.ToArray()), picture);
		}

		static string Hex(byte[] bytes)
		{
			return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
		}
	}

	/// <summary> A run of characters of a text; the characters' fonts are shared with the ranges made from it. </summary>
	public class RangeClass : Range, Characters, Font, InlineShapes
	{
		private readonly List<Glyph> _glyphs;
		private readonly List<InlineShapeClass> _shapes = new List<InlineShapeClass>();
		internal TableClass Table;

		public RangeClass(string text) : this(text.Select(c => new Glyph { Char = c }).ToList())
		{
		}

		private RangeClass(List<Glyph> glyphs)
		{
			_glyphs = glyphs;
		}

		public string Text
		{
			get { return new string(_glyphs.Select(g => g.Char).ToArray()); }
			set
			{
				_glyphs.Clear();
				_glyphs.AddRange(value.Select(c => new Glyph { Char = c }));
			}
		}

		public Characters Characters { get { return this; } }
		public Range this[int Index] { get { return new RangeClass(_glyphs.GetRange(Index - 1, 1)); } }
		public Font Font { get { return this; } }
		public InlineShapes InlineShapes { get { return this; } }

		/// <summary> The first character's setting; setting one sets every character's. </summary>
		public int Subscript
		{
			get { return _glyphs.Select(g => g.Subscript).FirstOrDefault(); }
			set { _glyphs.ForEach(g => g.Subscript = value); }
		}

		public int Superscript
		{
			get { return _glyphs.Select(g => g.Superscript).FirstOrDefault(); }
			set { _glyphs.ForEach(g => g.Superscript = value); }
		}

		public WdColor Color
		{
			get { return _glyphs.Select(g => g.Color).FirstOrDefault(); }
			set { _glyphs.ForEach(g => g.Color = value); }
		}

		public InlineShape AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Range = null)
		{
			using (Image image = Image.FromFile(FileName))
				_shapes.Add(new InlineShapeClass(image));
			return _shapes.Last();
		}

		/// <summary> Embeds the file as an object of the class; its server draws it (the ChemDraw control for ChemDraw documents). </summary>
		public InlineShape AddOLEObject(object ClassType = null, object FileName = null, object LinkToFile = null, object DisplayAsIcon = null,
			object IconFileName = null, object IconIndex = null, object IconLabel = null, object Range = null)
		{
			if (!((string)ClassType).StartsWith("ChemDraw.Document"))
				throw new COMException("No server is registered for " + ClassType + ".");
			byte[] data = File.ReadAllBytes((string)FileName);
			using (var server = new AxChemDrawCtl())
			{
				server.set_Data("chemical/x-cdx", data);
				using (var image = Image.FromStream(new MemoryStream((byte[])server.get_Data("image/png"))))
					_shapes.Add(new InlineShapeClass(image) { ClassType = (string)ClassType, Data = data });
			}
			return _shapes.Last();
		}

		/// <summary> Puts the range on the clipboard as Rich Text and text: the table it spans, or its own text. </summary>
		public void Copy()
		{
			var data = new DataObject();
			data.SetData(DataFormats.Rtf, Table != null ? Table.ToRtf() : @"{\rtf1\ansi " + ToRtf(new List<WdColor>()) + "}");
			data.SetData(DataFormats.UnicodeText, Table != null ? Table.ToText() : Text);
			Clipboard.SetDataObject(data, true);
		}

		/// <summary> The pictures, then the characters with their sub/superscript and colour (colours numbered in the list). </summary>
		internal string ToRtf(List<WdColor> colours)
		{
			var rtf = new StringBuilder(string.Concat(_shapes.Select(s => s.ToRtf())));
			foreach (Glyph g in _glyphs)
			{
				if (g.Color != WdColor.wdColorAutomatic && !colours.Contains(g.Color))
					colours.Add(g.Color);
				string text = g.Char == '\\' || g.Char == '{' || g.Char == '}' ? "\\" + g.Char : g.Char > 127 ? @"\u" + (short)g.Char + "?" : g.Char.ToString();
				string format = (g.Subscript != 0 ? @"\sub" : g.Superscript != 0 ? @"\super" : "") + (g.Color != WdColor.wdColorAutomatic ? @"\cf" + (colours.IndexOf(g.Color) + 1) : "");
				rtf.Append(format.Length > 0 ? "{" + format + " " + text + "}" : text);
			}
			return rtf.ToString();
		}
	}
}
