using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using LanveTec.EvneRex.ChemDrawExcelAddIn;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Controls;
using LanveTec.EvneRex.ChemDrawExcelAddIn.OfficeCOM;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Form = System.Windows.Forms.Form;

namespace LanveTec.Examples
{
	/// <summary>
	/// Excel's part for the ChemDraw add-in, over the Excel stand-in: loads the add-in as Excel does,
	/// delivers the ribbon clicks, macro calls and worksheet formulas the command line names, in
	/// order, and prints what lands in the cells of the active sheet.
	/// </summary>
	static class Program
	{
		const string Usage = "ExcelHost [--answer] [/cdxl:option,...] [step ...]; --answer answers each window the add-in opens with its default button\n" +
			"(without it they wait for the user, and the host's window stays open until closed); each step one of\n" +
			"  list                      the ribbon's commands, their labels and whether they are enabled\n" +
			"  sheet <name>              activates the sheet (a click on its tab)\n" +
			"  select <cell>             selects a cell of the active sheet\n" +
			"  load <file> [cell]        loads a structure file into the cell (default: the active cell)\n" +
			"  ribbon <Command>          a click on the ribbon control RB13_<Command>, or on Excel's own command that the add-in\n" +
			"                            takes over (Cut, Copy, Paste, SortAscendingExcel...)\n" +
			"  picture <cell> <percent>  the user resizes the cell's picture to that percentage of its size\n" +
			"  property <name> <value>   a custom property of the active sheet, as a workbook saved by an older version has it\n" +
			"  comment <cell> <text>     a comment put on the cell (a structure of the older form is such a comment)\n" +
			"  execute <id> [arg ...]    the macro file's call Execute(id, args); numbers and true/false as such\n" +
			"  formula <cell> <formula>  a worksheet formula, e.g. =CHEM_FORMULA(A1); text without '=' is the cell's value\n" +
			"  clipboard                 the clipboard's formats and text\n" +
			"  cstable <SD file>         ChemScript copies the file's records as a table (clipboard format CS_Excel, and text)\n" +
			"  pane <control> [value]    a user's action on a control of an open task pane, by name: a button clicked, a tab page,\n" +
			"                            option or check box chosen, a number or list item set, the structure drawn (a structure file)";

		static ExcelAddIn addIn;
		static UDFunctions functions;
		static readonly HashSet<Form> answered = new HashSet<Form>();

