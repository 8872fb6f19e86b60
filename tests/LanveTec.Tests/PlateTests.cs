using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LanveTec.EvneRex.ChemDrawExcelAddIn;
using LanveTec.EvneRex.ChemDrawExcelAddIn.CommandHandlers;
using Microsoft.Office.Interop.Excel;
using Xunit;
using static LanveTec.Tests.CombiTests;
using Resources = LanveTec.EvneRex.ChemDrawExcelAddIn.Resources;

namespace LanveTec.Tests
{
	/// <summary>
	/// The plate commands of the add-in on the product sheet of CombiTests' four amides (acetic and formic acid with
	/// methylamine and ammonia).
	/// </summary>
	public class PlateTests
	{
		static readonly MethodInfo MouseClick = typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);

		static WorkbookData Data
		{
			get { return ClassFactory.WorkbookData[ClassFactory.ThisApplication.ActiveWorkbook.Name]; }
		}

		/// <summary> The experiment's product sheet, active. </summary>
		static Worksheet Products()
		{
			ExcelAddIn addIn;
			Workbook book = Prepare(out addIn, true, new[] { Acetic, Formic }, new[] { Methylamine, Ammonia });
			CombiTests.Run(Commands.CombiNewExperiment);
			return (Worksheet)book.Worksheets["Experiment 1 Products"];
		}

		/// <summary> Assigns the rows to wells of the 8x12 layout whose second well is a control and fourth empty. </summary>
		static void Assign()
		{
			Data._ProductPlates = new byte[8, 12];
			Data._ProductPlates[0, 1] = 2;
			Data._ProductPlates[0, 3] = 1;
			Run(Commands.CombiPlatesAssignToWell);
		}

		/// <summary> A click on the well of the first row and the given column of a PlatesControl. </summary>
		static void ClickWell(Control wells, int column)
		{
			MouseClick.Invoke(wells, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 37 * column - 20, 17, 0) });
		}

		/// <summary> Runs the command, its dialog handed to answer; gives the texts of the message boxes (each answered with its default button). </summary>
		static List<string> Run(Commands command, Action<Form> answer = null)
		{
			return AddInTests.Answering(() => ClassFactory.CommandHandler.Execute(command), answer);
		}

		[Fact]
		public void ConfigureKeepsTheWellsTheUserMarks()
		{
			Products();
			// A click takes a well from compound to empty, the next to control.
			Run(Commands.CombiPlatesConfigure, form =>
			{
				Control wells = form.Controls.Find("platesConfigure", true).Single();
				foreach (int column in new[] { 2, 2, 4 })
					ClickWell(wells, column);
				form.AcceptButton.PerformClick();
			});
			Assert.Equal(new byte[] { 0, 2, 0, 1, 0 }, Data._ProductPlates.Cast<byte>().Take(5));
			Assert.Equal(96, Data._ProductPlates.Length);
		}

		[Fact]
		public void AssignToWellFillsTheWellColumnsAndInsertsARowForEachControlAndEmptyWell()
		{
			Worksheet sheet = Products();
			Assign();
			string id = Resources.SelectIDDefaultItemText;
			Assert.Equal(new[]
			{
				"Structure|Reactant1 " + id + "|Reactant2 " + id + "|" + Resources.PlatesHeaderText.Replace(',', '|'),
				"C3H7NO|5|5|1|1|1", "Control|||1|1|2", "C2H5NO|5|6|1|1|3", "Empty|||1|1|4", "C2H5NO|6|5|1|1|5", "CH3NO|6|6|1|1|6",
			}, Table(sheet));
			Assert.Equal(new[] { 5, 7, 9, 10 }, sheet.Shapes.Cast<Shape>().Select(s => s.TopLeftCell.Row));
		}

		[Fact]
		public void BrowseShowsTheRowsInTheirWellsAndKeepsTheConfiguredLayout()
		{
			Worksheet sheet = Products();
			Assign();
			byte[,] configured = (byte[,])Data._ProductPlates.Clone();
			byte[] shown = null;
			Run(Commands.CombiPlatesBrowse, form =>
			{
				PlatesControl wells = (PlatesControl)form.Controls.Find("platesBrowse", true).Single();
				shown = wells.GetControlStateArray().Cast<byte>().Take(7).ToArray();
				// A click on the third well selects its row.
				ClickWell(wells, 3);
				form.AcceptButton.PerformClick();
			});
			// The seventh well holds no row and is disabled.
			Assert.Equal(new byte[] { 0, 2, 0, 1, 0, 0, 255 }, shown);
			Assert.Equal(7, ((Range)ClassFactory.ThisApplication.Selection).Row);
			Assert.Equal(configured, Data._ProductPlates);
		}

		[Fact]
		public void BrowseOnASheetWithoutAssignmentsSaysSo()
		{
			Products();
			Assert.Equal(new[] { Resources.Msg_WellColumnsNotFound }, Run(Commands.CombiPlatesBrowse));
		}

		[Fact]
		public void RemoveAssignmentsGivesBackTheSheetAsItWasBeforeAssign()
		{
			Worksheet sheet = Products();
			string[] before = Table(sheet);
			Assign();
			Run(Commands.CombiPlatesRemoveAssignments);
			Assert.Equal(before, Table(sheet));
			Assert.Equal(new[] { 5, 6, 7, 8 }, sheet.Shapes.Cast<Shape>().Select(s => s.TopLeftCell.Row));
		}

		[Fact]
		public void CreatePlateWorksheetsShowsEachWellsStructureOrText()
		{
			Worksheet sheet = Products();
			Assign();
			Run(Commands.CombiPlatesCreateWorksheets);

			Worksheet plate = (Worksheet)ClassFactory.ThisApplication.Worksheets["Experiment 1 Products 1"];
			Assert.Equal(EvneRexSheetType.Plate, plate.GetCdxlProperty().SheetType);
			Func<int, int, string> cell = (row, column) => Convert.ToString(((Range)plate.Cells[row, column]).Value2);
			// Rows labelled with letters, columns with numbers (the settings' defaults).
			Assert.Equal(new[] { "A", "C3H7NO", "Control", "C2H5NO", "Empty", "C2H5NO", "CH3NO", "" }, Enumerable.Range(1, 8).Select(column => cell(2, column)));
			Assert.Equal(new[] { "H", "12" }, new[] { cell(9, 1), cell(1, 13) });
			Assert.Equal(new[] { 2, 4, 6, 7 }, plate.Shapes.Cast<Shape>().Where(s => s.TopLeftCell.Row == 2).Select(s => s.TopLeftCell.Column));
		}

		[Fact]
		public void DeletePlateWorksheetsDeletesThePlateSheetsOnceConfirmed()
		{
			Worksheet sheet = Products();
			Assign();
			Run(Commands.CombiPlatesCreateWorksheets);
			int sheets = ClassFactory.ThisApplication.Worksheets.Count;

			Assert.Equal(new[] { Resources.Msg_DeletePlateWorksheets }, Run(Commands.CombiPlatesDeleteWorksheets));
			Assert.Equal(sheets - 1, ClassFactory.ThisApplication.Worksheets.Count);
			Assert.DoesNotContain(ClassFactory.ThisApplication.Worksheets.Cast<Worksheet>(), s => s.GetCdxlProperty().SheetType == EvneRexSheetType.Plate);
		}
	}
}
