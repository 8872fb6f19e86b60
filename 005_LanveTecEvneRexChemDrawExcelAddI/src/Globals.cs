using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Dialogs;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Properties;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Excel = Microsoft.Office.Interop.Excel;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
	/// <summary>
	/// The add-in's shared state and helpers: culture, activation check, command UI, key handlers,
	/// the structure data of cells, conversions through the ChemDraw control, the properties
	/// dialog and style sheets.
	/// </summary>
	internal static class Globals
	{
		/// <summary>
		/// The macro of the callback add-in (ChemDrawExcel22.xla) that passes a command id on to Execute.
		/// </summary>
		private const string ExecuteMacro = "ChemDrawExcel22.xla!'Execute \"{0}\", 0'";
		private static readonly string[] MacroAddInTitles = { "ChemDraw for Excel 22", "ChemDrawExcel 22 Functions" };
		private static CultureInfo _savedCulture;
		private static int _cultureDepth;

		#region Fields
		/// <summary>
		/// The version written into the add-in's sheet properties.
		/// </summary>
		public static readonly Version CdxlVersion = new Version(GlobalConstants.OfficeVersionMajor, 0, 0, 0);
		public static Commands CurrentCommand = Commands.None;
		public static bool EscapeKeyPressed;
		public static bool CmdLineOptionDebug;
		public static bool LastWorksheetWasCdxl;
		public static CommandBarControl NewWorksheetMenuItem;
		public static Excel.XlCommentDisplayMode OriginalDisplayCommentIndicator;
		public static bool WeChangedCommentIndicator;
		/// <summary>
		/// The name a workbook had before it was saved (under a new name, possibly).
		/// </summary>
		public static string RefreshWorkbookName;
		public static bool SuppressSettingDefAbsESC;
		public static bool ShowMDLTopLevelStereoFlags;
		/// <summary>
		/// The style sheet (a ChemDraw style file) the pictures are drawn with, or null.
		/// </summary>
		public static byte[] StyleBuffer;
		public static frmMoleculeProperties PropertyDialog;
		#endregion

		#region Culture
		/// <summary>
		/// Switches the thread to the culture the host's object model expects; calls nest, and the
		/// matching ResetCultureInfo of the outermost one restores the thread's culture.
		/// </summary>
		public static void SetCultureInfo()
		{
			if (_cultureDepth++ == 0)
			{
				_savedCulture = Thread.CurrentThread.CurrentCulture;
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			}
		}

		public static void ResetCultureInfo()
		{
			if (_cultureDepth > 0 && --_cultureDepth == 0)
				Thread.CurrentThread.CurrentCulture = _savedCulture;
		}
		#endregion

		/// <summary>
		/// Throws unless the ChemDraw control is activated; jobs that need the activated control
		/// call this first.
		/// </summary>
		public static void CheckCDAXActivation()
		{
			if (!ClassFactory.ChemDrawControl.IsActivated)
				throw new InvalidOperationException(Resources.Msg_NotActivated);
		}

		#region Command UI, macros and keys
		/// <summary>
		/// Updates the enabled states of the ribbon and menus for the sheet and selection, by
		/// default the active ones.
		/// </summary>
		public static void UpdateCommandUI(Excel.Worksheet worksheet = null, Excel.Range selection = null)
		{
			Excel.Application application = ClassFactory.ThisApplication;
			ClassFactory.UIManager.UpdateCommandUI(worksheet ?? application.ActiveSheet as Excel.Worksheet, selection ?? application.Selection as Excel.Range);
		}

		/// <summary>
		/// Makes sure the add-ins holding the callback macros and the worksheet functions are
		/// loaded; a missing one is logged.
		/// </summary>
		public static void InitMacros()
		{
			Dictionary<string, Excel.AddIn> addIns = GetAddIns<Excel.AddIn>();
			foreach (string title in MacroAddInTitles)
			{
				Excel.AddIn addIn;
				if (!addIns.TryGetValue(title, out addIn))
					Logger.WriteLog("Globals::InitMacros", Resources.CallbackAddInFileNotFound + " (" + title + ")", EventLogEntryType.Warning);
				else if (!addIn.Installed)
					addIn.Installed = true;
			}
		}

		/// <summary>
		/// On a structure sheet, Esc and Delete and the double-click (when the option is on) go to
		/// the add-in; leaving one gives them back to the host. Returns whether the sheet is a
		/// structure sheet.
		/// </summary>
		public static bool SetKeyHandlers(Excel.Worksheet worksheet)
		{
			Excel.Application application = ClassFactory.ThisApplication;
			bool isCdxlSheet = worksheet.IsCdxlSheet();
			if (isCdxlSheet)
			{
				application.OnKey("{ESC}", string.Format(ExecuteMacro, 1001));
				application.OnKey("{DEL}", string.Format(ExecuteMacro, VBACommandId.DeleteFormulas));
			}
			else if (LastWorksheetWasCdxl)
			{
				application.OnKey("{ESC}");
				application.OnKey("{DEL}");
			}
			application.OnDoubleClick = isCdxlSheet && Settings.Default.DoubleClickToAddMolecule ? string.Format(ExecuteMacro, 1003) : string.Empty;
			return isCdxlSheet;
		}

		/// <summary>
		/// The host's add-ins by title.
		/// </summary>
		public static Dictionary<string, T> GetAddIns<T>()
		{
			Dictionary<string, T> addIns = new Dictionary<string, T>();
			foreach (object addIn in ClassFactory.ThisApplication.AddIns)
				addIns[(string)((dynamic)addIn).Title] = (T)addIn;
			return addIns;
		}
		#endregion

		#region Cell data
		/// <summary>
		/// The structure data in the cell's comment (empty cell data when it has none).
		/// </summary>
		public static CellData GetCellData(this Excel.Range cell)
		{
			Excel.Comment comment = cell == null ? null : cell.Comment;
			return new CellData(comment == null ? null : comment.Text());
		}

		/// <summary>
		/// Stores the structure data, its default text and its picture's name in the cell's comment.
		/// </summary>
		public static void SetCellData(Excel.Range cell, string text, string objectName, byte[] data)
		{
			cell.ClearComments();
			cell.AddComment(new CellData(text, objectName, data).ToString());
		}
		#endregion

		#region Conversions
		/// <summary>
		/// The bytes of a structure file (CDX, or a file the caller converts).
		/// </summary>
		public static byte[] GetCDXFromFile(this string fileName)
		{
			return File.ReadAllBytes(fileName);
		}

		/// <summary>
		/// Converts data of one MIME type into another through the ChemDraw control; on failure
		/// Data is null and Message says why.
		/// </summary>
		public static ReturnedData ConvertUsingCDAX(string fromMimeType, byte[] data, string toMimeType)
		{
			ReturnedData result = new ReturnedData();
			try
			{
				ClassFactory.ChemDrawControl.set_Data(fromMimeType, data);
				result.Data = ClassFactory.ChemDrawControl.get_Data(toMimeType);
			}
			catch (Exception e)
			{
				result.Message = e.Message;
			}
			return result;
		}

		/// <summary>
		/// The CEXML the property engines read (title, atoms with symbol, coordinates and charge,
		/// bonds with order), made from the structure's molfile; null when the structure has none.
		/// </summary>
		public static string CDXToCEXML(byte[] cdx)
		{
			string molfile = ConvertUsingCDAX("chemical/x-cdx", cdx, "chemical/x-mdl-molfile").Data as string;
			if (molfile == null)
				return null;
			string[] lines = molfile.Replace("\r", string.Empty).Split('\n');
			int atomCount = int.Parse(lines[3].Substring(0, 3)), bondCount = int.Parse(lines[3].Substring(3, 3));
			XElement cexml = new XElement("cexml", new XAttribute("title", lines[0]));
			List<XElement> atoms = new List<XElement>();
			for (int i = 0; i < atomCount; i++)
			{
				string line = lines[4 + i];
				atoms.Add(new XElement("atom", new XAttribute("id", i + 1), new XAttribute("symbol", line.Substring(31, 3).Trim()),
					new XAttribute("x", line.Substring(0, 10).Trim()), new XAttribute("y", line.Substring(10, 10).Trim()), new XAttribute("z", line.Substring(20, 10).Trim())));
			}
			cexml.Add(atoms);
			string[] orders = { "single", "single", "double", "triple", "delocalized" };
			for (int i = 0; i < bondCount; i++)
			{
				string line = lines[4 + atomCount + i];
				int order = int.Parse(line.Substring(6, 3));
				cexml.Add(new XElement("bond", new XAttribute("atom1", int.Parse(line.Substring(0, 3))), new XAttribute("atom2", int.Parse(line.Substring(3, 3))),
					new XAttribute("order", orders[order < orders.Length ? order : 0])));
			}
			// "M  CHG  n  aaa vvv ...": the charges of n atoms.
			foreach (string line in lines.Where(l => l.StartsWith("M  CHG")))
			{
				for (int i = 0, count = int.Parse(line.Substring(6, 3)); i < count; i++)
					atoms[int.Parse(line.Substring(10 + 8 * i, 3)) - 1].SetAttributeValue("charge", int.Parse(line.Substring(14 + 8 * i, 3)));
			}
			return cexml.ToString(SaveOptions.DisableFormatting);
		}
		#endregion

		/// <summary>
		/// Shows the properties dialog (made on first use, modeless) with the structure's computed
		/// properties, or with no properties when cdx is null.
		/// </summary>
		public static void ShowProperties(byte[] cdx)
		{
			if (PropertyDialog == null)
			{
				PropertyDialog = new frmMoleculeProperties();
				PropertyDialog.Show(ClassFactory.Win32hWnd);
			}
			PropertyDialog.SelectedObject = null;
			if (cdx == null)
			{
				PropertyDialog.Message = Resources.Msg_NoPropsToDisplay;
				return;
			}
			try
			{
				PropertyDialog.Message = Resources.Msg_PleaseWait;
				PropertyDialog.SelectedObject = new UDFunctions(CDXToCEXML(cdx));
			}
			catch (Exception e)
			{
				Logger.WriteLog("Globals::ShowProperties", e, EventLogEntryType.Error);
				PropertyDialog.Message = Resources.Msg_CannotDisplayProperty;
			}
		}

		#region Style sheets
		/// <summary>
		/// ChemDraw's style sheet folder from the registry (machine, then user), or "" when unknown.
		/// </summary>
		public static string GetStyleSheetDirectory()
		{
			foreach (RegistryKey hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
			{
				using (RegistryKey key = hive.OpenSubKey(RegistryPath.ChemDrawStyleSheetInfoKey))
				{
					string directory = key == null ? null : key.GetValue(RegistryPath.ChemDrawStyleSheetValueName) as string;
					if (!string.IsNullOrEmpty(directory))
						return directory;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Loads the style sheet file into StyleBuffer; no file (or none given) clears it.
		/// </summary>
		public static void RefreshStyleBuffer(string styleSheet)
		{
			StyleBuffer = !string.IsNullOrEmpty(styleSheet) && File.Exists(styleSheet) ? File.ReadAllBytes(styleSheet) : null;
		}
		#endregion
	}
}
