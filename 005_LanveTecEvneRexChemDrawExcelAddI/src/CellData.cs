using System;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
	/// <summary>
	/// What a structure cell holds in its comment: the structure's CDX data, the name of the
	/// picture that shows it and the text (formula or name) the cell shows by default. The comment
	/// is the text, a line break, then "[CDXL]" + picture name + "|" + the data in base64. A comment
	/// of the data line alone is the older form; any other comment is the user's own and is kept as
	/// it is.
	/// </summary>
	internal class CellData
	{
		private const string DataMarker = "[CDXL]";
		private readonly string _comment;

		/// <summary>
		/// Reads the cell data from a cell's comment text (null when the cell has no comment).
		/// </summary>
		public CellData(string comment)
		{
			_comment = comment;
			if (string.IsNullOrEmpty(comment))
				return;
			int lineStart = comment.LastIndexOf('\n') + 1;
			int separator = comment.IndexOf('|', lineStart);
			if (string.CompareOrdinal(comment, lineStart, DataMarker, 0, DataMarker.Length) != 0 || separator < 0)
				return;
			try
			{
				string data = comment.Substring(separator + 1).Trim();
				Data = data.Length == 0 ? null : Convert.FromBase64String(data);
			}
			catch (FormatException)
			{
				return;
			}
			string objectName = comment.Substring(lineStart + DataMarker.Length, separator - lineStart - DataMarker.Length);
			ObjectName = objectName.Length == 0 ? null : objectName;
			IsExtendedComment = lineStart > 0;
			Text = IsExtendedComment ? comment.Substring(0, lineStart - 1) : null;
			IsCDXLComment = true;
		}

		/// <summary>
		/// Cell data of the current form, as SetCellData writes it.
		/// </summary>
		public CellData(string text, string objectName, byte[] data)
		{
			Text = text ?? string.Empty;
			ObjectName = objectName;
			Data = data;
			IsCDXLComment = IsExtendedComment = true;
		}

		/// <summary>
		/// The structure's CDX data, or null.
		/// </summary>
		public byte[] Data { get; private set; }

		/// <summary>
		/// The text the cell shows by default for the structure (its formula or name).
		/// </summary>
		public string Text { get; private set; }

		/// <summary>
		/// The name of the picture showing the structure, or null when it has none.
		/// </summary>
		public string ObjectName { get; set; }

		/// <summary>
		/// Whether the comment holds the add-in's structure data.
		/// </summary>
		public bool IsCDXLComment { get; private set; }

		/// <summary>
		/// Whether the structure data comes with its text: the comment form of this version.
		/// </summary>
		public bool IsExtendedComment { get; private set; }

		/// <summary>
		/// The comment text for the cell: the structure data in this version's form, or a comment
		/// that is not structure data unchanged.
		/// </summary>
		public override string ToString()
		{
			if (!IsCDXLComment)
				return _comment;
			return (Text ?? string.Empty) + "\n" + DataMarker + ObjectName + "|" + (Data == null ? string.Empty : Convert.ToBase64String(Data));
		}
	}
}
