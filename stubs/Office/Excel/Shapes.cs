// STAND-IN for Excel's pictures, custom properties, names and add-in list, not the real ones. A picture is
// anchored on its top-left cell (and moves with it unless free-floating) and keeps its size in
// points next to its original size, for scaling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
	public class ShapeClass : Shape, Picture
	{
		private readonly WorksheetClass _sheet;

		/// <summary> A picture "Picture N" added to the sheet at the cell; a size of -1 is the image's own (in points). </summary>
		internal ShapeClass(WorksheetClass sheet, int row, int column, Image image, float width, float height)
		{
			_sheet = sheet;
			Name = "Picture " + (sheet.ShapeList.Select(s => s.Number).DefaultIfEmpty(0).Max() + 1);
			Row = row;
			Column = column;
			Image = image;
			Width = OriginalWidth = width < 0 ? image.Width * 0.75f : width;
			Height = OriginalHeight = height < 0 ? image.Height * 0.75f : height;
			sheet.ShapeList.Add(this);
		}

		private int Number
		{
			get
			{
				int number;
				return Name.StartsWith("Picture ") && int.TryParse(Name.Substring(8), out number) ? number : 0;
			}
		}

		public Image Image { get; private set; }
		public int Row { get; internal set; }
		public int Column { get; internal set; }
		public float OriginalWidth { get; private set; }
		public float OriginalHeight { get; private set; }
		public float Width { get; set; }
		public float Height { get; set; }
		public string Name { get; set; }
		public string OnAction { get; set; }
		public XlPlacement Placement { get; set; } = XlPlacement.xlMoveAndSize;
		public MsoShapeType Type { get { return MsoShapeType.msoPicture; } }
		public MsoTriState Visible { get; set; } = MsoTriState.msoTrue;
		public Range TopLeftCell { get { return new RangeClass(_sheet, Row, Column, Row, Column); } }

		public void Delete()
		{
			_sheet.ShapeList.Remove(this);
		}

		/// <summary> Scales from the top-left, against the original height when RelativeToOriginalSize is msoTrue. </summary>
		public void ScaleHeight(float Factor, MsoTriState RelativeToOriginalSize, [Optional] object Scale)
		{
			Height = (RelativeToOriginalSize == MsoTriState.msoTrue ? OriginalHeight : Height) * Factor;
		}

		public void ScaleWidth(float Factor, MsoTriState RelativeToOriginalSize, [Optional] object Scale)
		{
			Width = (RelativeToOriginalSize == MsoTriState.msoTrue ? OriginalWidth : Width) * Factor;
		}

		public void Select([Optional] object Replace)
		{
			_sheet.Activate();
			_sheet.Selection = this;
		}
	}

	public class ShapesClass : Shapes
	{
		private readonly WorksheetClass _sheet;
		private readonly List<ShapeClass> _shapes;

		internal ShapesClass(WorksheetClass sheet)
		{
			_sheet = sheet;
			_shapes = sheet.ShapeList;
		}

		/// <summary> Adds the picture in the file with its top-left at Left, Top (points), anchored on the cell there. </summary>
		public Shape AddPicture(string Filename, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height)
		{
			Tuple<int, int> cell = _sheet.CellAt(Left, Top);
			return new ShapeClass(_sheet, cell.Item1, cell.Item2, Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(Filename))), Width, Height);
		}

		public int Count { get { return _shapes.Count; } }

		/// <summary> The shape by 1-based number or name; Excel fails on any other. </summary>
		public Shape Item(object Index)
		{
			ShapeClass shape = Index is string ? _shapes.FirstOrDefault(s => string.Equals(s.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
				: Convert.ToInt32(Index) >= 1 && Convert.ToInt32(Index) <= _shapes.Count ? _shapes[Convert.ToInt32(Index) - 1] : null;
			if (shape == null)
				throw new ArgumentException("The item with the specified name wasn't found.");
			return shape;
		}

		public IEnumerator GetEnumerator()
		{
			return _shapes.ToArray().GetEnumerator();
		}
	}

	public class PicturesClass : Pictures
	{
		private readonly ShapesClass _shapes;

		internal PicturesClass(WorksheetClass sheet)
		{
			_shapes = new ShapesClass(sheet);
		}

		public int Count { get { return _shapes.Count; } }
		public object Item(object Index) { return _shapes.Item(Index); }
		public IEnumerator GetEnumerator() { return _shapes.GetEnumerator(); }
	}

	public class CustomPropertiesClass : CustomProperties
	{
		private readonly List<CustomPropertyClass> _properties = new List<CustomPropertyClass>();

		public int Count { get { return _properties.Count; } }
		public CustomProperty this[object Index] { get { return WorksheetClass.Pick(_properties, Index, p => p.Name); } }

		public CustomProperty Add(string Name, object Value)
		{
			CustomPropertyClass property = new CustomPropertyClass { Name = Name, Value = Value };
			_properties.Add(property);
			return property;
		}

		public IEnumerator GetEnumerator() { return _properties.ToArray().GetEnumerator(); }
	}

	public class CustomPropertyClass : CustomProperty
	{
		public string Name { get; set; }
		public object Value { get; set; }
	}

	public class NamesClass : Names
	{
		public readonly List<NameClass> Items = new List<NameClass>();

		public int Count { get { return Items.Count; } }
		public IEnumerator GetEnumerator() { return Items.ToArray().GetEnumerator(); }
	}

	public class NameClass : Name
	{
		public string Name { get; set; }
		public string RefersTo { get; set; }
	}
}

namespace Microsoft.Office.Interop.Excel
{
	/// <summary> The add-ins Excel knows (Items, filled by the host); an installed one is loaded. </summary>
	public class AddInsClass : AddIns
	{
		public readonly List<AddInClass> Items = new List<AddInClass>();

		public int Count { get { return Items.Count; } }
		public IEnumerator GetEnumerator() { return Items.ToArray().GetEnumerator(); }
	}

	public class AddInClass : AddIn
	{
		public bool Installed { get; set; }
		public string Title { get; set; }
	}
}