		[STAThread]
		static int Main(string[] args)
		{
			bool answering = args.Length > 0 && args[0] == "--answer";
			if (answering)
				args = args.Skip(1).ToArray();
			if (args.Length > 0 && args[0].StartsWith("-"))
			{
				Console.WriteLine(Usage);
				return 2;
			}
			// Excel's main window owns the add-in's windows. With --answer a window the add-in opens is
			// printed and answered with its default button (Enter); else it waits for the user.
			Form window = new Form { Text = "Excel", Size = new System.Drawing.Size(640, 480) };
			if (answering)
			{
				Timer answer = new Timer { Interval = 500 };
				answer.Tick += (sender, e) => CloseDialogs(window);
				answer.Start();
			}

			ApplicationClass app = new ApplicationClass { Hwnd = (int)window.Handle };
			app.Workbooks.Add();
			// The macro file ChemDrawExcel22.xla: its add-ins are listed and its Execute reaches the add-in,
			// but for 5001-5003, Excel's own Delete (of a selected picture), Copy and Cut.
			foreach (string title in new[] { "ChemDraw for Excel 22", "ChemDrawExcel 22 Functions" })
				((AddInsClass)app.AddIns).Items.Add(new AddInClass { Title = title });
			app.Macros["Execute"] = a =>
			{
				int id = Convert.ToInt32(a[0]);
				Range selection = app.Selection as Range;
				if (id == 5001 && app.Selection is Shape)
					((Shape)app.Selection).Delete();
				else if (id == 5002 && selection != null)
					selection.Copy();
				else if (id == 5003 && selection != null)
					selection.Cut();
				else
					return addIn.Execute(id, a.Length > 1 ? a[1] : null);
				return true;
			};
			app.FormulaEvaluator = Evaluate;

			addIn = new ExcelAddIn();
			Array custom = null;
			addIn.OnConnection(app, ext_ConnectMode.ext_cm_Startup, new COMAddInClass(), ref custom);
			// The add-in logs to the trace (OnConnection clears its listeners); its warnings and errors are shown here.
			Trace.Listeners.Add(new ErrorListener());
			string customUI = ((IRibbonExtensibility)addIn).GetCustomUI("Microsoft.Excel.Workbook");
			addIn.OnRibbonLoad(new RibbonUIClass());
			addIn.CTPFactoryAvailable(new CTPFactoryClass());
			addIn.OnStartupComplete(ref custom);
			functions = new UDFunctions();
			// The macro file's workbook events: the workbook opened and activated.
			Worksheet shown = null;
			string selected = null;
			addIn.Execute(2009, new object[] { app.ActiveWorkbook.Name });
			addIn.Execute(2005, new object[] { app.ActiveWorkbook.Name, null });

			for (int i = 0; i < args.Length; i++)
			{
				// Its sheet events: a sheet activated, the selection changed.
				if (shown != app.ActiveSheet)
					addIn.Execute(2001, new object[] { app.ActiveWorkbook.Name, (shown = (Worksheet)app.ActiveSheet).Name });
				if (selected != Address((Range)app.Selection))
					addIn.Execute(2004, new object[] { app.ActiveWorkbook.Name, shown.Name, selected = Address((Range)app.Selection) });
				Worksheet sheet = (Worksheet)app.ActiveSheet;
				switch (args[i])
				{
					case "list":
						foreach (XElement control in XDocument.Parse(customUI).Descendants().Where(c => (string)c.Attribute("onAction") == "RibbonHandler"))
						{
							RibbonControlClass ribbonControl = new RibbonControlClass((string)control.Attribute("id"));
							Console.WriteLine("{0,-36} {1,-8} {2}", ribbonControl.Id, (bool)Callback(control, "getEnabled", ribbonControl, true) ? "enabled" : "disabled",
								Callback(control, "getLabel", ribbonControl, (string)control.Attribute("label")));
						}
						break;
					case "sheet":
						((Worksheet)app.Worksheets[args[++i]]).Activate();
						break;
					case "select":
						sheet.get_Range(args[++i]).Select();
						break;
					case "load":
						string file = Path.GetFullPath(args[++i]);
						string cell = i + 1 < args.Length && IsCell(args[i + 1]) ? args[++i] : Address(app.ActiveCell);
						// The SDK call LoadMolecule takes the file, cell and sheet (the ribbon's asks with a file dialog).
						Report("load " + cell, addIn.Execute(3005, new object[] { file, cell, sheet.Name }));
						break;
					case "ribbon":
						if (XDocument.Parse(customUI).Descendants().Any(c => (string)c.Attribute("idMso") == args[i + 1]))
						{
							// Excel's own command: the add-in's handler says whether Excel's own action is cancelled.
							bool cancelDefault = false;
							addIn.BuiltInCommandHandler(new RibbonControlClass(args[++i]), ref cancelDefault);
							Console.WriteLine("ribbon {0}{1}", args[i], cancelDefault ? "" : " (left to Excel)");
							break;
						}
						// A control the ribbon shows disabled (the licence stand-in leaves most so) gets its click
						// all the same: the command's code after that check runs.
						RibbonControlClass clicked = new RibbonControlClass("RB13_" + args[++i]);
						Console.WriteLine("ribbon {0}{1}", clicked.Id, addIn.OnGetStateChange(clicked) ? "" : " (disabled in the ribbon)");
						addIn.RibbonHandler(clicked);
						break;
					case "picture":
						Shape picture = sheet.Shapes.Cast<Shape>().First(p => Address(p.TopLeftCell) == args[i + 1].ToUpperInvariant());
						float percent = float.Parse(args[i + 2]) / 100;
						picture.ScaleWidth(percent, MsoTriState.msoFalse);
						picture.ScaleHeight(percent, MsoTriState.msoFalse);
						i += 2;
						break;
					case "comment":
						sheet.get_Range(args[++i]).AddComment(args[++i]);
						break;
					case "property":
						sheet.CustomProperties.Add(args[++i], args[++i]);
						break;
					case "execute":
						int id = int.Parse(args[++i]);
						object[] values = args.Skip(i + 1).TakeWhile(a => !IsStep(a)).Select(a => { int n; bool b; return int.TryParse(a, out n) ? n : bool.TryParse(a, out b) ? b : (object)a; }).ToArray();
						i += values.Length;
						Report("execute " + id, addIn.Execute(id, values.Length == 0 ? null : values));
						break;
					case "formula":
						Range target = sheet.get_Range(args[++i]);
						// As typed into the cell: a number is kept as a number.
						double number;
						if (double.TryParse(args[++i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
							target.Value2 = number;
						else
							target.Formula = args[i];
						addIn.Execute(2003, new object[] { app.ActiveWorkbook.Name, sheet.Name, Address(target) });
						break;
					case "clipboard":
						IDataObject data = Clipboard.GetDataObject();
						Console.WriteLine("clipboard: {0}\n  {1}", string.Join(", ", data.GetFormats()), Clipboard.GetText().TrimEnd().Replace("\r", "").Replace("\n", "\n  "));
						break;
					case "cstable":
						// The table under its own format and, as a copied table is, as text.
						string table = ChemScriptTable(File.ReadAllText(args[++i]));
						DataObject copiedTable = new DataObject(DataFormats.Text, table);
						copiedTable.SetData("CS_Excel", new MemoryStream(System.Text.Encoding.Default.GetBytes(table)));
						Clipboard.SetDataObject(copiedTable, true);
						break;
					case "pane":
						Control paneControl = System.Windows.Forms.Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.Find(args[++i], true)).FirstOrDefault();
						string value = i + 1 < args.Length && !IsStep(args[i + 1]) ? args[++i] : null;
						Console.WriteLine("pane {0}{1}{2}", args[i - (value == null ? 0 : 1)], value == null ? "" : " " + value, paneControl == null ? ": no such control in an open pane" : paneControl.Enabled ? "" : " (disabled)");
						// As on the ribbon, a button shown disabled (the licence stand-in leaves Search so) gets its click all the same.
						if (paneControl is Button)
							typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(paneControl, new object[] { EventArgs.Empty });
						else if (paneControl is RadioButton || paneControl is CheckBox)
							paneControl.GetType().GetProperty("Checked").SetValue(paneControl, value != "false");
						else if (paneControl is TabPage)
							((TabControl)paneControl.Parent).SelectedTab = (TabPage)paneControl;
						else if (paneControl is NumericUpDown)
							((NumericUpDown)paneControl).Value = decimal.Parse(value);
						else if (paneControl is ComboBox)
							((ComboBox)paneControl).SelectedItem = value;
						else if (paneControl != null)
							// the ChemDraw control: the structure drawn is the file's
							paneControl.GetType().GetMethod("set_Data").Invoke(paneControl, new object[] { "chemical/x-mdl-molfile", File.ReadAllText(value) });
						break;
					default:
						// An option of Excel's command line (/cdxl:...) is the add-in's to read.
						if (args[i].StartsWith("/"))
							break;
						Console.WriteLine(Usage);
						return 2;
				}
				System.Windows.Forms.Application.DoEvents();
			}

			app.Calculate();
			if (!answering)
			{
				// The user works on in the add-in's windows and panes; the window shows the active sheet
				// until the user closes it.
				TextBox cells = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
				window.Controls.Add(cells);
				Timer refresh = new Timer { Interval = 1000 };
				refresh.Tick += (sender, e) =>
				{
					StringWriter text = new StringWriter();
					PrintSheet((Worksheet)app.ActiveSheet, text);
					if (cells.Text != text.ToString().Replace("\n", "\r\n"))
						cells.Text = text.ToString().Replace("\n", "\r\n");
				};
				refresh.Start();
				window.Text = "Excel - close this window to end";
				System.Windows.Forms.Application.Run(window);
				refresh.Stop();
			}
			Console.WriteLine("sheets: {0}", string.Join(", ", app.Worksheets.Cast<Worksheet>().Select(s => s.Name)));
			PrintSheet((Worksheet)app.ActiveSheet, Console.Out);
			Array none = null;
			addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref none);
			return 0;
		}

		static string Address(Range range)
		{
			return range.get_Address(false, false);
		}

		static bool IsStep(string arg)
		{
			return new[] { "list", "sheet", "select", "picture", "property", "comment", "load", "ribbon", "execute", "formula", "clipboard", "cstable", "pane" }.Contains(arg);
		}

		static bool IsCell(string arg)
		{
			return Regex.IsMatch(arg, @"^\$?[A-Za-z]{1,3}\$?[0-9]+$");
		}

		/// <summary>
		/// The table ChemScript puts on the clipboard when it copies SD records: tab-separated text, a header row
		/// (Structure and the records' data fields), then a row a record whose structure cell is five characters and
		/// the base64 of the record's molfile.
		/// </summary>
		static string ChemScriptTable(string sdFile)
		{
			List<Stubs.Chemistry.Molecule> records = Stubs.Chemistry.MolText.ReadSD(new StringReader(sdFile.Replace("\r", ""))).ToList();
			List<string> fields = records.SelectMany(m => m.Data.Select(d => d.Key)).Distinct().ToList();
			IEnumerable<string> rows = records.Select(m => "_X1-#" + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(Stubs.Chemistry.MolText.WriteMolfile(m, false)))
				+ string.Concat(fields.Select(f => "\t" + string.Join(" ", m.Data.Where(d => d.Key == f).Select(d => d.Value.Replace("\n", " "))))));
			return string.Concat(new[] { string.Join("\t", new[] { "Structure" }.Concat(fields)) }.Concat(rows).Select(line => line + "\r\n"));
		}

