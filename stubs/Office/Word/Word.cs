// STAND-IN for the Word primary interop assembly (Microsoft.Office.Interop.Word), not the real
// one: only a range of text whose characters carry sub/superscript and colour, which is all the
// add-in formats in a Word table cell. RangeClass holds such text in memory.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
	public enum WdColor { wdColorAutomatic = -16777216 }

	public interface Range
	{
		Characters Characters { get; }
		Font Font { get; }
		string Text { get; set; }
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

	internal class Glyph
	{
		public char Char;
		public int Subscript, Superscript;
		public WdColor Color = WdColor.wdColorAutomatic;
	}

	/// <summary> A run of characters of a text; the characters' fonts are shared with the ranges made from it. </summary>
	public class RangeClass : Range, Characters, Font
	{
		private readonly List<Glyph> _glyphs;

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
	}
}
