using System.Windows.Forms;

// In the LanveTec namespace so that 006, the drivers and AutoDock (001) all reach this one class.
namespace LanveTec
{
	/// <summary>
	/// The few Windows helpers the editors, parsers and drivers call, in managed code.
	/// </summary>
	public static class WinAPIs
	{
		/// <summary> The zero-based index of the first line shown in the box. </summary>
		public static int GetFirstVisibleLine(RichTextBox box)
		{
			return box.GetLineFromCharIndex(box.GetCharIndexFromPosition(new System.Drawing.Point(0, 0)));
		}

		/// <summary> Paths carry no 8.3 short form here, so the path is answered as it is. </summary>
		public static string ToShortPathName(string path)
		{
			return path;
		}

		public static string ToLongPathName(string path)
		{
			return path;
		}

		/// <summary> Sets "NAME=value" in this process's environment, as the C runtime's _putenv does. </summary>
		public static int _putenv(string assignment)
		{
			int eq = assignment == null ? -1 : assignment.IndexOf('=');
			if (eq <= 0)
				return -1;
			string value = assignment.Substring(eq + 1);
			System.Environment.SetEnvironmentVariable(assignment.Substring(0, eq), value.Length == 0 ? null : value);
			return 0;
		}
	}
}