		/// <summary> Calls the ribbon callback the control's attribute names, as Excel does by name. </summary>
		static object Callback(XElement control, string attribute, IRibbonControl ribbonControl, object otherwise)
		{
			string name = (string)control.Attribute(attribute);
			return name == null ? otherwise : addIn.GetType().GetMethod(name).Invoke(addIn, new object[] { ribbonControl });
		}

		static void Report(string call, object result)
		{
			object[] values = result as object[];
			Console.WriteLine("{0} -> {1}", call, values == null ? result : "{" + string.Join(", ", values) + "}");
		}

		/// <summary>
		/// Excel's worksheet function call: =[ChemDrawExcelAddIn22.Functions.]NAME(arg, ...) runs the
		/// add-in's function of that name; a cell reference is handed over as a range, "text" as text.
		/// </summary>
		static object Evaluate(Range cell, string formula)
		{
			Match call = Regex.Match(formula, @"^=(?:[\w.]+\.)?(\w+)\((.*)\)$");
			MethodInfo method = call.Success ? typeof(UDFunctions).GetMethod(call.Groups[1].Value, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) : null;
			if (method == null || functions == null)
				return "#NAME?";
			string[] texts = call.Groups[2].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).ToArray();
			ParameterInfo[] parameters = method.GetParameters();
			object[] values = new object[parameters.Length];
			for (int i = 0; i < texts.Length && i < values.Length; i++)
				values[i] = texts[i].StartsWith("\"") ? texts[i].Trim('"') : parameters[i].ParameterType == typeof(Range) ? cell.Worksheet.get_Range(texts[i]) : (object)texts[i];
			try
			{
				return method.Invoke(functions, values);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine("{0} {1}: {2}", Address(cell), formula, e.InnerException.Message);
				return "#VALUE!";
			}
		}

		static void PrintSheet(Worksheet sheet, TextWriter output)
		{
			output.WriteLine("sheet {0}:", sheet.Name);
			foreach (Range cell in sheet.UsedRange.Cells)
			{
				if (cell.Value2 == null && cell.Comment == null)
					continue;
				string comment = cell.Comment == null ? "" : cell.Comment.Text().Replace("\r", "").Replace("\n", "\\n");
				int fill = Convert.ToInt32(cell.Interior.ColorIndex);
				output.WriteLine("  {0}: {1}{2}{3}{4}", Address(cell), cell.Value2, (bool)cell.HasFormula ? "   formula " + cell.Formula : "",
					comment.Length == 0 ? "" : string.Format("   comment ({0} chars) {1}", comment.Length, comment.Length > 70 ? comment.Substring(0, 70) + "..." : comment),
					fill == (int)XlColorIndex.xlColorIndexNone ? "" : "   fill " + fill);
			}
			string hidden = string.Join(", ", Enumerable.Range(sheet.UsedRange.Row, sheet.UsedRange.Rows.Count).Where(r => (double)sheet.get_Range(r + ":" + r).Height == 0));
			if (hidden.Length > 0)
				output.WriteLine("  hidden rows: {0}", hidden);
			foreach (Shape shape in sheet.Shapes)
				output.WriteLine("  shape {0} at {1}, {2:0.#} x {3:0.#} pt (its row {4:0.#} pt high), {5}, on click {6}", shape.Name, Address(shape.TopLeftCell), shape.Width, shape.Height,
					Convert.ToDouble(shape.TopLeftCell.Height), shape.Visible == MsoTriState.msoTrue ? "visible" : "hidden", shape.OnAction);
		}

		/// <summary>
		/// Answers each window the add-in opened as a user pressing Enter would: its default button; a
		/// window without one, or still open after it, is closed. Its text is printed first (a message
		/// box's is Mono's field msgbox_text).
		/// </summary>
		static void CloseDialogs(Form window)
		{
			// Task panes are no dialogs: they stay open.
			foreach (Form dialog in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f != window && f.Visible && !f.Controls.OfType<TaskPaneControl>().Any()).ToArray())
			{
				// A file dialog (any common dialog) is closed: it gets no file.
				bool enter = dialog.AcceptButton != null && dialog.GetType().DeclaringType != typeof(CommonDialog) && answered.Add(dialog);
				FieldInfo field = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				string text = field != null ? (string)field.GetValue(dialog) : string.Join(" | ", dialog.Controls.Cast<Control>().Select(c => c.Text).Where(t => t.Length > 0));
				text = Regex.Replace(text, @"\s+", " ");
				Console.WriteLine("window \"{0}\": {1} -> {2}", dialog.Text, text.Length > 100 ? text.Substring(0, 100) + "..." : text,
					enter ? ((Control)dialog.AcceptButton).Text.Replace("&", "") : "closed");
				if (enter)
					dialog.AcceptButton.PerformClick();
				else
					dialog.Close();
			}
		}

		/// <summary> Shows the add-in's warnings and errors (its trace entries of those kinds). </summary>
		class ErrorListener : TraceListener
		{
			public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
			{
				// The message and the add-in's own frame where it stopped, of an exception's whole text.
				string[] lines = message.Split('\n');
				if (eventType <= TraceEventType.Warning)
					Console.WriteLine("add-in {0}: {1}{2}", eventType.ToString().ToLower(), lines[0].Trim(), lines.Where(l => l.Contains(" at LanveTec.")).Select(l => "\n    " + Regex.Replace(l.Trim(), @" \[0x.*", "")).FirstOrDefault());
			}

			public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
			{
				TraceEvent(eventCache, source, eventType, id, args == null ? format : string.Format(format, args));
			}

			public override void Write(string message) { }
			public override void WriteLine(string message) { }
		}
	}
}
